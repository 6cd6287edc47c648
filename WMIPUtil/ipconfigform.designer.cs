using System;
using System.ComponentModel;
using System.Windows.Forms;
namespace WMIPUtil {
    partial class IPConfigForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private MainMenu mainMenu1;
        private MenuItem myExitMenuItem;
        private MenuItem menuItem1;
        private MenuItem myPingMenuItem;
        private MenuItem myTraceRouteMenuItem;
        private MenuItem myPingSweepMenuItem;
        private MenuItem myRenewMenuItem;
        private MenuItem myRenewAllMenuItem;
        private MenuItem mySpeedTestMenuItem;
        private MenuItem myViewLogMenuItem;
        private MenuItem myRefreshMenuItem;
        private WindowlessControls.VerticalStackPanelHost myHost;
        private MenuItem myAboutMenuItem;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.myExitMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.myPingMenuItem = new System.Windows.Forms.MenuItem();
            this.myTraceRouteMenuItem = new System.Windows.Forms.MenuItem();
            this.myPingSweepMenuItem = new System.Windows.Forms.MenuItem();
            this.myRenewMenuItem = new System.Windows.Forms.MenuItem();
            this.myRenewAllMenuItem = new System.Windows.Forms.MenuItem();
            this.mySpeedTestMenuItem = new System.Windows.Forms.MenuItem();
            this.myViewLogMenuItem = new System.Windows.Forms.MenuItem();
            this.myRefreshMenuItem = new System.Windows.Forms.MenuItem();
            this.myHost = new WindowlessControls.VerticalStackPanelHost();
            this.myAboutMenuItem = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.myExitMenuItem);
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            // 
            // myExitMenuItem
            // 
            this.myExitMenuItem.Text = "Exit";
            this.myExitMenuItem.Click += new System.EventHandler(this.myExitMenuItem_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.MenuItems.Add(this.myRefreshMenuItem);
            this.menuItem1.MenuItems.Add(this.myRenewMenuItem);
            this.menuItem1.MenuItems.Add(this.myRenewAllMenuItem);
            this.menuItem1.MenuItems.Add(this.myPingMenuItem);
            this.menuItem1.MenuItems.Add(this.myTraceRouteMenuItem);
            this.menuItem1.MenuItems.Add(this.myPingSweepMenuItem);
            this.menuItem1.MenuItems.Add(this.mySpeedTestMenuItem);
            this.menuItem1.MenuItems.Add(this.myViewLogMenuItem);
            this.menuItem1.MenuItems.Add(this.myAboutMenuItem);
            this.menuItem1.Text = "Menu";
            // 
            // myPingMenuItem
            // 
            this.myPingMenuItem.Text = "Ping";
            this.myPingMenuItem.Click += new System.EventHandler(this.myPingMenuItem_Click);
            // 
            // myTraceRouteMenuItem
            // 
            this.myTraceRouteMenuItem.Text = "Trace Route";
            this.myTraceRouteMenuItem.Click += new System.EventHandler(this.myTraceRouteMenuItem_Click);
            // 
            // myPingSweepMenuItem
            // 
            this.myPingSweepMenuItem.Text = "Ping Sweep";
            this.myPingSweepMenuItem.Click += new System.EventHandler(this.myPingSweepMenuItem_Click);
            // 
            // myRenewMenuItem
            // 
            this.myRenewMenuItem.Text = "Renew IP";
            this.myRenewMenuItem.Click += new System.EventHandler(this.myRenewMenuItem_Click);
            // 
            // myRenewAllMenuItem
            // 
            this.myRenewAllMenuItem.Text = "Renew All IPs";
            this.myRenewAllMenuItem.Click += new System.EventHandler(this.myRenewAllMenuItem_Click);
            // 
            // mySpeedTestMenuItem
            // 
            this.mySpeedTestMenuItem.Text = "Speed Test";
            this.mySpeedTestMenuItem.Click += new System.EventHandler(this.mySpeedTestMenuItem_Click);
            // 
            // myViewLogMenuItem
            // 
            this.myViewLogMenuItem.Text = "Open Log";
            this.myViewLogMenuItem.Click += new System.EventHandler(this.myViewLogMenuItem_Click);
            // 
            // myRefreshMenuItem
            // 
            this.myRefreshMenuItem.Text = "Refresh";
            this.myRefreshMenuItem.Click += new System.EventHandler(this.myRefreshMenuItem_Click);
            // 
            // myHost
            // 
            this.myHost.AutoScroll = true;
            this.myHost.BackColor = System.Drawing.Color.White;
            this.myHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myHost.DoubleBuffer = false;
            this.myHost.Focusable = false;
            this.myHost.HorizontalAlignment = WindowlessControls.HorizontalAlignment.Stretch;
            this.myHost.Layout = null;
            this.myHost.Location = new System.Drawing.Point(0, 0);
            this.myHost.Name = "myHost";
            this.myHost.NeedsMeasure = true;
            this.myHost.Orientation = WindowlessControls.Orientation.Vertical;
            this.myHost.Size = new System.Drawing.Size(240, 268);
            this.myHost.TabIndex = 0;
            this.myHost.Text = "verticalStackPanelHost1";
            this.myHost.VerticalAlignment = WindowlessControls.VerticalAlignment.Top;
            // 
            // myAboutMenuItem
            // 
            this.myAboutMenuItem.Text = "About";
            this.myAboutMenuItem.Click += new System.EventHandler(this.myAboutMenuItem_Click);
            // 
            // IPConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.myHost);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "IPConfigForm";
            this.Text = "ND IP Utility";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
