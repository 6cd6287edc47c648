/*
 * Provides a SOAP client for an upgrade-check web service. UpgradeCheck sends an application name,
 * version and device ID and returns an UpgradeResponse carrying an upgrade URL and version. The
 * Begin/End pair makes the same call asynchronously.
 */
namespace WMIPUtil.localhost {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UpgradeCheckServiceSoap", Namespace="http://tempuri.org/")]
    public partial class UpgradeCheckService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public UpgradeCheckService() {
            // Default endpoint; callers can assign Url before a call to reach another server.
            this.Url = "http://localhost:65120/UpgradeCheck/UpgradeCheck.asmx";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpgradeCheck", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("UpgradeCheckResult")]
        public UpgradeResponse UpgradeCheck(string appName, string appVersion, string deviceID) {
            // The array order must match the operation's parameter order, since the values are
            // serialized into the request in that order.
            object[] results = this.Invoke("UpgradeCheck", new object[] {
                        appName,
                        appVersion,
                        deviceID});
            // The first result is the deserialized UpgradeCheckResult element.
            return ((UpgradeResponse)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginUpgradeCheck(string appName, string appVersion, string deviceID, System.AsyncCallback callback, object asyncState) {
            // The returned IAsyncResult must be passed to EndUpgradeCheck to get the response.
            return this.BeginInvoke("UpgradeCheck", new object[] {
                        appName,
                        appVersion,
                        deviceID}, callback, asyncState);
        }

        /// <remarks/>
        public UpgradeResponse EndUpgradeCheck(System.IAsyncResult asyncResult) {
            // Blocks until the call started by BeginUpgradeCheck finishes, then casts its first
            // result the same way as the synchronous call.
            object[] results = this.EndInvoke(asyncResult);
            return ((UpgradeResponse)(results[0]));
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class UpgradeResponse {
        
        /// <summary>
        /// Backing fields filled by the XML serializer from the response's Url and UpgradeVersion
        /// elements.
        /// </summary>
        private string urlField;
        
        private string upgradeVersionField;
        
        /// <remarks/>
        public string Url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
            }
        }
        
        /// <remarks/>
        public string UpgradeVersion {
            get {
                return this.upgradeVersionField;
            }
            set {
                this.upgradeVersionField = value;
            }
        }
    }
}
