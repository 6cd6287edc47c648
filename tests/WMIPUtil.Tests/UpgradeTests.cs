/*
 * Tests the About form's upgrade check end to end. UpgradeStub starts UpgradeCheck.exe under mono
 * on a free loopback port, then points the UpgradeCheckURL setting at that port. About runs on the
 * UI thread: it starts the stub, clicks the form's upgrade link, answers the single resulting
 * dialog, and disposes the stub afterwards. A null version starts no stub, so the check finds no
 * service.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace WMIPUtil.Tests
{
    /// <summary>
    /// The upgrade service's replacement from stubs/, on a free loopback port, offering the given
    /// version; the settings point UpgradeCheckURL at it.
    /// </summary>
    sealed class UpgradeStub : IDisposable
    {
        public const string Download = "http://127.0.0.1:9/WMIPUtil.cab";
        readonly Process myProcess;

        public UpgradeStub(string latestVersion, string download = Download)
        {
            // Binding to port 0 makes the system choose a free port; the listener is stopped at
            // once so the stub can take that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpgradeCheck.exe");
            // The arguments are the quoted executable path, the port, the version to offer and the
            // download address, in that order.
            ProcessStartInfo info = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2} {3}", exe, port, latestVersion, download));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            myProcess = Process.Start(info);
            // Blocks until the stub writes its first line of output, so the setting is only
            // pointed at the port after that.
            myProcess.StandardOutput.ReadLine();
            Ui.Set("UpgradeCheckURL", string.Format("http://127.0.0.1:{0}/UpgradeCheck.asmx", port));
        }

        public void Dispose()
        {
            // Waiting for exit after the kill means the stub has ended before the next test starts
            // another one.
            myProcess.Kill();
            myProcess.WaitForExit();
        }
    }

    public class UpgradeTests
    {
        static string About(string latest, DialogResult answer, string download = UpgradeStub.Download)
        {
            string message = null;
            Ui.Run(() =>
            {
                // With no stub, nothing listens on the configured address, which gives the failure
                // path.
                UpgradeStub stub = latest == null ? null : new UpgradeStub(latest, download);
                try
                {
                    AboutForm about = new AboutForm();
                    about.Show();
                    WindowlessControls.CommonControls.HyperlinkButton link = Ui.Field<WindowlessControls.CommonControls.HyperlinkButton>(about, "myUpgradeButton");
                    MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0);
                    // OnMouseClick is protected on Control, so it is called through reflection.
                    // Single throws unless the click raises exactly one message.
                    message = Ui.Drive(() => typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(link, new object[] { click }), answer).Single();
                }
                finally
                {
                    // The stub is stopped even when the form or an assertion throws.
                    if (stub != null) stub.Dispose();
                }
            });
            return message;
        }

        [Fact]
        public void AboutUpgradeOffersANewerVersionAndOpensItsUrl()
        {
            Assert.StartsWith("There is an application upgrade available", About("9.0.0.0", DialogResult.Yes));
            // The opened address is written to Ui.Opened, so the test polls until that file
            // exists.
            Ui.Until(() => File.Exists(Ui.Opened));
            Assert.Equal(UpgradeStub.Download, File.ReadAllText(Ui.Opened).Trim());
            // An offer of an address that is not a web address is not opened.
            Assert.Contains("was unable to check for upgrades", About("9.0.0.0", DialogResult.Yes, "/tmp/WMIPUtil.cab"));
            Assert.False(File.Exists(Ui.Opened));
        }

        [Fact]
        public void AboutUpgradeSaysWhenThereIsNoUpgrade()
        {
            Assert.StartsWith("There is no upgrade available", About(IPUtilSettings.CurrentVersion, DialogResult.OK));
        }

        [Fact]
        public void AboutUpgradeWithoutTheServiceSaysSoAndLogsTheError()
        {
            Assert.Contains("was unable to check for upgrades", About(null, DialogResult.OK));
            Assert.Contains("Recoverable error while upgrade checking.", File.ReadAllText(IPUtilLogger.LogFilePath));
            // The entries after the logged exception carry their timestamps again.
            int before = File.ReadAllLines(IPUtilLogger.LogFilePath).Length;
            About(null, DialogResult.OK);
            Assert.DoesNotContain("Recoverable error while upgrade checking.", File.ReadAllLines(IPUtilLogger.LogFilePath).Skip(before));
        }
    }
}
