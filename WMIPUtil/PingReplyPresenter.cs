using WindowlessControls;
using CalvoZo.WindowsMobile;

namespace WMIPUtil
{
	/// <summary>
	/// Shows one ping reply on a single wrapped row: address, RTT, TTL, then a status only when it
	/// isn't Success.
	/// </summary>
	class PingReplyPresenter : WrapPanel, IInteractiveContentPresenter
	{
		#region Instance Variables

		private PingReply myReply;
		/// <summary>
		/// Protected so the traceroute presenter can append the hostname after the address.
		/// </summary>
		protected WindowlessLabel myIP = new WindowlessLabel();
		private WindowlessLabel myRTT = new WindowlessLabel();
		private WindowlessLabel myTTL = new WindowlessLabel();
		private WindowlessLabel myStatus = new WindowlessLabel();

		#endregion

		#region Construction

		public PingReplyPresenter()
		{
			WrapPanel panel = new WrapPanel();
			panel.Controls.Add(myIP);
			panel.Controls.Add(new WindowlessLabel("RTT=", WindowlessLabel.DefaultFont, new Thickness(6, 0, 0, 0)));
			panel.Controls.Add(myRTT);
			panel.Controls.Add(new WindowlessLabel("TTL=", WindowlessLabel.DefaultFont, new Thickness(6, 0, 0, 0)));
			panel.Controls.Add(myTTL);
			panel.Controls.Add(myStatus);
			myStatus.Margin = new Thickness(6, 0, 0, 0);
			Controls.Add(panel);
		}

		#endregion

		#region IInteractiveContentPresenter Members

		/// <summary>
		/// Null focused and clicked styles mean the row never restyles when focused or clicked.
		/// </summary>
		public IStyle FocusedStyle
		{
			get { return null; }
		}

		#endregion

		#region IInteractiveStyleControl Members

		public IStyle ClickedStyle
		{
			get { return null; }
		}

		#endregion

		#region IContentPresenter Members

		public virtual object Content
		{
			get { return myReply; }
			set
			{
				myReply = value as PingReply;
				// A null or non-PingReply content is treated as a timeout, so every field is
				// blanked and only the timeout text shows.
				if (myReply == null)
				{
					myIP.Text = myRTT.Text = myTTL.Text = string.Empty;
					myStatus.Text = "Request timed out.";
					return;
				}
				myIP.Text = myReply.Address.ToString();
				myRTT.Text = myReply.RoundTripTime.ToString();
				myTTL.Text = myReply.TimeToLive.ToString();
				if (myReply.Status != PingStatus.IP_SUCCESS)
				{
					myStatus.Text = "Status=" + myReply.Status.ToString();
				}
				else
				{
					myStatus.Text = string.Empty;
				}
			}
		}

		#endregion
	}
}
