using System;
using System.Threading;
namespace WMIPUtil
{
	/// <summary>
	/// Summary description for IThreadAsyncResult.
	/// </summary>
	public interface IThreadAsyncResult : IAsyncResult
	{
		/// <summary>
		/// Callback run on the worker thread once the call finishes; it gets a null state.
		/// </summary>
		WaitCallback Completed{get; set;}
	}
}
