using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using WindowlessControls;
using HorizontalAlignment = WindowlessControls.HorizontalAlignment;
using CalvoZo.WindowsMobile.Utilities;
using CalvoZo.WindowsMobile;
using System.Reflection;

namespace WMIPUtil
{
	public partial class PingSweepForm : WindowsMobileForm
	{
		private static Font myBoldFont = new Font(WindowlessLabel.DefaultFont.Name, WindowlessLabel.DefaultFont.Size, FontStyle.Bold);

		/// <summary>
		/// Builds a "text:" bold label docked left of a 40-pixel text box, with the pair
		/// right-aligned.
		/// </summary>
		private static DockPanel CreatePrefixedTextBox(TextBox textBox, string text)
		{
			DockPanel panel = new DockPanel();
			WindowlessLabel label = new WindowlessLabel(text + ":", myBoldFont);
			textBox.Width = 40;
			WindowlessControlHost textHost = WindowlessControlHost.CreateHostControl(textBox, true, true);
			label.Layout = textHost.Layout = new DockLayout(new LayoutMeasurement(0, LayoutUnit.Pixel), DockStyle.Left);
			panel.Controls.Add(label);
			panel.Controls.Add(textHost);
			panel.HorizontalAlignment = HorizontalAlignment.Right;
			return panel;
		}

		/// <summary>
		/// Same layout for a numeric up-down control, which needs no host wrapper and keeps its own
		/// width.
		/// </summary>
		private static DockPanel CreatePrefixedTextBox(WindowlessControls.CommonControls.NumericUpDownControl textBox, string text)
		{
			DockPanel panel = new DockPanel();
			WindowlessLabel label = new WindowlessLabel(text + ":", myBoldFont);
			label.Layout = new DockLayout(new LayoutMeasurement(0, LayoutUnit.Pixel), DockStyle.Left);
			textBox.Layout = new DockLayout(new LayoutMeasurement(0, LayoutUnit.Pixel), DockStyle.Left);
			panel.Controls.Add(label);
			panel.Controls.Add(textBox);
			panel.HorizontalAlignment = HorizontalAlignment.Right;
			return panel;
		}

		#region Variables

		ThreadWrapper myThread;

		TextBox myStartIPTextBox = new TextBox();
		TextBox myEndIPTextBox = new TextBox();
		WindowlessControls.CommonControls.NumericUpDownControl mySizeTextBox = new WindowlessControls.CommonControls.NumericUpDownControl();
		WindowlessControls.CommonControls.NumericUpDownControl myTimeoutTextBox = new WindowlessControls.CommonControls.NumericUpDownControl();
		LogControl mySweepLogger = new LogControl();

		#endregion

		#region Construction

		public PingSweepForm()
		{
			InitializeComponent();

			// Initialize host control.
			myHost.Control.Margin = new Thickness(4, 4, 4, 4);

			// Setup TextBoxes forms.
			myStartIPTextBox.Text = IPUtilSettings.DefaultPingSweepStart;
			myEndIPTextBox.Text = IPUtilSettings.DefaultPingSweepEnd;
			// Size and timeout are restored from the previous sweep's saved settings.
			mySizeTextBox.Value = IPUtilSettings.PingSweepSize;
			myTimeoutTextBox.Value = IPUtilSettings.PingSweepTimeout;

			// Setup layout controls.
			VerticalStackPanelHost panelHost = new VerticalStackPanelHost();
			WindowlessLabel label = new WindowlessLabel("Beginning IP:");
			panelHost.Control.Controls.Add(label);
			WindowlessControlHost sHost = WindowlessControlHost.CreateHostControl(myStartIPTextBox, true, false);
			panelHost.Control.Controls.Add(sHost);
			label = new WindowlessLabel("Ending IP:");
			panelHost.Control.Controls.Add(label);
			WindowlessControlHost eHost = WindowlessControlHost.CreateHostControl(myEndIPTextBox, true, false);
			panelHost.Control.Controls.Add(eHost);
			WrapPanel sizetimeoutPanel = new WrapPanel();
			sizetimeoutPanel.Margin = new Thickness(0, 2, 0, 2);
			DockPanel innerPanel = CreatePrefixedTextBox(mySizeTextBox, "Size");
			innerPanel.Margin = new Thickness(0, 0, 10, 0);
			sizetimeoutPanel.Controls.Add(innerPanel);
			sizetimeoutPanel.Controls.Add(CreatePrefixedTextBox(myTimeoutTextBox, "Timeout"));
			panelHost.Control.Controls.Add(sizetimeoutPanel);
			panelHost.Layout = new DockLayout(new LayoutMeasurement(0, LayoutUnit.Pixel), DockStyle.Top);

			mySweepLogger.HorizontalAlignment = HorizontalAlignment.Stretch;
			mySweepLogger.VerticalAlignment = VerticalAlignment.Stretch;
			// The logger docks last with weight 1 so it takes the space left under the input
			// panel.
			mySweepLogger.Layout = new DockLayout(new LayoutMeasurement(1, LayoutUnit.Pixel), DockStyle.Top);

			myHost.Control.Controls.Add(panelHost);
			myHost.Control.Controls.Add(mySweepLogger);

			// Hooks key events of the hosted native controls so they work inside the windowless
			// layout.
			WindowlessControlHost.WindowlessHookCommonControlKeyEvents(this);
		}
		#endregion

		#region Event Handlers

		private void myDoneMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		private uint BytesToInt(byte[] bytes)
		{
			List<byte> list = new List<byte>(bytes);
			list.Reverse();
			bytes = list.ToArray();
			return BitConverter.ToUInt32(bytes, 0);
		}

		private void myPingSweepMenuItem_Click(object sender, EventArgs e)
		{
			// The menu text doubles as the sweep state: "Ping Sweep" means idle, "Stop" means
			// running.
			if (myPingSweepMenuItem.Text == "Ping Sweep")
			{
				IPAddress start = null;
				IPAddress end = null;
				try
				{
					start = IPAddress.Parse(myStartIPTextBox.Text);
					end = IPAddress.Parse(myEndIPTextBox.Text);
				}
				catch (Exception) { }
				if (start == null || end == null)
				{
					MessageBox.Show("Unable to parse IP Address.");
					return;
				}
				uint intstart = BytesToInt(start.GetAddressBytes());
				uint intend = BytesToInt(end.GetAddressBytes());
				// An equal start and end is rejected too, so a sweep always covers at least two
				// addresses.
				if (intstart >= intend)
				{
					MessageBox.Show("The start address needs to be before the end address.");
					return;
				}
				if (mySizeTextBox.Value < 1 || mySizeTextBox.Value > 65527)
				{
					MessageBox.Show("The Ping Sweep Size must be between 1 and 65527.");
					return;
				}
				if (myTimeoutTextBox.Value < 1 || myTimeoutTextBox.Value > 60000)
				{
					MessageBox.Show("The Ping Sweep Timeout must be between 1 and 60000.");
					return;
				}
				// Settings are saved only after every check has passed.
				myPingSweepMenuItem.Text = "Stop";
				IPUtilSettings.DefaultPingSweepStart = start.ToString();
				IPUtilSettings.DefaultPingSweepEnd = end.ToString();
				IPUtilSettings.PingSweepSize = mySizeTextBox.Value;
				IPUtilSettings.PingSweepTimeout = myTimeoutTextBox.Value;
				mySweepLogger.Clear();
				mySweepLogger.Log("Beginning Ping Sweep:");
				// DoPing is found by name through reflection, so it has to stay public and keep
				// its signature.
				myThread = new ThreadWrapper(this, typeof(PingSweepForm).GetMethod("DoPing"), null, start, end, mySizeTextBox.Value, myTimeoutTextBox.Value);
				myThread.Start();
			}
			else
			{
				// Stopping only changes the menu text; the worker sees it after its current ping
				// and exits.
				myPingSweepMenuItem.Text = "Ping Sweep";
			}
		}

		private void PingComplete(object sender, EventArgs e)
		{
			myPingSweepMenuItem.Text = "Ping Sweep";
		}

		private void PingReplyCallback(object sender, EventArgs e)
		{
			mySweepLogger.Log(sender.ToString());
		}

		private void PingCompleteCallback(object sender, EventArgs e)
		{
			mySweepLogger.Log(sender.ToString());
		}

		private void PingStoppedCallback(object sender, EventArgs e)
		{
			mySweepLogger.Log("Ping Sweep Stopped.");
		}

		#endregion

		#region DoPing

		/// <summary>
		/// Runs on the worker thread; every UI update goes through Invoke.
		/// </summary>
		public void DoPing(IPAddress startAddress, IPAddress endAddress, int size, int timeout)
		{
			try
			{
				int count = 1;
				byte[] startbytes = startAddress.GetAddressBytes();
				int success = 0;
				int failure = 0;

				// Each octet counts from the start address's octet only while all higher octets
				// still equal the start, then from 0, up to 255.
				for (int one = startbytes[0]; one <= 255; one++)
				{
					for (int two = (one == startbytes[0]) ? startbytes[1] : 0; two <= 255; two++)
					{
						for (int three = (one == startbytes[0] && two == startbytes[1]) ? startbytes[2] : 0; three <= 255; three++)
						{
							for (int four = (one == startbytes[0] && two == startbytes[1] && three == startbytes[2]) ? startbytes[3] : 0; four <= 255; four++)
							{
								IPAddress target = IPAddress.Parse(string.Format("{0}.{1}.{2}.{3}",
										one, two, three, four));
								PingReply reply = IPUtil.Ping(target, 64, size, timeout);
								// Checked after each ping: the sweep was stopped, or a newer sweep
								// replaced this thread, so this one must quit without logging
								// further replies.
								if (myPingSweepMenuItem.Text == "Ping Sweep" || myThread == null || myThread.Thread != System.Threading.Thread.CurrentThread)
								{
									// Abandoned, exit thread.
									Invoke(new EventHandler(PingStoppedCallback));
									return;
								}

								string msg;
								if (reply == null)
								{
									failure++;
									msg = "Request timed out.";
								}
								else
								{
									// Any reply counts as a success, even one whose status is not
									// Success.
									success++;
									msg = string.Format("RTT={0} TTL={1}", reply.RoundTripTime, reply.TimeToLive);
									if (reply.Status != PingStatus.IP_SUCCESS)
									{
										msg = string.Format("{0} {1}", msg, reply.Status);
									}
								}
								// Uses the replying address when there is one, otherwise the
								// target pinged.
								string status = string.Format("{0} {1} {2}", count, reply != null ? reply.Address : target, msg);
								Invoke(new EventHandler(PingReplyCallback), new object[] { status });
								// Increment, break if needed.
								count++;
								// The sweep ends on an exact match with the end address, which
								// the loops reach since it lies after the start.
								if (target.Equals(endAddress))
								{
									string end = string.Format("Succeeded={0}, Failed={1}", success, failure);
									Invoke(new EventHandler(PingCompleteCallback), new object[] { end });
									return;
								}
							}
						}
					}
				}
			}
			finally
			{
				// Only the current sweep thread resets the menu, so a replaced thread cannot reset
				// the menu for a newer sweep.
				if (myThread != null && myThread.Thread == System.Threading.Thread.CurrentThread)
				{
					// Do not "PingStoppedCallback" as that is when thread is abandoned.
					Invoke(new EventHandler(PingComplete));
				}
			}
		}

		#endregion
	}
}
