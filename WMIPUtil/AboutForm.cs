/*
 * Builds an About screen in two stages. InitializeComponent creates a menu with a Done item and a
 * white, top-aligned vertical stack host that fills the form. The constructor then fills that host
 * with labels and a wrap panel that pairs the version text with an Upgrade link. Clicking the link
 * calls IPUtilSettings.UpgradeCheck, and Done closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalvoZo.WindowsMobile.Utilities;
using WindowlessControls;
using WindowlessControls.CommonControls;

namespace WMIPUtil
{
    public class AboutForm : WindowsMobileForm
    {
        private IContainer components;
        private MainMenu mainMenu1;
        private VerticalStackPanelHost myHost;
        private MenuItem myDoneMenuItem;
        /// <summary>
        /// Created as a field initializer, so it already exists when the constructor sets its
        /// margin and attaches its click handler.
        /// </summary>
        private HyperlinkButton myUpgradeButton = new HyperlinkButton("Upgrade");
        public AboutForm()
        {
            // Must run first, because myHost is created inside InitializeComponent and is null
            // until then.
            this.InitializeComponent();
            // Sets a four-pixel inset on every side around all the stacked content.
            this.myHost.Control.Margin = new Thickness(4, 4, 4, 4);
            this.myHost.Control.Controls.Add(new FormattedLabel("<b>EM IP Utility</b>"));
            WrapPanel aboutWrap = new WrapPanel();
            // The version is read once here, so it is not refreshed while the form stays open.
            aboutWrap.Controls.Add(new WindowlessLabel(string.Format("Version {0}", IPUtilSettings.CurrentVersion)));
            // The six-pixel left margin keeps the link from touching the version text in the wrap
            // panel.
            myUpgradeButton.Control.Margin = new Thickness(6, 0, 0, 0);
            aboutWrap.Controls.Add(myUpgradeButton);
            this.myHost.Control.Controls.Add(aboutWrap);
            this.myHost.Control.Controls.Add(new WindowlessLabel("Copyright © 2008"));
            this.myHost.Control.Controls.Add(new FormattedLabel("<b>Design Team:</b> Jane Doe, John Roe"));
            this.myHost.Control.Controls.Add(new FormattedLabel("<b>Development Team:</b> Alex Smith, Sam Jones, Pat Brown, Kim Lee"));

            // The handler is attached once per form instance, and the button lives only as long as
            // this form.
            myUpgradeButton.WindowlessClick += new WindowlessMouseEvent(myUpgradeButton_WindowlessClick);
        }

        void myUpgradeButton_WindowlessClick(WindowlessControlHost sender, WindowlessMouseEventArgs e)
        {
            // The form stays open while the check runs; only Done closes it.
            IPUtilSettings.UpgradeCheck(false);
        }

        private void myDoneMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// InitializeComponent never assigns components, so the null check is what keeps this from
        /// throwing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes assume 96 DPI, and AutoScaleMode.Dpi rescales them on screens of other densities.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.myHost = new VerticalStackPanelHost();
            this.myDoneMenuItem = new MenuItem();
            this.SuspendLayout();
            this.mainMenu1.MenuItems.Add(this.myDoneMenuItem);
            this.myHost.BackColor = Color.White;
            this.myHost.Dock = DockStyle.Fill;
            this.myHost.DoubleBuffer = false;
            this.myHost.Focusable = false;
            this.myHost.HorizontalAlignment = WindowlessControls.HorizontalAlignment.Left;
            this.myHost.Layout = null;
            this.myHost.Location = new Point(0, 0);
            this.myHost.Name = "myHost";
            this.myHost.NeedsMeasure = true;
            this.myHost.Orientation = WindowlessControls.Orientation.Vertical;
            this.myHost.Size = new Size(240, 268);
            this.myHost.TabIndex = 0;
            this.myHost.Text = "verticalStackPanelHost1";
            this.myHost.VerticalAlignment = WindowlessControls.VerticalAlignment.Top;
            this.myDoneMenuItem.Text = "Done";
            this.myDoneMenuItem.Click += new EventHandler(this.myDoneMenuItem_Click);
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(240, 268);
            this.Controls.Add(this.myHost);
            this.Menu = this.mainMenu1;
            this.Name = "AboutForm";
            this.Text = "About";
            this.ResumeLayout(false);
        }
    }
}
