using WindowlessControls;

namespace WMIPUtil
{
	/// <summary>
	/// Reuses the ping row and appends "(hostname)" to the address.
	/// </summary>
	class TracertReplyPresenter : PingReplyPresenter
	{
		#region Properties

		public override object Content
		{
			get
			{
				return base.Content;
			}
			set
			{
				// The base setter runs first because it overwrites the address text that the
				// hostname is appended to.
				base.Content = value;
				TracertReply reply = Content as TracertReply;
				// Timed-out hops and hops without a resolved name keep the plain address.
				if (reply == null || string.IsNullOrEmpty(reply.Hostname))	// Timeout.
				{
					return;
				}
				myIP.Text += string.Format("({0})", reply.Hostname);
			}
		}

		#endregion
	}
}
