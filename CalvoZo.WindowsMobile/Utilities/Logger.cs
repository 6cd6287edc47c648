using System;
using System.IO;

namespace CalvoZo.WindowsMobile.Utilities
{
    public delegate void LogFileNotifyLengthEventHandler();

    /// <summary>
    /// Appends entries as lines to LogFilePath, and raises LogFileNotifyLength once the file has
    /// reached NotifyLength bytes, but not again while its own handlers run.
    /// </summary>
    public class Logger
    {
        private string myLogFilePath;
        private bool myTimestamp;
        private int myNotifyLength;
        private bool myNotifying;

        public event LogFileNotifyLengthEventHandler LogFileNotifyLength;

        public string LogFilePath
        {
            get { return myLogFilePath; }
            set { myLogFilePath = value; }
        }

        /// <summary>
        /// While true, each line starts with the date and time.
        /// </summary>
        public bool Timestamp
        {
            get { return myTimestamp; }
            set { myTimestamp = value; }
        }

        public int NotifyLength
        {
            get { return myNotifyLength; }
            set { myNotifyLength = value; }
        }

        public void Log(string entry, int logLevel)
        {
            if (myTimestamp)
            {
                entry = string.Format("{0} {1}", DateTime.Now, entry);
            }
            File.AppendAllText(myLogFilePath, entry + System.Environment.NewLine);
            if (!myNotifying && myNotifyLength > 0 && LogFileNotifyLength != null && new FileInfo(myLogFilePath).Length >= myNotifyLength)
            {
                myNotifying = true;
                try
                {
                    LogFileNotifyLength();
                }
                finally
                {
                    myNotifying = false;
                }
            }
        }
    }
}
