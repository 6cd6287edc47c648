/*
 * Lets the user pick a host and ping settings, checks them, saves them through IPUtilSettings, and
 * runs the pings on a ThreadWrapper worker. The worker reports each result back to the UI thread
 * through Invoke into a LogControl. The Ping menu item's text doubles as the run state: it reads
 * Stop while a run is active and Ping otherwise, and the worker polls it to learn when to quit.
 * myThread names the current run, so a worker that a newer start has replaced exits without
 * touching the menu.
 */
using System;
using System.Reflection;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using CalvoZo.WindowsMobile;
using CalvoZo.WindowsMobile.Utilities;
using WindowlessControls;
using HorizontalAlignment = WindowlessControls.HorizontalAlignment;
using WindowlessControls.CommonControls;

namespace WMIPUtil
{
    internal class PingForm : WindowsMobileForm
    {
        /// <summary>
        /// Holds the worker for the current run; DoPing compares its Thread with the running thread
        /// to tell whether its run is still the current one.
        /// </summary>
        private ThreadWrapper myThread;
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem myDoneMenuItem;
        private MenuItem myPingMenuItem;
        private DockPanelHost myHost;

        private DropdownTextControl myHostNameDropdown = new DropdownTextControl();
        private NumericUpDownControl mySizeTextBox = new NumericUpDownControl();
        private NumericUpDownControl myCountTextBox = new NumericUpDownControl();
        private NumericUpDownControl myDelayTextBox = new NumericUpDownControl();
        private NumericUpDownControl myTimeoutTextBox = new NumericUpDownControl();
        private LogControl myPingLogger = new LogControl();
        /// <summary>
        /// One bold font shared by every prefix label that CreatePrefixedTextBox builds.
        /// </summary>
        private static Font myBoldFont = new Font( WindowlessLabel.DefaultFont.Name, WindowlessLabel.DefaultFont.Size, FontStyle.Bold );
        
        public PingForm()
        {
            InitializeComponent();
            myHost.Control.Margin = new Thickness( 4, 4, 4, 4 );
            string[] hostNames = IPUtilSettings.HostNames;
            // With no saved history, a single default host becomes both the text and the only
            // item; otherwise the first saved name, the most recently pinged host, is preselected.
            if ( hostNames.Length == 0 )
            {
                myHostNameDropdown.ItemsControl.Items.Add( myHostNameDropdown.Text = "www.yahoo.com" );
            }
            else
            {
                myHostNameDropdown.Text = hostNames[0];
                foreach ( string hostName in hostNames )
                {
                    myHostNameDropdown.ItemsControl.Items.Add( hostName );
                }
            }
            // The numeric fields start from saved settings, which supply their own defaults when
            // nothing is stored.
            mySizeTextBox.Value = IPUtilSettings.PingSize;
            myCountTextBox.Value = IPUtilSettings.PingTries;
            myDelayTextBox.Value = IPUtilSettings.PingDelay;
            myTimeoutTextBox.Value = IPUtilSettings.PingTimeout;

            VerticalStackPanelHost panelHost = new VerticalStackPanelHost();
            WindowlessLabel hostNameLabel = new WindowlessLabel( "Hostname/IP:" );
            panelHost.Control.Controls.Add( hostNameLabel );
            panelHost.Control.Controls.Add( myHostNameDropdown );

            WrapPanel settingsPanel = new WrapPanel();
            settingsPanel.Margin = new Thickness( 0, 2, 0, 2 );
            StackPanel layout1 = new StackPanel();
            layout1.Margin = new Thickness( 0, 0, 10, 0 );
            layout1.Controls.Add( CreatePrefixedTextBox( mySizeTextBox, "Size" ) );
            layout1.Controls.Add( CreatePrefixedTextBox( myCountTextBox, "# Pings" ) );
            StackPanel layout2 = new StackPanel();
            layout2.Controls.Add( CreatePrefixedTextBox( myDelayTextBox, "Delay (sec)" ) );
            layout2.Controls.Add( CreatePrefixedTextBox( myTimeoutTextBox, "Timeout" ) );
            settingsPanel.Controls.Add( layout1 );
            settingsPanel.Controls.Add( layout2 );
            panelHost.Control.Controls.Add( settingsPanel );
            panelHost.Layout = new DockLayout( new LayoutMeasurement( 0.0, LayoutUnit.Ratio ), DockStyle.Top );
            

            myPingLogger.HorizontalAlignment = HorizontalAlignment.Stretch;
            myPingLogger.VerticalAlignment = VerticalAlignment.Stretch;
            myPingLogger.Layout = new DockLayout( new LayoutMeasurement( 1.0, LayoutUnit.Ratio ), DockStyle.Top ); 
            myHost.Control.Controls.Add( panelHost );
            myHost.Control.Controls.Add( myPingLogger );

            WindowlessControlHost.WindowlessHookCommonControlKeyEvents( this );
        }

        /// <summary>
        /// Builds one labelled row: the bold label with a colon, then the box, both docked left,
        /// with the row right-aligned in its column.
        /// </summary>
        private static DockPanel CreatePrefixedTextBox( NumericUpDownControl textBox, string text )
        {
            DockPanel panel = new DockPanel();
            WindowlessLabel label = new WindowlessLabel( text + ":", myBoldFont );
            label.Layout = new DockLayout( new LayoutMeasurement( 0.0, LayoutUnit.Ratio ), DockStyle.Left );
            textBox.Layout = new DockLayout( new LayoutMeasurement( 0.0, LayoutUnit.Ratio ), DockStyle.Left );
            panel.Controls.Add( label );
            panel.Controls.Add( textBox );
            panel.HorizontalAlignment = HorizontalAlignment.Right;
            return panel;
        }

        private void myDoneMenuItem_Click(object sender, System.EventArgs e)
        {
            // Stops a running ping, as Stop does, before the screen closes.
            myPingMenuItem.Text = "Ping";
            Close();
        }

        /// <summary>
        /// Branches on the menu text. With Ping it resolves, validates, saves and starts a run;
        /// with Stop it only resets the text, which the worker notices after its current ping
        /// returns or within 100 ms during its delay.
        /// </summary>
        private void myPingMenuItem_Click( object sender, EventArgs e )
        {
            if ( myPingMenuItem.Text == "Ping" )
            {
                System.Net.IPHostEntry entry = null;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    Cursor.Show();
                    // Any resolution error is swallowed and leaves entry null, which the check
                    // below reports as an unresolvable host; the cursor is restored either way.
                    entry = System.Net.Dns.GetHostEntry( myHostNameDropdown.Text );
                }
                catch (Exception) { }
                finally
                {
                    Cursor.Current = Cursors.Default;
                    Cursor.Hide();
                }

                if ( entry == null || entry.AddressList.Length == 0 )
                {
                    MessageBox.Show( "Unable to resolve host name." );
                    return;
                }

                // Checked in order, and the first failure ends the click, so nothing is saved or
                // logged unless all four pass: size 1 to 65535, timeout 1 to 60000, delay 0 to
                // 3600 seconds, count 1 to 4096.
                if ( mySizeTextBox.Value < 1 || mySizeTextBox.Value > 65535 )
                {
                    MessageBox.Show( "The Ping Size must be between 1 and 65535." );
                    return;
                }
                
                if ( myTimeoutTextBox.Value < 1 || myTimeoutTextBox.Value > 60000 )
                {
                    MessageBox.Show( "The Ping Timeout must be between 1 and 60000." );
                    return;
                }

                if ( myDelayTextBox.Value < 0 || myDelayTextBox.Value > 3600 )
                {
                    MessageBox.Show( "The Ping Delay must be between 0 and 3600." );
                    return;
                }

                if ( myCountTextBox.Value < 1 || myCountTextBox.Value > 4096 )
                {
                    MessageBox.Show( "The Ping Count must be between 1 and 4096." );
                    return;
                }

                // The text switches to Stop before the worker starts, because the worker quits as
                // soon as it reads Ping.
                myPingMenuItem.Text = "Stop";
                // Moves the current host to the front of both the dropdown and the saved list;
                // Remove does nothing for a newly typed name, so it is simply added in front. For
                // example, items a, b, c with c typed become c, a, b, and only the first five
                // reach the registry.
                string[] names = new string[myHostNameDropdown.ItemsControl.Items.Count];
                myHostNameDropdown.ItemsControl.Items.CopyTo( names, 0 );
                List<string> nameList = new List<string>( names );
                myHostNameDropdown.ItemsControl.Items.Remove( myHostNameDropdown.Text );
                nameList.Remove( myHostNameDropdown.Text );
                myHostNameDropdown.ItemsControl.Items.Insert( 0, myHostNameDropdown.Text );
                nameList.Insert( 0, myHostNameDropdown.Text );
                // Settings are saved only after every check has passed.
                IPUtilSettings.PingSize = mySizeTextBox.Value;
                IPUtilSettings.HostNames = nameList.ToArray();
                IPUtilSettings.PingTries = myCountTextBox.Value;
                IPUtilSettings.PingDelay = myDelayTextBox.Value;
                IPUtilSettings.PingTimeout = myTimeoutTextBox.Value;
                // Clearing first makes the header line the first entry of the run, so it is the
                // one logged with the Timestamp flag set.
                myPingLogger.Clear();
                // The bracketed address is left out when the typed text already equals the first
                // resolved address, as it does for a numeric IP.
                if ( myHostNameDropdown.Text == entry.AddressList[0].ToString() )
                {
                    myPingLogger.Log( String.Format( "Pinging {0}", myHostNameDropdown.Text ) );
                }
                else
                {
                    myPingLogger.Log( String.Format( "Pinging {0} [{1}]", myHostNameDropdown.Text, entry.AddressList[0] ) );
                }
                // DoPing is found by name with GetMethod, which only sees public methods, so
                // DoPing must stay public. The argument array must match its parameters in order:
                // address, size, count, delay, timeout. Only the first resolved address is pinged.
                myThread = new ThreadWrapper( this, typeof( PingForm ).GetMethod( "DoPing" ), null, new object[] { entry.AddressList[0], mySizeTextBox.Value, myCountTextBox.Value, myDelayTextBox.Value, myTimeoutTextBox.Value } );
                myThread.Start();
            }
            else
            {
                myPingMenuItem.Text = "Ping";
            }
        }

        /// <summary>
        /// Resets the menu on the UI thread once the current worker ends, whether it finished, was
        /// stopped or failed.
        /// </summary>
        private void PingComplete(object sender, EventArgs e)
	    {
		    myPingMenuItem.Text = "Ping";
	    }

        /// <summary>
        /// sender carries the line that DoPing passed through Invoke.
        /// </summary>
        private void PingReplyCallback( object sender, EventArgs e )
        {
            myPingLogger.Log( sender.ToString() );
        }

        private void PingCompleteCallback( object sender, EventArgs e ) 
        {
            myPingLogger.Log( sender.ToString() );
        }

        private void PingStoppedCallback( object sender, EventArgs e ) 
        {
            myPingLogger.Log( "Ping Stopped." );
        }

	    /// <summary>
	    /// Runs on the worker thread and goes through Invoke for every UI update; each ping is sent
	    /// with a TTL of 64.
	    /// </summary>
	    public void DoPing( System.Net.IPAddress address, int size, int count, int delay, int timeout )
	    {
		    try
            {
                int recvd = 0;
                int minTime = Int32.MaxValue;
                int maxTime = Int32.MinValue;
                int sumTime = 0;
                for ( int i = 0; i < count; i++ )
                {
                    PingReply r = IPUtil.Ping( address, 64, size, timeout );
                    // Checked after each ping returns: the run ends if the menu was reset to Ping,
                    // if myThread was cleared, or if myThread now belongs to a newer run.
                    if ( myPingMenuItem.Text == "Ping" || myThread == null || myThread.Thread != Thread.CurrentThread )
                    {
                        Invoke( new EventHandler( PingStoppedCallback ) );
                        return;
                    }
                        
                    string result;
                    // A null reply counts as a timeout and is left out of the received count and
                    // the times; a reply with a non-success status is still counted, with its
                    // status appended to the line.
                    if ( r == null ) 
                    {
                        result = "Request timed out.";
                    } 
                    else 
                    {
                        recvd++;
                        sumTime += r.RoundTripTime;
                        minTime = Math.Min( minTime, r.RoundTripTime );
                        maxTime = Math.Max( maxTime, r.RoundTripTime );
                        result = string.Format( "RTT={0} TTL={1}", r.RoundTripTime, r.TimeToLive );
                        if ( r.Status != PingStatus.IP_SUCCESS ) 
                        {
                            result = string.Format( "{0} {1}", result, r.Status );
                        }
                    }
                    // Each line shows a 1-based sequence number and the reply's address when there
                    // is one, otherwise the target address.
                    string log = string.Format( "{0} {1} {2}", i + 1, r != null ? r.Address : address, result );
                    Invoke( new EventHandler( PingReplyCallback ), new object[] { log } );
                    // The delay ends early once the ping is stopped or replaced.
                    for ( int waited = 0; waited < delay * 1000 && myPingMenuItem.Text != "Ping" && myThread != null && myThread.Thread == Thread.CurrentThread; waited += 100 )
                    {
                        // The delay is given in seconds and slept in 100 ms steps so a stop is
                        // seen quickly: a delay of 2 allows at most 20 steps and a delay of 0
                        // none. It also runs after the last ping, before the statistics.
                        Thread.Sleep( 100 );
                    }
                }
                string logMessage = string.Format( "Ping statistics for {0}\nPacks: Sent {1}, Rec'd = {2}, Lost = {3}", address, count, recvd, count - recvd );
                // minTime keeps Int32.MaxValue only when no reply arrived, so the division by
                // recvd runs only when recvd is at least 1. Replies of 10, 20 and 30 ms give Min
                // 10, Max 30 and Avg 20, with the average truncated by integer division.
                if ( minTime != Int32.MaxValue ) 
                {
                    logMessage = string.Format( "{0}\nRTT (ms): Min = {1}ms, Max = {2}ms, Avg = {3}ms\n\nPing Complete", logMessage, minTime, maxTime, sumTime / recvd );
                }
                Invoke( new EventHandler( PingCompleteCallback ), new object[] { logMessage } );
            }
            finally
            {
                // Runs even after an early stop or an exception; only a worker that is still
                // current resets the menu, so an older run can't flip a newer run's Stop back to
                // Ping.
                if ( myThread != null && myThread.Thread == Thread.CurrentThread )
                {
                    Invoke( new EventHandler( PingComplete ) );
                }
            }
        }

        /// Clean up any resources being used.
        protected override void Dispose( bool disposing )
        {
            // components is released only on an explicit dispose, while base disposal runs in both
            // cases.
            if ( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.myDoneMenuItem = new System.Windows.Forms.MenuItem();
            this.myPingMenuItem = new System.Windows.Forms.MenuItem();
            this.myHost = new WindowlessControls.DockPanelHost();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add( this.myDoneMenuItem );
            this.mainMenu1.MenuItems.Add( this.myPingMenuItem );
            // 
            // myDoneMenuItem
            // 
            this.myDoneMenuItem.Text = "Done";
            this.myDoneMenuItem.Click += new System.EventHandler( this.myDoneMenuItem_Click );
            // 
            // myPingMenuItem
            // 
            this.myPingMenuItem.Text = "Ping";
            this.myPingMenuItem.Click += new System.EventHandler( this.myPingMenuItem_Click );
            // 
            // myHost
            // 
            this.myHost.BackColor = System.Drawing.Color.White;
            this.myHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myHost.DoubleBuffer = false;
            this.myHost.Focusable = false;
            this.myHost.HorizontalAlignment = WindowlessControls.HorizontalAlignment.Left;
            this.myHost.Layout = null;
            this.myHost.Location = new System.Drawing.Point( 0, 0 );
            this.myHost.Name = "myHost";
            this.myHost.NeedsMeasure = true;
            this.myHost.Orientation = WindowlessControls.Orientation.Vertical;
            this.myHost.Size = new System.Drawing.Size( 240, 268 );
            this.myHost.TabIndex = 0;
            this.myHost.Text = "dockPanelHost1";
            this.myHost.VerticalAlignment = WindowlessControls.VerticalAlignment.Top;
            // 
            // PingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size( 240, 268 );
            this.Controls.Add( this.myHost );
            this.Menu = this.mainMenu1;
            this.Name = "PingForm";
            this.Text = "CT IP Utility";
            this.ResumeLayout( false );

        }
        #endregion
    }
}
