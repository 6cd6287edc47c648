using System;
using System.Collections.Generic;
using System.IO;
using CalvoZo.WindowsMobile.Utilities;

namespace WMIPUtil {
    /// <summary>
    /// Writes to a log file named by the time it was opened and the device ID. When the file
    /// reaches LogMaxSize, it starts a new file with a fresh header and trims the folder to
    /// LogMaxNum files.
    /// </summary>
    public static class IPUtilLogger {
        private static Logger myLogger;

        /// <summary>
        /// The order matters. The path must be set before the header is written, and trimming runs
        /// after the new file exists so it counts toward the limit.
        /// </summary>
        static IPUtilLogger() {
            myLogger = new Logger();
            SetLogFilePath();
            WriteHeader();
            DeleteExtraLogFiles();
            myLogger.NotifyLength = IPUtilSettings.LogMaxSize;
            myLogger.LogFileNotifyLength += new LogFileNotifyLengthEventHandler(myLogger_LogFileNotifyLength);
        }

        /// <summary>
        /// Sorts in reverse order, newest first, so everything past LogMaxNum is the oldest.
        /// </summary>
        private static int CompareCreationTime(FileInfo one, FileInfo two) {
            return two.CreationTime.CompareTo(one.CreationTime);
        }

        private static void DeleteExtraLogFiles() {
            DirectoryInfo dir = Directory.CreateDirectory(IPUtilSettings.LogFolderLocation);

            try {
                FileInfo[] files = dir.GetFiles();

                if (files.Length > IPUtilSettings.LogMaxNum) {
                    List<FileInfo> infos = new List<FileInfo>(files);
                    infos.Sort(CompareCreationTime);

                    // Keeps the first LogMaxNum (newest) files. For example, with a limit of 5 and
                    // 7 files, the two oldest are deleted.
                    for (int i = IPUtilSettings.LogMaxNum; i < infos.Count; i++) {
                        try {
                            infos[i].Delete();
                        }
                        catch (Exception) {
                            //who cares, we can't get to it
                        }
                    }
                }
            }
            catch (Exception) {
                //not a lot we can do, probably permissions issue 
            }
        }

        private static void SetLogFilePath() {
            string path = IPUtilSettings.LogFolderLocation;
            string fileName;
            DateTime now = DateTime.Now;
            Directory.CreateDirectory(path);
            // Second resolution: two files opened within the same second on one device get the
            // same name.
            fileName = string.Format("{0}-{1}-{2} {3}.{4}.{5} {6}.txt", now.Month, now.Day, now.Year, now.Hour, now.Minute, now.Second, CalvoZo.WindowsMobile.Utilities.Environment.DeviceID);
            myLogger.LogFilePath = Path.Combine(path, fileName);
        }

        public static void WriteHeader() {
            // The header is written without timestamps. Timestamping is left on afterwards
            // regardless of its earlier state.
            myLogger.Timestamp = false;
            Log("*****************************************");
            Log("Northwind Devices Ltd.");
            Log("IP Utility Log");
            Log(string.Format("Name: {0}", CalvoZo.WindowsMobile.Utilities.Environment.DeviceName));
            Log(string.Format("Model: {0}", CalvoZo.WindowsMobile.Utilities.Environment.DeviceModel));
            Log(string.Format("Opened: {0}", DateTime.Now));
            Log("*****************************************");
            myLogger.Timestamp = true;
        }

        /// <summary>
        /// Called by the logger when the current file reaches NotifyLength. Rolls to a new file and
        /// then enforces the file count.
        /// </summary>
        private static void myLogger_LogFileNotifyLength() {
            SetLogFilePath();
            WriteHeader();
            DeleteExtraLogFiles();
        }

        /// <summary>
        /// Logs the specified entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        public static void Log(string entry) {
            myLogger.Log(entry, 0);
        }

        /// <summary>
        /// Logs the specified entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="logLevel">The log level.</param>
        public static void Log(string entry, int logLevel) {
            // Null entries are dropped here. The single-argument overload passes its entry
            // straight to the logger without this check.
            if (entry == null) {
                return;
            }
            myLogger.Log(entry, logLevel);
        }

        /// <summary>
        /// Logs the exception.
        /// </summary>
        /// <param name="e">The exception.</param>
        public static void LogException(Exception e) {
            // The heading is timestamped, but the stack trace and the chain of exception types and
            // messages that follow are not. Inner exceptions are walked until none are left, then
            // timestamping is turned on again for the entries after.
            Logger.Timestamp = true;
            Log("Exception:");
            Logger.Timestamp = false;
            Log(e.StackTrace);
            while (e != null) {
                Log(e.GetType().ToString());
                Log(e.Message);
                e = e.InnerException;
                if (e != null) {
                    Log("Inner Exception:");
                }
            }
            Logger.Timestamp = true;
        }

        public static Logger Logger {
            get { return myLogger; }
        }

        public static String LogFilePath {
            get { return myLogger.LogFilePath; }
        }
    }
}
