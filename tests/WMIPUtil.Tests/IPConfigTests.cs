/*
 * Drives the main IPConfigForm through the Ui helpers: Ui.OnScreen opens the form, and buttons are
 * clicked by their text. Private controls are reached by field name. The tests check the adapter
 * combo box, the log file, the messages Ui.Click returns, and the file named by Ui.Opened, which
 * records what the form opened.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WMIPUtil.Tests
{
    /// <summary>
    /// The main screen, run inside the test network: ipu0 has a lease from 10.77.0.1.
    /// </summary>
    public class IPConfigTests
    {
        [Fact]
        public void ListsEveryAdapterAndLogsTheConfiguration()
        {
            Ui.OnScreen<IPConfigForm>(form =>
            {
                ComboBox adapters = Ui.Field<ComboBox>(form, "myAdaptersComboBox");
                // Empties the log first, so the lines checked below can only have come from this
                // Refresh.
                File.WriteAllText(IPUtilLogger.LogFilePath, "");
                Ui.Click(form, "Refresh");
                Assert.Contains("lo", adapters.Items.Cast<string>());
                string log = File.ReadAllText(IPUtilLogger.LogFilePath);
                Assert.Contains("IPConfig:", log);
                Assert.Contains("Adapter: ipu0", log);
                // ipu0's DHCP server and lease are logged.
                Assert.Contains("DHCP:\n10.77.0.1\nObtained:", log.Replace("\r", ""));
            });
        }

        [Fact]
        public void RenewAllReportsEachAdapterAndKeepsTheChosenOne()
        {
            Ui.OnScreen<IPConfigForm>(form =>
            {
                ComboBox adapters = Ui.Field<ComboBox>(form, "myAdaptersComboBox");
                // Items are adapter names as strings, so IndexOf finds ipu0 by name. Choosing it
                // before Renew All lets the last assertion show that renewing every adapter leaves
                // the selection alone.
                int ipu0 = adapters.Items.IndexOf("ipu0");
                // With no adapter chosen, Renew IP renews nothing.
                adapters.SelectedIndex = -1;
                Assert.Empty(Ui.Click(form, "Renew IP"));
                adapters.SelectedIndex = ipu0;
                var messages = Ui.Click(form, "Renew All IPs");
                Assert.Contains("IPConfig has renewed IP Settings for ipu0.", messages);
                // Renew All reports one message per adapter, both successes and failures.
                Assert.Contains("IPConfig failed to renew IP Settings for lo.", messages);
                Assert.Equal(ipu0, adapters.SelectedIndex);
            });
        }

        [Fact]
        public void SpeedTestOpensItsSetting()
        {
            Ui.OnScreen<IPConfigForm>(form =>
            {
                Ui.Click(form, "Speed Test");
                // Opening finishes later than the click returns, so the test polls for the file
                // before reading it.
                Ui.Until(() => File.Exists(Ui.Opened));
                Assert.Equal(IPUtilSettings.SpeedTestURL, File.ReadAllText(Ui.Opened).Trim());
            });
        }

        [Fact]
        public void OpenLogOpensACopyOfTheLogInTheTempFolder()
        {
            Ui.OnScreen<IPConfigForm>(form =>
            {
                Ui.Click(form, "Open Log");
                Ui.Until(() => File.Exists(Ui.Opened));
                string copy = File.ReadAllText(Ui.Opened).Trim();
                // The copy must sit in the Temp folder under AssemblyDirectory, the same folder
                // StartTests expects Exit to empty.
                Assert.Equal(Path.Combine(CalvoZo.WindowsMobile.Utilities.Environment.AssemblyDirectory, "Temp"), Path.GetDirectoryName(copy));
                Assert.Contains("IPConfig:", File.ReadAllText(copy));
            });
        }
    }
}
