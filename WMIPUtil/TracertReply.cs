using CalvoZo.WindowsMobile;

namespace WMIPUtil
{
	/// <summary>
	/// A ping reply that also carries the hostname resolved for a traceroute hop.
	/// </summary>
	class TracertReply : PingReply
	{
		private string myHostname;

		public string Hostname
		{
			get { return myHostname; }
			set { myHostname = value; }
		}
	}
}
