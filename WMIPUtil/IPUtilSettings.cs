/*
 * Keeps the utility's preferences as named values under one current-user registry key. Each read
 * goes through a helper that falls back to a built-in default when the read throws. Ints are
 * written as DWORDs and text as strings, while booleans are stored as 1 or 0 and read as true for
 * any non-zero value. The host history is spread over five numbered values. UpgradeCheck sends the
 * stored service address, the assembly version and the device ID to a web service, records that a
 * check took place, and offers to open the download address it gets back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CalvoZo.WindowsMobile.Utilities;

namespace WMIPUtil
{
    internal static class IPUtilSettings
    {
        /// <summary>
        /// Every setting lives under this one subkey of the current-user hive, so changing the path
        /// leaves values already saved under the old path unread.
        /// </summary>
        private const string KeyName = @"Software\EM\IPUtil";

        /// <summary>
        /// Any exception from the registry read is swallowed and def is returned instead, so
        /// getters built on this helper don't throw from the read.
        /// </summary>
        private static string GetStringDefault( string valueName, string def )
        {
            try
            {
                return Registry.GetString( RegistryHive.CurrentUser, IPUtilSettings.KeyName, valueName );
            }
            catch (Exception)
            {
                return def;
            }
        }

        /// <summary>
        /// Uses the same fallback as GetStringDefault, but for DWORD values; the stored unsigned
        /// number is cast to int before it is returned.
        /// </summary>
        private static int GetIntDefault( string valueName, int def )
        {
            try
            {
                return ( int ) Registry.GetDWORD( RegistryHive.CurrentUser, IPUtilSettings.KeyName, valueName );
            }
            catch (Exception)
            {
                return def;
            }
        }

        private static void CreateString( string valueName, string value ) 
        {
            Registry.CreateString( RegistryHive.CurrentUser, IPUtilSettings.KeyName, valueName, value );
        }

        /// <summary>
        /// Stores the int as a DWORD by casting it to uint; GetIntDefault casts it back to int when
        /// reading.
        /// </summary>
        private static void CreateInt( string valueName, int value ) 
        {
            Registry.CreateDWORD( RegistryHive.CurrentUser, IPUtilSettings.KeyName, valueName, ( uint ) value );
        }

        /// <summary>
        /// Removes one value under the settings key; the HostNames setter calls this for all five
        /// slots before it writes anything.
        /// </summary>
        private static void DeleteKeyValue( string valueName )
        {
            Registry.Delete( RegistryHive.CurrentUser, IPUtilSettings.KeyName, valueName );
        }

        /// <summary>
        /// The log settings have getters only, so each one changes only through a value placed in
        /// the registry; otherwise its default is used, here 3.
        /// </summary>
        public static int LogMaxNum 
        {
            get 
            {
                return GetIntDefault( "LogMaxNum", 3 );
            }
        }

        public static string LogFolderLocation 
        {
            get
            {
                // Defaults to a Logs folder beside the running assembly; the Path.Combine argument
                // is evaluated on every read, even when a stored value is returned.
                return GetStringDefault( "LogFolderLocation", Path.Combine( CalvoZo.WindowsMobile.Utilities.Environment.AssemblyDirectory, "Logs" ) );
            }
        }

        public static int LogMaxSize 
        {
            get
            {
                return GetIntDefault( "LogMaxSize", 50000 );
            }
        }

        public static int LogLevel 
        {
            get
            {
                return GetIntDefault( "LogLevel", 0 );
            }
        }

        /// <summary>
        /// Holds the host history in slots Hostname0 to Hostname4, most recent first, in the order
        /// PingForm saves it.
        /// </summary>
        public static string[] HostNames
        {
            get
            {
                List<string> values = new List<string>();
                // All five slots are read and empty ones are skipped, so a gap doesn't end the
                // list; with only slots 0 and 2 set, the result has two entries in slot order.
                for ( int i=0; i<5; i++ )
                {
                    string newValue = GetStringDefault( String.Format( "Hostname{0}", i ), String.Empty );
                    if ( newValue != String.Empty )
                    {
                        values.Add( newValue );
                    }
                }
                return values.ToArray();
            }
            set
            {
                // Every slot is deleted first so a shorter list leaves no stale names behind:
                // saving two names after five leaves slots 2 to 4 empty.
                for ( int j = 0; j < 5; j++ )
                {
                    DeleteKeyValue( String.Format( "Hostname{0}", j ) );
                }

                // Only the first five names are kept and longer arrays are cut off; names are
                // written in array order, so index 0 is what the getter returns first.
                for ( int i = 0; i < Math.Min( value.Length, 5 ); i++ )
                {
                    CalvoZo.WindowsMobile.Utilities.Registry.CreateString( RegistryHive.CurrentUser, KeyName, String.Format( "Hostname{0}", i ), value[i] );
                }
            }
        }

        public static int PingSize
        {
            get 
            {
                return GetIntDefault( "PingSize", 32 );
            }
            set
            {
                CreateInt( "PingSize", value );
            }
        }

        public static int PingDelay
        {
            get
            {
                return GetIntDefault( "PingDelay", 0 );
            }
            set
            {
                CreateInt( "PingDelay", value );
            }
        }

        public static int PingTimeout
        {
            get
            {
                return GetIntDefault( "PingTimeout", 1000 );
            }
            set
            {
                CreateInt( "PingTimeout", value );
            }
        }

        public static int PingTries
        {
            get
            {
                return GetIntDefault( "PingTries", 3 );
            }
            set
            {
                CreateInt( "PingTries", value );
            }
        }

        public static int TraceMaxHops
        {
            get
            {
                return GetIntDefault( "TraceMaxHops", 32 );
            }
            set
            {
                CreateInt( "TraceMaxHops", value );
            }
        }

        public static int TraceTimeOut
        {
            get
            {
                return GetIntDefault( "TraceTimeOut", 1000 );
            }
            set
            {
                CreateInt( "TraceTimeOut", value );
            }
        }

        /// <summary>
        /// Stored as a DWORD: true is written as 1, and any non-zero stored value reads back as
        /// true.
        /// </summary>
        public static bool TraceResolveNames
        {
            get
            {
                return GetIntDefault( "TraceResolveNames", 0 ) != 0;
            }
            set
            {
                CreateInt( "TraceResolveNames", value ? 1 : 0 );
            }
        }

        public static string DefaultPingSweepStart
        {
            get
            {
                return GetStringDefault( "DefaultPingSweepStart", "192.168.0.1" );
            }
            set
            {
                CreateString( "DefaultPingSweepStart", value );
            }
        }

        public static string DefaultPingSweepEnd
        {
            get
            {
                return GetStringDefault( "DefaultPingSweepEnd", "192.168.0.254" );
            }
            set
            {
                CreateString( "DefaultPingSweepEnd", value );
            }
        }

        public static int PingSweepSize
        {
            get
            {
                return GetIntDefault( "PingSweepSize", 32 );
            }
            set
            {
                CreateInt( "PingSweepSize", value );
            }
        }

        public static int PingSweepTimeout
        {
            get
            {
                return GetIntDefault( "PingSweepTimeout", 1000 );
            }
            set
            {
                CreateInt( "PingSweepTimeout", value );
            }
        }

        /// <summary>
        /// The service addresses are read-only here; a registry value can override them, otherwise
        /// the built-in address is used.
        /// </summary>
        public static string SpeedTestURL
        {
            get
            {
                return GetStringDefault( "SpeedTestURL", "http://tools.example/redirectors/speedtest.aspx" );
            }
        }

        public static string UpgradeCheckURL
        {
            get
            {
                return GetStringDefault( "UpgradeCheckURL", "http://tools.example/UpgradeCheck/UpgradeCheck.asmx" );
            }
        }

        /// <summary>
        /// Stored under the value name Processed rather than EULAAccepted, so that value name must
        /// be kept or existing acceptances stop being found.
        /// </summary>
        public static bool EULAAccepted
        {
            get
            {
                return (GetIntDefault( "Processed", 0 ) != 0);
            }
            set
            {
                CreateInt( "Processed", value ? 1 : 0 );
            }
        }

        public static bool UpgradeChecked
        {
            get
            {
                return (GetIntDefault( "UpgradeChecked", 0 ) != 0);
            }
            set
            {
                CreateInt( "UpgradeChecked", value ? 1 : 0 );
            }
        }

        /// <summary>
        /// Taken from the running assembly's version on every read and formatted by
        /// Version.ToString.
        /// </summary>
        public static string CurrentVersion 
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// A null reply from the service means no upgrade is available. When silent is true, only
        /// the no-upgrade and failure messages are suppressed, so an available upgrade is still
        /// offered to the user.
        /// </summary>
        public static void UpgradeCheck( bool silent )
        {
            // The wait cursor covers the blocking service call; it is put back before any message
            // box on every path, and once more at the end.
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();
            try
            {
                WMIPUtil.localhost.UpgradeCheckService upsvc = new WMIPUtil.localhost.UpgradeCheckService();
                // The service address comes from settings, so a registry value can redirect where
                // the check goes.
                upsvc.Url = UpgradeCheckURL;
                WMIPUtil.localhost.UpgradeResponse response = upsvc.UpgradeCheck( "Contoso IP Utility", CurrentVersion, CalvoZo.WindowsMobile.Utilities.Environment.DeviceID );
                // Set as soon as the service answers, before the reply is inspected, so even a
                // reply with a rejected address counts as checked; a call that throws leaves the
                // flag unchanged.
                UpgradeChecked = true;
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
                if ( response != null )
                {
                    // Only a web address from the reply is opened; any other is a failed check.
                    Uri download = new Uri( response.Url );
                    if ( download.Scheme != Uri.UriSchemeHttp && download.Scheme != Uri.UriSchemeHttps )
                    {
                        throw new UriFormatException( String.Format( "The upgrade address {0} is not a web address.", response.Url ) );
                    }
                    if ( MessageBox.Show( String.Format( "There is an application upgrade available for {0} which is running version {1}.  Would you like to upgrade to version {2} now?", "Contoso IP Utility", CurrentVersion, response.UpgradeVersion ), "CT IP Utility", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1 ) == DialogResult.Yes )
                    {
                        // The address is opened through the shell only after the user answers Yes.
                        WindowsMobileAPI.ShellExecute( download.AbsoluteUri );
                    }
                }
                else if ( !silent )
                {
                    MessageBox.Show( String.Format( "There is no upgrade available for {0} which is running version {1}.", "Contoso IP Utility", CurrentVersion ) );
                }
            }
            catch (Exception ex) 
            {
                // Every failure lands here, including an unparsable address or the
                // UriFormatException raised for a non-web one; it is logged and, unless silent,
                // reported to the user as a connection problem.
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
                IPUtilLogger.Log( "Recoverable error while upgrade checking." );
                IPUtilLogger.LogException( ex );
                if ( !silent )
                {
                    MessageBox.Show( String.Format( "{0} was unable to check for upgrades. Please verify you are connected to the internet or try again later.", "Contoso IP Utility" ) );
                }
            }
            Cursor.Current = Cursors.Default;
            Cursor.Hide();
        }
    }
}
