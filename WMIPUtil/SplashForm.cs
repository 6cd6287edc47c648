using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using WindowlessControls;
using HorizontalAlignment = WindowlessControls.HorizontalAlignment;
using CalvoZo.WindowsMobile.Utilities;

namespace WMIPUtil
{
	public partial class SplashForm : WindowsMobileForm
	{
		#region Construction

		public SplashForm()
		{
			InitializeComponent();
			// Measuring is suspended while children are added, then done once at the end.
			myHost.SuspendRemeasure();
			DockPanel dock = new DockPanel();
			myHost.Control = dock;
			Font titleFont = new Font(WindowlessLabel.DefaultFont.Name, 16, FontStyle.Bold);
			WindowlessLabel title = new WindowlessLabel("Example Vendor");
			title.Font = titleFont;
			title.VerticalAlignment = VerticalAlignment.Bottom;
			title.HorizontalAlignment = HorizontalAlignment.Center;
			title.HorizontalTextAlignment = HorizontalAlignment.Center;
			title.Margin = new Thickness(0, 0, 0, 10);
			WindowlessLabel subHeader = new WindowlessLabel(string.Format("Version {0}", IPUtilSettings.CurrentVersion));
			subHeader.HorizontalAlignment = HorizontalAlignment.Center;
			subHeader.HorizontalTextAlignment = HorizontalAlignment.Center;
			// Title and version stack at the top; the title's bottom margin spaces them apart.
			title.Layout = subHeader.Layout = new DockLayout(new LayoutMeasurement(0, LayoutUnit.Pixel), DockStyle.Top); 
			dock.Controls.Add(title);
			dock.Controls.Add(subHeader);
			// The image is an embedded resource named after this class's namespace, so renaming
			// the namespace or the file breaks the lookup.
			Stream image = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(SplashForm).Namespace + ".Crescent.png");
			StandardBitmap sb = new StandardBitmap(image);
			WindowlessImage wl = new WindowlessImage(sb, Stretch.Fill);
			wl.HorizontalAlignment = HorizontalAlignment.Center;
			wl.VerticalAlignment = VerticalAlignment.Center;
			// Uniform replaces the Fill passed to the constructor, keeping the image's aspect
			// ratio.
			wl.Stretch = Stretch.Uniform;
			// Weight 1 lets the image fill the space below the text.
			wl.Layout = new DockLayout(new LayoutMeasurement(1, LayoutUnit.Pixel), DockStyle.Top);
			wl.Margin = new Thickness(0, 4, 0, 4);
			dock.Controls.Add(wl);
			myHost.ResumeRemeasure();
			myHost.Remeasure();
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			// A wait cursor shows while the timer waits to open the main screen.
			Cursor.Current = Cursors.WaitCursor;
			Cursor.Show();
		}
		#endregion

		#region Events
		/// <summary>
		/// Fires once: the timer is disabled first so a second tick cannot open another main screen
		/// while the dialog is shown.
		/// </summary>
		private void myTimer_Tick(object sender, EventArgs e)
		{
			myTimer.Enabled = false;
			IPConfigForm config = new IPConfigForm();
			if (!IPUtilSettings.UpgradeChecked)
			{
				// Runs at most once, while no upgrade check has been recorded.
				IPUtilSettings.UpgradeCheck(true);
			}
			HandleDialog(config);
			// The splash closes only after the main screen returns, which ends the application's
			// message loop.
			Close();
		}
		#endregion
	}
}
