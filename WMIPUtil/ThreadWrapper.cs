using System;
using System.Threading;
using System.Reflection;
namespace WMIPUtil
{
	/// <summary>
	/// Summary description for ThreadWrapper.
	/// </summary>
	public class ThreadWrapper : IThreadAsyncResult
	{
		#region Private Fields      
		/// <summary>
		/// Set by the worker thread once the call and its callback have finished, so waiting on
		/// AsyncWaitHandle blocks until then, whether the wait begins before the thread runs or after.
		/// </summary>
		private ManualResetEvent myCompletedEvent = new ManualResetEvent(false);
        private object myInvokeObject;
		private Thread myThread;
		private bool myCompleted;
		private object[] myArgs;
		private MethodInfo myMethodInfo;
		private object myAsyncState;
		private WaitCallback myCompletedHandler;
		#endregion

		#region Public Properties
		public Thread Thread
		{
			get{return myThread;}
		}
		#endregion

		public void Start()
		{
			myThread = new Thread(new ThreadStart(ThreadMethod));
			myThread.Start();
		}

		/// <summary>
		/// args are passed to methodInfo in order and must match its parameter list, or Invoke
		/// fails and the exception lands in AsyncState.
		/// </summary>
		public ThreadWrapper(object invokeObject, MethodInfo methodInfo, WaitCallback callback, params object[] args)
		{
			myMethodInfo = methodInfo;
			myArgs = args;
			myInvokeObject = invokeObject;
			myCompletedHandler = callback;
		}

		private void ThreadMethod()
		{
			try
			{
				myAsyncState = myMethodInfo.Invoke(myInvokeObject, myArgs);
			}
			catch(Exception e)
			{
				// A thrown exception is stored in AsyncState in place of a return value, so
				// callers must check its type.
				myAsyncState = e;
			}

			try
			{
				myCompleted = true;
				if (myCompletedHandler != null)
				{
					// Exceptions from the callback are swallowed so the event is always set.
					myCompletedHandler(null);
				}
			}
			catch (Exception)
			{
			}
			myCompletedHandler = null;
			myCompletedEvent.Set();
		}

		#region IThreadAsyncResult Members

		public WaitCallback Completed
		{
			get
			{
				return myCompletedHandler;
			}
			set
			{
				myCompletedHandler = value;
			}
		}

		#endregion

		#region IAsyncResult Members

		public object AsyncState
		{
			get{return myAsyncState;}
		}

		public WaitHandle AsyncWaitHandle
		{
			get{return myCompletedEvent;}
		}

		public bool CompletedSynchronously
		{
			get{return false;}
		}

		public bool IsCompleted
		{
			get{return myCompleted;}
		}

		#endregion
	}
}
