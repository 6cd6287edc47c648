using System.Diagnostics;

namespace CalvoZo.WindowsMobile.Utilities
{
    public static class WindowsMobileAPI
    {
        /// <summary>
        /// Opens a file or URL with the desktop's program for it.
        /// </summary>
        public static void ShellExecute(string path)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdg-open", "\"" + path + "\"");
            info.UseShellExecute = false;
            Process.Start(info).Dispose();
        }
    }
}
