/*
 * Wraps a native helper library so managed code can ping a host, trace the route to it, read the
 * device's IP configuration and renew an adapter's address. Ping calls the native routine and
 * turns its out-parameters into a PingReply. TraceRoute repeats Ping with a growing hop limit and
 * hands each result to a caller-supplied delegate. GetIPConfig has the native side write an XML
 * document into an unmanaged buffer and deserializes it into IPConfig and Adapter objects.
 * Semicolon-separated address lists are filled in separately, through the serializer's
 * UnknownElement event.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml.Serialization;
using System.Net;
using System.Reflection;

namespace CalvoZo.WindowsMobile
{
    #region IPUtil Class

    public class IPUtil
    {
        #region Native Methods

        /// <summary>
        /// Returns the round-trip time, or a negative value when no reply could be produced; ttl,
        /// ipAddress and status are only read by Ping when that value is not negative.
        /// </summary>
        [DllImport("CalvoZo.WindowsMobile.IPUtil.Interop.dll")]
        private static extern int CalvoZo_WindowsMobile_IPUtil_Ping(string target, int maxHops, int sendSize, int timeOut, out int ttl,
             out long ipAddress, out int status);

        /// <summary>
        /// Fills the caller-allocated buffer with a null-terminated UTF-16 XML string and returns
        /// false on failure.
        /// </summary>
        [DllImport("CalvoZo.WindowsMobile.IPUtil.Interop.dll")]
        private static extern bool CalvoZo_WindowsMobile_IPUtil_IPConfig(IntPtr buffer);

        [DllImport("CalvoZo.WindowsMobile.IPUtil.Interop.dll")]
        private static extern bool CalvoZo_WindowsMobile_IPUtil_RenewAddress(int index);

        #endregion

        #region Methods

        public static PingReply Ping(IPAddress address, int maxHops, int sendSize, int timeOut)
        {
            long ipAddress;
            int ttl;
            int status;
            int roundTrip = CalvoZo_WindowsMobile_IPUtil_Ping(address.ToString(), maxHops, sendSize, timeOut, out ttl, out ipAddress, out status);
            // A negative round-trip time means the call failed, so callers must check for null
            // before reading any reply field.
            if (roundTrip < 0)
            {
                return null;
            }
            else
            {
                PingReply reply = new PingReply();
                reply.RoundTripTime = roundTrip;
                reply.TimeToLive = ttl;
                // The native side reports the responding address as a long, which the
                // IPAddress(long) constructor accepts directly.
                reply.Address = new IPAddress(ipAddress);
                // The native status integer is cast without checking, so it maps onto PingStatus
                // only when it equals one of the listed values.
                reply.Status = (PingStatus)status;
                return reply;
            }
        }

        /// <summary>
        /// Sends one probe per hop and stops after maxHops probes, when the handler returns false,
        /// or when the destination itself answers.
        /// </summary>
        public static void TraceRoute(IPAddress address, int maxHops, int hopTimeOut, TraceRouteHandler handler, object state)
        {
            for (int hop = 0; hop < maxHops; hop++)
            {
                // Hop n is probed with a limit of n + 1 (hop 0 uses 1, hop 2 uses 3), and every
                // probe sends 40 bytes.
                PingReply reply = Ping(address, hop + 1, 40, hopTimeOut);
                // The handler runs before the null check, so it is also called with a null reply
                // when a probe fails.
                if (!handler(hop, reply, state))
                {
                    return;
                }
                // A null reply does not end the trace; the loop goes on to the next hop.
                if (reply != null && reply.Address.Equals(address))
                {
                    return;
                }
            }
        }

        public static IPConfig GetIPConfig()
        {
            // allocate space for the xml configuration
            const int ipConfigBufferSize = 32000;
            // Unmanaged memory is freed in the finally block, both on early return and when
            // deserialization throws.
            IntPtr ipConfigBuffer = Marshal.AllocHGlobal(ipConfigBufferSize);
            try
            {

                // get the xml configuration
                if (!CalvoZo_WindowsMobile_IPUtil_IPConfig(ipConfigBuffer))
                {
                    return null;
                }

                // deserialize the configuration
                string ipConfigXml = Marshal.PtrToStringUni(ipConfigBuffer);
                XmlSerializer serializer = new XmlSerializer(typeof(IPConfig));
                // The handler must be attached before Deserialize, because the XmlIgnore
                // address-list fields reach the serializer only as unknown elements.
                serializer.UnknownElement += new XmlElementEventHandler(Serializer_UnknownElement);
                using (MemoryStream ms = new MemoryStream())
                {
                    // The writer is flushed and the stream rewound to position 0 before
                    // Deserialize, so the serializer reads the text from its start.
                    StreamWriter writer = new StreamWriter(ms);
                    writer.Write(ipConfigXml);
                    writer.Flush();
                    ms.Seek(0, SeekOrigin.Begin);
                    return serializer.Deserialize(ms) as IPConfig;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(ipConfigBuffer);
            }
        }

        private static IPAddress[] DeserializeIPAddresses(string addresses)
        {
            // eliminate extra semi-colon (;) that winsock generates
            addresses = addresses.Trim(';');

            // split on semi-colons (;)
            string[] tokens = addresses.Split(';');

            // convert each to an IPAddress
            IPAddress[] address = new IPAddress[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                address[i] = IPAddress.Parse(tokens[i]);
            }

            return address;
        }

        private static void Serializer_UnknownElement(object sender, XmlElementEventArgs e)
        {
            // The XML element name must exactly match a public field name on the object being
            // filled, such as DNSServerList on Adapter.
            FieldInfo field = e.ObjectBeingDeserialized.GetType().GetField(e.Element.Name);
            IPAddress[] address = DeserializeIPAddresses(e.Element.InnerText);
            // Adapter is a class, so SetValue on ObjectBeingDeserialized writes into the very
            // object the serializer fills (on a struct, Mono's XmlSerializer would lose the value).
            field.SetValue(e.ObjectBeingDeserialized, address);
        }

        /// <summary>
        /// Passes the adapter index through unchanged; Adapter.Index holds the value reported by
        /// the configuration XML.
        /// </summary>
        public static bool RenewAddress(int adapterIndex)
        {
            return CalvoZo_WindowsMobile_IPUtil_RenewAddress(adapterIndex);
        }

        #endregion
    }

    #endregion

    #region IPConfig Class

    /// <summary>
    /// Root object produced by GetIPConfig, with public fields that XmlSerializer fills by element
    /// name.
    /// </summary>
    public class IPConfig
    {
        public Adapter[] Adapters;
        public string HostName;
        public string DomainName;
        public int NodeType;
        public bool EnableRouting;
        public bool EnableProxy;
    }

    #endregion

    #region ConnectionType Enum

    public enum ConnectionType
    {
        Ethernet = 0,
        PPP,
        IP
    }

    #endregion

    #region Adapter Class

    public class Adapter
    {
        public ConnectionType Type;
        public string Name;
        /// <summary>
        /// Marked XmlIgnore so the serializer leaves these arrays to Serializer_UnknownElement,
        /// which parses their semicolon-separated text.
        /// </summary>
        [XmlIgnore]
        public IPAddress[] IPAddressList;
        [XmlIgnore]
        public IPAddress[] IPMaskList;
        [XmlIgnore]
        public IPAddress[] GatewayList;
        public string Description;
        public int Index;
        public string MACAddress;
        [XmlIgnore]
        public IPAddress[] DNSServerList;
        public bool DHCPEnabled;
        [XmlIgnore]
        public IPAddress[] DHCPServerList;
        [XmlIgnore]
        public IPAddress[] PrimaryWINSServerList;
        [XmlIgnore]
        public IPAddress[] SecondaryWINSServerList;
        /// <summary>
        /// Nullable, so an adapter without lease data can leave these unset.
        /// </summary>
        public DateTime? LeaseObtained;
        public DateTime? LeaseExpires;
    }

    #endregion

    #region PingReply Class

    public class PingReply
    {
        private PingStatus myStatus;
        private int myTTL;
        private IPAddress myAddress;
        private int myRTT;

        public PingStatus Status
        {
            get { return myStatus; }
            set { myStatus = value; }
        }

        public int TimeToLive
        {
            get { return myTTL; }
            set { myTTL = value; }
        }

        public IPAddress Address
        {
            get { return myAddress; }
            set { myAddress = value; }
        }

        public int RoundTripTime
        {
            get { return myRTT; }
            set { myRTT = value; }
        }
    }

    #endregion

    #region PingStatus Enum

    public enum PingStatus
    {
        IP_SUCCESS = 0,
        IP_BUF_TOO_SMALL = 11001,
        IP_DEST_NET_UNREACHABLE = 11002,
        IP_DEST_HOST_UNREACHABLE = 11003,
        IP_DEST_PROT_UNREACHABLE = 11004,
        IP_DEST_PORT_UNREACHABLE = 11005,
        IP_NO_RESOURCES = 11006,
        IP_BAD_OPTION = 11007,
        IP_HW_ERROR = 11008,
        IP_PACKET_TOO_BIG = 11009,
        IP_REQ_TIMED_OUT = 11010,
        IP_BAD_REQ = 11011,
        IP_BAD_ROUTE = 11012,
        IP_TTL_EXPIRED_TRANSIT = 11013,
        IP_TTL_EXPIRED_REASSEM = 11014,
        IP_PARAM_PROBLEM = 11015,
        IP_SOURCE_QUENCH = 11016,
        IP_OPTION_TOO_BIG = 11017,
        IP_BAD_DESTINATION = 11018
    }

    #endregion

    #region Delegate Definitions

    /// <summary>
    /// Return true to keep tracing. The reply may be null when a probe fails, and state is passed
    /// through unchanged from TraceRoute.
    /// </summary>
    public delegate bool TraceRouteHandler(int hop, PingReply reply, object state);

    #endregion
}
