/*
 * Runs the whole program through its entry point and answers its screens in order with Ui.Drive.
 * The checks cover the stored licence acceptance, the first upgrade check and the emptying of the
 * Temp folder on Exit.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace WMIPUtil.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Invokes the entry point of the assembly that holds IPUtilSettings, which is the program
        /// under test.
        /// </summary>
        static void Main()
        {
            typeof(IPUtilSettings).Assembly.EntryPoint.Invoke(null, null);
        }

        [Fact]
        public void AcceptStoresTheAcceptanceAndExitClearsTheTempCopies()
        {
            Ui.Run(() =>
            {
                string temp = Path.Combine(CalvoZo.WindowsMobile.Utilities.Environment.AssemblyDirectory, "Temp");
                Directory.CreateDirectory(temp);
                File.WriteAllText(Path.Combine(temp, "copy.txt"), "log");
                // The upgrade stub is given the current version. The UpgradeCheck stub reports a
                // result only when its latest version is greater, so the check finds nothing to
                // offer.
                using (UpgradeStub stub = new UpgradeStub(IPUtilSettings.CurrentVersion))
                {
                    // No message box is answered: the first start's upgrade check is silent.
                    Assert.Empty(Ui.Drive(Main, DialogResult.OK, "EULAForm", "Accept", "IPConfigForm", "Exit"));
                }
                // Both flags are read back from the settings after the program has ended.
                Assert.True(IPUtilSettings.EULAAccepted);
                Assert.True(IPUtilSettings.UpgradeChecked);
                Assert.Empty(Directory.GetFiles(temp));
                // The next start goes straight to the main screen.
                Ui.Drive(Main, DialogResult.OK, "IPConfigForm", "Exit");
            });
        }

        [Fact]
        public void DeclineEndsTheProgramWithoutStoringTheAcceptance()
        {
            Ui.Run(() =>
            {
                Ui.Drive(Main, DialogResult.OK, "EULAForm", "Decline");
                Assert.False(IPUtilSettings.EULAAccepted);
            });
        }
    }
}
