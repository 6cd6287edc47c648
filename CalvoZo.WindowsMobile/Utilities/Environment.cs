using System.IO;
using System.Reflection;

namespace CalvoZo.WindowsMobile.Utilities
{
    /// <summary>
    /// The running program's folder and this machine's identity, read from the system.
    /// </summary>
    public static class Environment
    {
        public static string AssemblyDirectory
        {
            get { return Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? typeof(Environment).Assembly).Location); }
        }

        public static string DeviceID
        {
            get { return File.ReadAllText("/etc/machine-id").Trim(); }
        }

        public static string DeviceName
        {
            get { return System.Environment.MachineName; }
        }

        /// <summary>
        /// The product name of the firmware tables where the system has them, else the operating
        /// system.
        /// </summary>
        public static string DeviceModel
        {
            get
            {
                const string productName = "/sys/class/dmi/id/product_name";
                return File.Exists(productName) ? File.ReadAllText(productName).Trim() : System.Environment.OSVersion.ToString();
            }
        }
    }
}
