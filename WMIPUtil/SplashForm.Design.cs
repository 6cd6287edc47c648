namespace WMIPUtil {
	partial class SplashForm {
		#region Vars

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// An empty menu keeps the form's menu bar in place.
		/// </summary>
		private System.Windows.Forms.MainMenu mainMenu1;

		private WindowlessControls.WindowlessControlHost myHost;
		/// <summary>
		/// Enabled from the start with no interval set, so it uses the timer's default interval and
		/// begins counting when the form is created.
		/// </summary>
		private System.Windows.Forms.Timer myTimer;
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
			this.myHost = new WindowlessControls.WindowlessControlHost();
			this.myTimer = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// myHost
			// 
			this.myHost.BackColor = System.Drawing.Color.White;
			this.myHost.Control = null;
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
			this.myHost.Text = "myHost";
			this.myHost.VerticalAlignment = WindowlessControls.VerticalAlignment.Top;
			// 
			// myTimer
			// 
			this.myTimer.Enabled = true;
			this.myTimer.Tick += new System.EventHandler(this.myTimer_Tick);
			// 
			// SplashForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.myHost);
			this.Menu = this.mainMenu1;
			this.Name = "SplashForm";
			this.Text = "EM IP Utility";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
