/*
 * Shows the license text from the resources in a scrolling stack panel and lets the user accept or
 * decline it from the menu. After the dialog closes, the caller reads EULAAccepted to learn the
 * choice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalvoZo.WindowsMobile.Utilities;
using WindowlessControls;
using WindowlessControls.CommonControls;
using WMIPUtil.Properties;

namespace WMIPUtil
{
    public class EULAForm : WindowsMobileForm
    {
        /// <summary>
        /// Stays false unless Accept is chosen, so any other way of closing the form reads as
        /// declined.
        /// </summary>
        private bool myEULAAccepted;
        private IContainer components;
        private MainMenu mainMenu1;
        private MenuItem myAcceptMenuItem;
        private MenuItem myDeclineMenuItem;
        private VerticalStackPanelHost myHost;
        private WindowlessLabel myEula = new WindowlessLabel();
        public EULAForm()
        {
            // Must run first because it creates myHost, which the lines below fill.
            this.InitializeComponent();
            myEula.Text = Resources.EULA;

            VerticalStackPanelHost acceptHost = new VerticalStackPanelHost();
            WindowlessLabel iAcceptLabel = new WindowlessLabel("I Accept");
            iAcceptLabel.Margin = new Thickness(4, 0, 0, 0);
            acceptHost.Control.Controls.Add(myEula);
            this.myHost.Control.Margin = new Thickness(4, 4, 4, 4);
            this.myHost.Control.Controls.Add(acceptHost);

            WindowlessControlHost.WindowlessHookCommonControlKeyEvents(this);
        }

        public bool EULAAccepted
        {
            get
            {
                return this.myEULAAccepted;
            }
        }

        /// <summary>
        /// Leaves the flag and DialogResult unchanged, so the caller sees the default result.
        /// </summary>
        private void myCancelMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void myOkMenuItem_Click(object sender, EventArgs e)
        {
            this.myEULAAccepted = true;
            // The flag is set before Close so EULAAccepted already reads true when the dialog
            // returns.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.myAcceptMenuItem = new MenuItem();
            this.myDeclineMenuItem = new MenuItem();
            this.myHost = new VerticalStackPanelHost();
            this.SuspendLayout();
            this.mainMenu1.MenuItems.Add(this.myAcceptMenuItem);
            this.mainMenu1.MenuItems.Add(this.myDeclineMenuItem);
            this.myAcceptMenuItem.Text = "Accept";
            this.myAcceptMenuItem.Click += new EventHandler(this.myOkMenuItem_Click);
            this.myDeclineMenuItem.Text = "Decline";
            this.myDeclineMenuItem.Click += new EventHandler(this.myCancelMenuItem_Click);
            this.myHost.AutoScroll = true;
            this.myHost.Dock = DockStyle.Fill;
            this.myHost.Location = new Point(0, 0);
            this.myHost.Name = "myHost";
            this.myHost.Size = new Size(176, 180);
            this.myHost.TabIndex = 0;
            this.myHost.Text = "verticalStackPanelHost1";
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(176, 180);
            this.Controls.Add(this.myHost);
            this.Menu = this.mainMenu1;
            this.Name = "EULAForm";
            this.Text = "License Agreement";
            this.ResumeLayout(false);
        }
    }
}
