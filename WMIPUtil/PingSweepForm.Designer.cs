namespace WMIPUtil
{
	partial class PingSweepForm
	{
		#region Components/Controls

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.MainMenu mainMenu1;

		private WindowlessControls.DockPanelHost myHost;
		private System.Windows.Forms.MenuItem myDoneMenuItem;
		private System.Windows.Forms.MenuItem myPingSweepMenuItem;

		#endregion

		#region Cleanup

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.myDoneMenuItem = new System.Windows.Forms.MenuItem();
			this.myPingSweepMenuItem = new System.Windows.Forms.MenuItem();
			this.myHost = new WindowlessControls.DockPanelHost();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.myDoneMenuItem);
			this.mainMenu1.MenuItems.Add(this.myPingSweepMenuItem);
			// 
			// myDoneMenuItem
			// 
			this.myDoneMenuItem.Text = "Done";
			this.myDoneMenuItem.Click += new System.EventHandler(this.myDoneMenuItem_Click);
			// 
			// myPingSweepMenuItem
			// 
			this.myPingSweepMenuItem.Text = "Ping Sweep";
			this.myPingSweepMenuItem.Click += new System.EventHandler(this.myPingSweepMenuItem_Click);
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
			// PingSweepForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.myHost);
			this.Menu = this.mainMenu1;
			this.Name = "PingSweepForm";
			this.Text = "EM IP Utility";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
