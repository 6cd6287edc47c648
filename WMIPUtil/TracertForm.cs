/*
 * Runs a trace route from a Windows Mobile form and logs each hop as it arrives. The menu click
 * checks the host and limits, saves them to IPUtilSettings, then starts DoTraceRoute on a
 * ThreadWrapper worker. That worker hands TracertCallback to IPUtil.TraceRoute and marshals every
 * log line back to the UI thread with Invoke. The menu item's text doubles as the run state:
 * "Trace Route" means idle and "Stop" means running. The worker compares its own thread with
 * myThread.Thread to tell whether it is still the newest trace, so only that trace keeps going and
 * resets the menu.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.Collections.Generic;
using System.Reflection;
using CalvoZo.WindowsMobile.Utilities;
using CalvoZo.WindowsMobile;
using WindowlessControls;
using HorizontalAlignment = WindowlessControls.HorizontalAlignment;
using WindowlessControls.CommonControls;


namespace WMIPUtil
{
	/// <summary>
	/// Summary description for TracertForm.
	/// </summary>
	public class TracertForm : CalvoZo.WindowsMobile.Utilities.WindowsMobileForm
	{
        /// <summary>
        /// Shared bold font for the prefix labels, built from the default label font's name and
        /// size.
        /// </summary>
        static private Font myBoldFont = new Font(WindowlessLabel.DefaultFont.Name, WindowlessLabel.DefaultFont.Size, FontStyle.Bold);
		#region Private Fields
		/// <summary>
		/// Copy of the checkbox state, kept current by the CheckedChanged handler and read by the
		/// worker thread in TracertCallback.
		/// </summary>
		private bool myResolveAddresses;
        private DropdownTextControl myHostNameDropdown = new DropdownTextControl();
        private NumericUpDownControl myMaxHopsTextBox = new NumericUpDownControl();
        private NumericUpDownControl myTimeoutTextBox = new NumericUpDownControl();
        private LogControl myTracertLogger = new LogControl();
        /// <summary>
        /// The most recently started trace; a worker whose thread is not myThread.Thread treats
        /// itself as replaced.
        /// </summary>
        private ThreadWrapper myThread;
        private CheckBoxControl myResolveCheckBox = new CheckBoxControl();
		#endregion

        #region Private Methods
        /// <summary>
        /// Builds a centered row with a bold "text:" label and the given numeric box, both docked
        /// left so they sit side by side.
        /// </summary>
        static private DockPanel CreatePrefixedTextBox(NumericUpDownControl textBox, string text)
        {
            DockPanel panel = new DockPanel();
            WindowlessLabel label = new WindowlessLabel(text + ":", myBoldFont);
            label.Layout = new DockLayout(new LayoutMeasurement(0, LayoutUnit.Pixel), System.Windows.Forms.DockStyle.Left);
            textBox.Layout = new DockLayout(new LayoutMeasurement(0, LayoutUnit.Pixel), System.Windows.Forms.DockStyle.Left);
            panel.Controls.Add(label);
            panel.Controls.Add(textBox);
            panel.HorizontalAlignment = HorizontalAlignment.Center;
            return panel;
        }

        private void myResolveCheckBox_CheckStateChanged(CheckBoxPresenter sender)
        {
            myResolveAddresses = myResolveCheckBox.Checked;
        }

        private void myDoneMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void TracertInvoke(object sender, EventArgs e)
        {
            // The log line arrives as sender, because TracertCallback passes the formatted string
            // in its Invoke call.
            myTracertLogger.Log(sender.ToString());
        }

        private void TracertCompleteCallback(object sender, EventArgs e)
        {
            myTracertLogger.Log("Trace Route Complete");
        }

        /// <summary>
        /// Builds one log line per hop on the worker thread. The hop number is zero-based, so hop 0
        /// is logged as "1 ...".
        /// </summary>
        private bool TracertCallback(int hop, PingReply reply, object state)
        {
            string RouteOutput;
            // A null reply is logged as a timeout, with no address or times.
            if (reply == null)
            {
                RouteOutput = "Request timed out.";
            }
            else
            {
                RouteOutput = string.Format("{0} RTT={1} TTL={2}", reply.Address, reply.RoundTripTime, reply.TimeToLive);
                // Status codes other than success and IP_TTL_EXPIRED_TRANSIT are appended to the
                // line; IP_TTL_EXPIRED_TRANSIT is left out like success.
                if (reply.Status != PingStatus.IP_SUCCESS && reply.Status != PingStatus.IP_TTL_EXPIRED_TRANSIT)
                {
                    RouteOutput = string.Format("{0} {1}", RouteOutput, reply.Status);
                }
                if (myResolveAddresses)
                {
                    // Failed reverse lookups are swallowed and the line is logged without a name;
                    // the cursor is restored in finally either way.
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        Cursor.Show();
                        IPHostEntry entry = Dns.GetHostEntry(reply.Address);
                        if (entry != null)
                        {
                            // The host name goes in front, so a resolved hop reads "(name) address
                            // RTT=.. TTL=..", with any appended status after that.
                            RouteOutput = string.Format("({0}) {1}", entry.HostName, RouteOutput);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                        Cursor.Hide();
                    }
                }
            }
            RouteOutput = string.Format("{0} {1}", hop + 1, RouteOutput);
            // The text goes through Invoke so that the log control is only touched on the UI
            // thread.
            Invoke(new EventHandler(TracertInvoke), RouteOutput);
            // Returns true to keep tracing while the menu reads "Stop" and this is still the trace
            // the form last started; setting it back to "Trace Route" makes the trace stop at the
            // next hop.
            return myTraceRouteMenuItem.Text != "Trace Route" && myThread != null && myThread.Thread == Thread.CurrentThread;
        }
 
        private void TracertStoppedCallback(object sender, EventArgs e)
        {
            myTracertLogger.Log("Tracert Stopped.");
        }
        
        /// <summary>
        /// The same item starts and stops a trace, depending on its current text.
        /// </summary>
        private void myTraceRouteMenuItem_Click(object sender, EventArgs e)
        {
            if (myTraceRouteMenuItem.Text == "Trace Route")
            {
                IPHostEntry entry = null;
                try
                {
                    entry = Dns.GetHostEntry(myHostNameDropdown.Text);
                }
                catch (Exception)
                {
                }
                // Resolution failures and empty address lists both stop here, before any state
                // changes, so the menu still reads "Trace Route".
                if (entry == null || entry.AddressList.Length == 0)
                {
                    MessageBox.Show("Unable to resolve host name.");
                    return;                    
                }
                // Both limits are checked before the text switches to "Stop", so a rejected value
                // leaves the form idle.
                if (myMaxHopsTextBox.Value < 1 || myMaxHopsTextBox.Value > 4096)
                {
                    MessageBox.Show("The Max Hops must be between 1 and 4096.");
                    return;                    
                }
                if (myTimeoutTextBox.Value < 1 || myTimeoutTextBox.Value > 60000)
                {
                    MessageBox.Show("The Ping Timeout must be between 1 and 60000.");
                    return;                    
                }
                myTraceRouteMenuItem.Text = "Stop";
                // The items are copied into a plain list so the reordered history can be saved as
                // a string array.
                string[] items = new string[myHostNameDropdown.ItemsControl.Items.Count];
                myHostNameDropdown.ItemsControl.Items.CopyTo(items, 0);
                List<string> list = new List<string>(items);

                // Removing and then inserting at 0 puts the current host first with no duplicate.
                // With [a, b, c] and text b the result is [b, a, c]. With a new text d it is [d,
                // a, b, c].
                myHostNameDropdown.ItemsControl.Items.Remove(myHostNameDropdown.Text);
                list.Remove(myHostNameDropdown.Text);
                myHostNameDropdown.ItemsControl.Items.Insert(0, myHostNameDropdown.Text);
                list.Insert(0, this.myHostNameDropdown.Text);
                // The saved values seed the controls the next time the form is built.
                IPUtilSettings.HostNames = list.ToArray();
                IPUtilSettings.TraceMaxHops = myMaxHopsTextBox.Value;
                IPUtilSettings.TraceTimeOut = myTimeoutTextBox.Value;
                IPUtilSettings.TraceResolveNames = myResolveCheckBox.Checked;

                myTracertLogger.Clear();
                // When the typed text is already the first resolved address, as with an address
                // literal, it is logged once without brackets.
                if (myHostNameDropdown.Text == entry.AddressList[0].ToString())
                {
                    myTracertLogger.Log(string.Format("Trace Routing {0}", myHostNameDropdown.Text));
                }
                else
                {
                    myTracertLogger.Log(string.Format("Trace Routing {0} [{1}]", myHostNameDropdown.Text, entry.AddressList[0]));
                }

                // GetMethod with only a name finds public methods only, so DoTraceRoute must stay
                // public and keep this name. The three arguments must match its parameters in
                // order and type. myThread is assigned before Start, and Start sets Thread before
                // the worker runs, so the worker's identity checks see it.
                myThread = new ThreadWrapper(this, typeof(TracertForm).GetMethod("DoTraceRoute"), null, entry.AddressList[0], myMaxHopsTextBox.Value, myTimeoutTextBox.Value);
                myThread.Start();
            }
            else
            {
                // Stopping only changes the text; the running worker reads it when its callback
                // returns and ends at the next hop.
                myTraceRouteMenuItem.Text = "Trace Route";
            }
        }

        private void TraceRouteComplete(object sender, EventArgs e)
        {
            myTraceRouteMenuItem.Text = "Trace Route";
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Runs on the ThreadWrapper thread. It logs "stopped" or "complete", then resets the menu
        /// if this trace is still the current one.
        /// </summary>
        public void DoTraceRoute(IPAddress address, int maxHops, int timeout)
        {
            try
            {
                IPUtil.TraceRoute(address, maxHops, timeout, new TraceRouteHandler(TracertCallback), address);
                // The menu text tells a user stop apart from a normal finish once TraceRoute
                // returns; a trace that a newer one replaced was stopped too.
                if (myTraceRouteMenuItem.Text == "Trace Route" || myThread == null || myThread.Thread != Thread.CurrentThread)
                {
                    Invoke(new EventHandler(TracertStoppedCallback));
                }
                else
                {
                    Invoke(new EventHandler(TracertCompleteCallback));
                }
            }
            finally
            {
                // A trace that a newer one replaced does not reset the menu, since that would set
                // a running trace's "Stop" back to "Trace Route".
                if (myThread != null && this.myThread.Thread == Thread.CurrentThread)
                {
                    Invoke(new EventHandler(TraceRouteComplete));
                }
            }
        }
        #endregion

        #region Constructors
		public TracertForm()
		{
            //
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            myHost.Control.Margin = new Thickness(4, 4, 4, 4);
            // The handler is attached before the saved Checked value is applied below, so a change
            // event raised there also updates myResolveAddresses.
            myResolveCheckBox.CheckedChanged += new CheckedChangedEventHandler(myResolveCheckBox_CheckStateChanged);
            // An empty history falls back to a built-in default host; otherwise the most recent
            // host, stored first, becomes the text.
            string[] names = IPUtilSettings.HostNames;
            if (names.Length == 0)
            {
                myHostNameDropdown.Text = "www.yahoo.com";
            }
            else
            {
                myHostNameDropdown.Text = names[0];
            }
            foreach (string name in names)
            {
                myHostNameDropdown.ItemsControl.Items.Add(name);
            }
            myTimeoutTextBox.Value = IPUtilSettings.TraceTimeOut;
            myMaxHopsTextBox.Value = IPUtilSettings.TraceMaxHops;
            myResolveCheckBox.Checked = IPUtilSettings.TraceResolveNames;
            #region Windowless Controls Setup
            WindowlessLabel label = new WindowlessLabel("Resolve Addresses");
            WrapPanel rpanel = new WrapPanel();
            rpanel.Controls.Add(myResolveCheckBox);
            rpanel.Controls.Add(label);

            // Host row, limit rows and checkbox row are stacked and docked to the top, above the
            // log, which fills the space left.
            VerticalStackPanelHost panelHost = new VerticalStackPanelHost();
            WindowlessLabel hostNameLabel = new WindowlessLabel("Hostname/IP:");
            panelHost.Control.Controls.Add(hostNameLabel);
            panelHost.Control.Controls.Add(myHostNameDropdown);
            StackPanel stackPanel  = new StackPanel();
            stackPanel.Margin = new Thickness(0,2,0,2);
            stackPanel.Controls.Add(CreatePrefixedTextBox(myMaxHopsTextBox, "Max Hops"));
            stackPanel.Controls.Add(CreatePrefixedTextBox(myTimeoutTextBox, "Timeout"));
            panelHost.Control.Controls.Add(stackPanel);
            panelHost.Control.Controls.Add(rpanel);
            panelHost.Layout = new DockLayout(new LayoutMeasurement(0, LayoutUnit.Pixel), System.Windows.Forms.DockStyle.Top);

            myTracertLogger.HorizontalAlignment = HorizontalAlignment.Stretch;
            myTracertLogger.VerticalAlignment = VerticalAlignment.Stretch;
            myTracertLogger.Layout = new DockLayout(new LayoutMeasurement(1, LayoutUnit.Pixel), System.Windows.Forms.DockStyle.Top);

            myHost.Control.Controls.Add(panelHost);
            myHost.Control.Controls.Add(myTracertLogger);
            #endregion
            WindowlessControlHost.WindowlessHookCommonControlKeyEvents(this);
		}
        #endregion
		#region Windows Designer Fields

		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
        private DockPanelHost myHost;
		private MenuItem myDoneMenuItem;
		private MenuItem myTraceRouteMenuItem;

		#endregion

		#region Dispose
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
        }
		#endregion

		#region Windows Designer Methods
		/// <summary>
		/// The initial "Trace Route" text is the idle state compared against in several methods, so
		/// any change to it must be made in each of those comparisons.
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu1 = new MainMenu();
            this.myDoneMenuItem = new MenuItem();
            this.myTraceRouteMenuItem = new MenuItem();
            this.myHost = new DockPanelHost();
            this.SuspendLayout();

            this.mainMenu1.MenuItems.Add(this.myDoneMenuItem);
            this.mainMenu1.MenuItems.Add(this.myTraceRouteMenuItem);

            this.myDoneMenuItem.Text = "Done";
            this.myDoneMenuItem.Click += new EventHandler(this.myDoneMenuItem_Click);
            this.myTraceRouteMenuItem.Text = "Trace Route";
            this.myTraceRouteMenuItem.Click += new EventHandler(this.myTraceRouteMenuItem_Click);
            // 
            // myHost
            // 
            this.myHost.BackColor = System.Drawing.Color.White;
            this.myHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myHost.DoubleBuffer = false;
            this.myHost.Focusable = false;
            this.myHost.HorizontalAlignment = WindowlessControls.HorizontalAlignment.Left;
            this.myHost.Layout = null;
            this.myHost.Location = new System.Drawing.Point(0, 0);
            this.myHost.Name = "myHost";
            this.myHost.NeedsMeasure = true;
            this.myHost.Orientation = WindowlessControls.Orientation.Vertical;
            this.myHost.Size = new System.Drawing.Size(240, 268);
            this.myHost.TabIndex = 0;
            this.myHost.Text = "dockPanelHost1";
            this.myHost.VerticalAlignment = WindowlessControls.VerticalAlignment.Top;
            // 
            // TracertForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.myHost);
            this.Menu = this.mainMenu1;
            this.Name = "TracertForm";
            this.Text = "EM IP Utility";
            this.ResumeLayout(false);
		}

		#endregion
	}
}
