/*
 * Shows the device's network adapters in a combo box and the chosen adapter's address settings in
 * a nested presenter, and writes each refresh to the log. RefreshIPConfig takes a new
 * configuration and fills the combo box in the same order as the adapter array. Selecting an entry
 * then passes that adapter to the presenter as its Content. Menu handlers can renew one or all
 * adapters and then refresh while keeping the selection. Others pass new forms to HandleDialog,
 * launch the speed test address, or copy the log into a temp folder and open it. myConfig is
 * shared by the selection and renew handlers and is replaced on every refresh.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Net;
using System.Drawing;
using WindowlessControls;
using CalvoZo.WindowsMobile;
using CalvoZo.WindowsMobile.Utilities;

namespace WMIPUtil {
    public partial class IPConfigForm : WindowsMobileForm {
        /// <summary>
        /// Latest snapshot from IPUtil.GetIPConfig, possibly null. Indexes into its Adapters match
        /// the combo items only if both come from the same refresh.
        /// </summary>
        private IPConfig myConfig;
        private ComboBox myAdaptersComboBox = new ComboBox();
        private IPConfigPresenter myIPConfigPresenter = new IPConfigPresenter();
        private VerticalStackPanelHost myScrollHost = new VerticalStackPanelHost();
        /// <summary>
        /// Shown instead of the presenter when there is no configuration or it has zero adapters.
        /// </summary>
        private WindowlessLabel myNoAdaptersFound = new WindowlessLabel("No Adapters Found");

        public IPConfigForm() {
            InitializeComponent();

            // Remeasuring is held off while the children are added and the first refresh runs, so
            // layout is measured once when it resumes.
            myHost.SuspendRemeasure();
            // The handler is attached before the first refresh, so setting SelectedIndex to 0
            // there already fills the presenter.
            myAdaptersComboBox.SelectedIndexChanged += new EventHandler(myAdaptersComboBox_SelectedIndexChanged);
            myHost.Control.Margin = new Thickness(4, 4, 4, 4);
            WindowlessControlHost comboBoxHost = WindowlessControlHost.CreateHostControl(myAdaptersComboBox, true, false);
            myScrollHost.Control.Controls.Add(comboBoxHost);

            // The order of adding sets the vertical order. Both the label and the presenter are
            // always present, and RefreshIPConfig decides which one is visible.
            myScrollHost.Control.Controls.Add(myNoAdaptersFound);
            myScrollHost.Control.Controls.Add(myIPConfigPresenter);
            myHost.Control.Controls.Add(myScrollHost);
            RefreshIPConfig();

            myHost.ResumeRemeasure();
            myHost.Remeasure();

            WindowlessControlHost.WindowlessHookCommonControlKeyEvents(this);
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            Cursor.Current = Cursors.Default;
            Cursor.Hide();
        }

        private void RefreshIPConfig() {
            // The presenter only stores the config. Its displayed fields change only when a combo
            // selection sets its Content.
            myConfig = IPUtil.GetIPConfig();
            myIPConfigPresenter.IPConfig = myConfig;
            // Clearing leaves no selection. If this raises a change to -1, the handler ignores it,
            // so the old adapter stays shown until index 0 is selected.
            myAdaptersComboBox.Items.Clear();

            try {
                // The "IPConfig:" heading gets a timestamp and the adapter lines under it do not.
                // The finally block turns timestamps back on even if logging throws.
                IPUtilLogger.Logger.Timestamp = true;
                IPUtilLogger.Log("IPConfig:");
                IPUtilLogger.Logger.Timestamp = false;

                if (myConfig != null) {
                    foreach (Adapter adapter in myConfig.Adapters) {
                        myAdaptersComboBox.Items.Add(adapter.Name);
                        IPUtilLogger.Log(string.Format("Adapter: {0}", adapter.Name));
                        IPUtilLogger.Log("IP:");
                        LogIPAddressArray(adapter.IPAddressList);
                        IPUtilLogger.Log("Mask:");
                        LogIPAddressArray(adapter.IPMaskList);
                        IPUtilLogger.Log("DG");
                        LogIPAddressArray(adapter.GatewayList);
                        IPUtilLogger.Log("DNS:");
                        LogIPAddressArray(adapter.DNSServerList);
                        IPUtilLogger.Log("DHCP Enabled:");
                        IPUtilLogger.Log(adapter.DHCPEnabled.ToString());

                        // Lease and server details are logged only for DHCP adapters, which
                        // matches the presenter hiding those rows otherwise.
                        if (adapter.DHCPEnabled) {
                            IPUtilLogger.Log("Wins Pri:");
                            LogIPAddressArray(adapter.PrimaryWINSServerList);
                            IPUtilLogger.Log("Wins Sec:");
                            LogIPAddressArray(adapter.SecondaryWINSServerList);
                            IPUtilLogger.Log("DHCP:");
                            LogIPAddressArray(adapter.DHCPServerList);
                            IPUtilLogger.Log("Obtained:");
                            IPUtilLogger.Log(adapter.LeaseObtained.ToString());
                            IPUtilLogger.Log("Expires:");
                            IPUtilLogger.Log(adapter.LeaseExpires.ToString());
                        }
                    }

                    // After the clear the selection is -1, so setting 0 is a real change and fires
                    // the handler that fills the presenter.
                    if (myConfig.Adapters.Length > 0) {
                        myAdaptersComboBox.SelectedIndex = 0;
                    }
                }
            }
            finally {
                IPUtilLogger.Logger.Timestamp = true;
            }

            // Runs after the finally block, so visibility is updated even on the paths above that
            // log nothing.
            if (myConfig == null || myConfig.Adapters.Length == 0) {
                myNoAdaptersFound.Visible = true;
                myIPConfigPresenter.Visible = false;
            }
            else {
                myNoAdaptersFound.Visible = false;
                myIPConfigPresenter.Visible = true;
            }
        }

        /// <summary>
        /// A null array writes nothing, so a heading such as "DNS:" can appear in the log with no
        /// lines under it.
        /// </summary>
        private void LogIPAddressArray(IPAddress[] arr) {
            if (arr == null) {
                return;
            }

            foreach (IPAddress value in arr) {
                IPUtilLogger.Log(value.ToString());
            }
        }

        /// <summary>
        /// The combo box items are added in the same order as myConfig.Adapters, so the selected
        /// index is also the adapter index. A change to no selection (-1) leaves the presenter as
        /// it is.
        /// </summary>
        private void myAdaptersComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            if (myAdaptersComboBox.SelectedIndex < 0) {
                return;
            }
            myIPConfigPresenter.Content = myConfig.Adapters[myAdaptersComboBox.SelectedIndex];
        }

        /// <summary>
        /// Deletes every file in the temp folder. Failures are ignored per file and for the folder
        /// as a whole, for example when the folder does not exist yet and Directory.GetFiles
        /// throws.
        /// </summary>
        private void ClearTempFiles() {
            try {
                string[] files = Directory.GetFiles(TempDirectory);

                foreach (string file in files) {
                    try {
                        File.Delete(file);
                    }
                    catch (Exception) {
                        //who cares.
                    }

                }
            }
            catch (Exception) {
                //who cares.
            }
        }

        private void myExitMenuItem_Click(object sender, EventArgs e) {
            // Removes the viewed log copies before the form closes.
            ClearTempFiles();
            Close();
        }

        private void myPingMenuItem_Click(object sender, EventArgs e) {
            HandleDialog(new PingForm());
        }

        private void myTraceRouteMenuItem_Click(object sender, EventArgs e) {
            HandleDialog(new TracertForm());
        }

        private void myPingSweepMenuItem_Click(object sender, EventArgs e) {
            HandleDialog(new PingSweepForm());
        }

        /// <summary>
        /// configIndex is the position in Adapters and in the combo box, while RenewAddress gets
        /// the adapter's own Index. If the second entry has Index 5, for example, RenewAddress(5)
        /// is called and its name goes into the message.
        /// </summary>
        private void RenewAdapter(int configIndex) {
            int index = myConfig.Adapters[configIndex].Index;

            if (IPUtil.RenewAddress(index)) {
                MessageBox.Show(string.Format("IPConfig has renewed IP Settings for {0}.", myConfig.Adapters[configIndex].Name));
            }
            else {
                MessageBox.Show(string.Format("IPConfig failed to renew IP Settings for {0}.", myConfig.Adapters[configIndex].Name));
            }
        }

        /// <summary>
        /// The selection is saved before RefreshIPConfig, which clears the list and resets it to 0.
        /// It is restored afterwards so the user stays on the same adapter. With no adapter chosen
        /// (text typed into the list clears the choice), nothing is renewed.
        /// </summary>
        private void myRenewMenuItem_Click(object sender, EventArgs e) {
            int index = myAdaptersComboBox.SelectedIndex;

            if (myConfig == null || myConfig.Adapters == null || myConfig.Adapters.Length == 0 || index < 0) {
                return;
            }

            // RenewAdapter reads the adapter from myConfig before RefreshIPConfig replaces it.
            RenewAdapter(myAdaptersComboBox.SelectedIndex);
            RefreshIPConfig();
            myAdaptersComboBox.SelectedIndex = index;
        }

        private void myRenewAllMenuItem_Click(object sender, EventArgs e) {
            if (myConfig == null || myConfig.Adapters == null || myConfig.Adapters.Length == 0) {
                return;
            }

            // Adapters are renewed one after another, each with its own message box, so three
            // adapters mean three dialogs before the refresh.
            for (int i = 0; i < myConfig.Adapters.Length; i++) {
                RenewAdapter(i);
            }

            // The selection is captured after the renewals, just before the refresh resets it to
            // 0.
            int index = myAdaptersComboBox.SelectedIndex;
            RefreshIPConfig();
            myAdaptersComboBox.SelectedIndex = index;
        }

        private void mySpeedTestMenuItem_Click(object sender, EventArgs e) {
            WindowsMobileAPI.ShellExecute(IPUtilSettings.SpeedTestURL);
        }

        /// <summary>
        /// A folder named Temp beside the assembly, used by both log viewing and ClearTempFiles.
        /// </summary>
        private string TempDirectory {
            get { return Path.Combine(CalvoZo.WindowsMobile.Utilities.Environment.AssemblyDirectory, "Temp"); }
        }

        private void myViewLogMenuItem_Click(object sender, EventArgs e) {
            // Older copies are removed first, so normally only the newest copy remains.
            ClearTempFiles();

            Directory.CreateDirectory(TempDirectory);
            // The name comes from the current tick count, so each viewing gets a new file name
            // even if an earlier copy could not be deleted.
            string destination = Path.Combine(TempDirectory, DateTime.Now.Ticks + ".txt");
            // The viewer opens a separate copy rather than the file the logger keeps writing to.
            File.Copy(IPUtilLogger.LogFilePath, destination);

            WindowsMobileAPI.ShellExecute(destination);
        }

        private void myRefreshMenuItem_Click(object sender, EventArgs e) {
            RefreshIPConfig();
        }

        private void myAboutMenuItem_Click(object sender, EventArgs e) {
            HandleDialog(new AboutForm());
        }

        /// <summary>
        /// Lays out one labelled row per setting. The DHCP-only rows sit in a sub-panel that is
        /// shown or hidden for each adapter.
        /// </summary>
        private class IPConfigPresenter : StackPanel, IContentPresenter {
            private IPConfig myConfig;
            /// <summary>
            /// Its items are laid out in a StackPanel, so each DNS server takes its own line.
            /// </summary>
            private class IPAddressControl : ItemsControl {
                public IPAddressControl() {
                    Control = new StackPanel();
                }
            }

            private WindowlessLabel myIP = new WindowlessLabel();
            private WindowlessLabel myMask = new WindowlessLabel();
            private WindowlessLabel myGateway = new WindowlessLabel();
            private IPAddressControl myDNSServers = new IPAddressControl();
            private WindowlessLabel myPrimaryWINSServer = new WindowlessLabel();
            private WindowlessLabel mySecondaryWINSServer = new WindowlessLabel();
            private WindowlessLabel myDHCPServer = new WindowlessLabel();
            private WindowlessLabel myLeaseObtained = new WindowlessLabel();
            private WindowlessLabel myLeaseExpires = new WindowlessLabel();
            private WindowlessLabel myDHCPEnabled = new WindowlessLabel();
            private StackPanel myDHCPPanel = new StackPanel();
            private Adapter myAdapter;
            /// <summary>
            /// Static, so one bold font is shared by every prefix label in all instances.
            /// </summary>
            private static Font myBoldFont = new Font(WindowlessLabel.DefaultFont.Name, WindowlessLabel.DefaultFont.Size, FontStyle.Bold);

            public IPConfigPresenter() {
                // Keyboard focus skips the DNS list.
                myDNSServers.Focusable = false;

                // Rows appear in the order they are added. The DHCP panel is added last, below the
                // "DHCP Enabled" row.
                DockWrap(this, myIP, "IP");
                DockWrap(this, myMask, "Mask");
                DockWrap(this, myGateway, "DG");
                DockWrap(this, myDNSServers, "DNS");
                DockWrap(this, myDHCPEnabled, "DHCP Enabled");

                DockWrap(myDHCPPanel, myPrimaryWINSServer, "WINS Pri");
                DockWrap(myDHCPPanel, mySecondaryWINSServer, "WINS Sec");
                DockWrap(myDHCPPanel, myDHCPServer, "DHCP");
                DockWrap(myDHCPPanel, myLeaseObtained, "Obtained");
                DockWrap(myDHCPPanel, myLeaseExpires, "Expires");

                // Until an adapter is set, the DHCP rows stay hidden and the plain row reads
                // "False".
                myDHCPEnabled.Text = "False";
                myDHCPPanel.Visible = false;
                this.Controls.Add(myDHCPPanel);
            }

            /// <summary>
            /// Adds a DockPanel row to parent, with a bold "prefix:" label docked left and the
            /// value control docked right, both auto-sized. For example, "DG" gives the label
            /// "DG:".
            /// </summary>
            private static void DockWrap(IWindowlessControl parent, IWindowlessControl control, string prefixText) {
                DockPanel panel = new DockPanel();
                parent.Controls.Add(panel);
                WindowlessLabel label = new WindowlessLabel(prefixText + ":", myBoldFont);
                label.Layout = new DockLayout(new LayoutMeasurement(0, LayoutUnit.Auto), DockStyle.Left);
                control.Layout = new DockLayout(new LayoutMeasurement(0, LayoutUnit.Auto), DockStyle.Right);
                panel.Controls.Add(label);
                panel.Controls.Add(control);
            }

            /// <summary>
            /// Only stored. The displayed rows are driven by Content, not by this value.
            /// </summary>
            public IPConfig IPConfig {
                get { return myConfig; }
                set { myConfig = value; }
            }

            private void SetIPAddressList(ItemsControl items, IPAddress[] addresses) {
                // Clearing first keeps stale entries from a longer earlier list. A null array
                // leaves the list empty.
                items.Items.Clear();

                if (addresses == null) {
                    return;
                }

                foreach (IPAddress address in addresses) {
                    items.Items.Add(address);
                }
            }

            /// <summary>
            /// Only the first address is shown, so an adapter with two IPs shows just the first. A
            /// null or empty array blanks the label.
            /// </summary>
            private void SetFirstIPAddress(WindowlessLabel label, IPAddress[] addresses) {
                if (addresses != null && addresses.Length > 0) {
                    label.Text = addresses[0].ToString();
                }
                else {
                    label.Text = string.Empty;
                }
            }

            #region IContentPresenter Members

            public object Content {
                get {
                    return myAdapter;
                }
                set {
                    // The value must be an Adapter. Any other type throws an InvalidCastException
                    // here, and null fails on the next line.
                    myAdapter = (Adapter)value;
                    myDHCPPanel.Visible = myAdapter.DHCPEnabled;
                    // The Parent is the DockPanel row built by DockWrap, so the whole row hides.
                    // The row only shows for non-DHCP adapters, so its fixed "False" text stays
                    // correct.
                    myDHCPEnabled.Parent.Visible = !myAdapter.DHCPEnabled;

                    SetFirstIPAddress(myIP, myAdapter.IPAddressList);
                    SetFirstIPAddress(myMask, myAdapter.IPMaskList);
                    SetFirstIPAddress(myGateway, myAdapter.GatewayList);
                    SetIPAddressList(myDNSServers, myAdapter.DNSServerList);

                    // DHCP fields are updated only while their panel is visible. When hidden, they
                    // keep the values of the last DHCP adapter shown.
                    if (myDHCPPanel.Visible) {
                        SetFirstIPAddress(myDHCPServer, myAdapter.DHCPServerList);
                        SetFirstIPAddress(myPrimaryWINSServer, myAdapter.PrimaryWINSServerList);
                        SetFirstIPAddress(mySecondaryWINSServer, myAdapter.SecondaryWINSServerList);
                        // A lease value that is null gives an empty label instead of text.
                        myLeaseObtained.Text = myAdapter.LeaseObtained != null ? myAdapter.LeaseObtained.ToString() : string.Empty;
                        myLeaseExpires.Text = myAdapter.LeaseExpires != null ? myAdapter.LeaseExpires.ToString() : string.Empty;
                    }
                }
            }

            #endregion

        }
    }
}
