/*
 * Drives PingSweepForm over a small address range in the test network and reads its log lines
 * through Ui.Log. The checks cover the line per address, the closing count, the last-octet-255
 * case, Stop, and the input checks that reject a sweep before it starts.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WMIPUtil.Tests
{
    public class PingSweepTests
    {
        /// <summary>
        /// Stores the range and a 300 timeout in the settings through Ui.OnScreen's setup action.
        /// The form is expected to start from these values.
        /// </summary>
        static void OnSweepScreen(string start, string end, System.Action<PingSweepForm> body)
        {
            Ui.OnScreen(body, () =>
            {
                IPUtilSettings.DefaultPingSweepStart = start;
                IPUtilSettings.DefaultPingSweepEnd = end;
                IPUtilSettings.PingSweepTimeout = 300;
            });
        }

        [Fact]
        public void SweepsEveryAddressAndCountsTheAnswers()
        {
            // 10.78.0.3 is on the destination's network, where nobody answers.
            OnSweepScreen("10.78.0.1", "10.78.0.3", form =>
            {
                Ui.Click(form, "Ping Sweep");
                Ui.Until(() => Ui.Log(form, "mySweepLogger").Last().StartsWith("Succeeded"));
                string[] log = Ui.Log(form, "mySweepLogger");
                Assert.Matches(@"^1 10\.78\.0\.1 RTT=\d+ TTL=64$", log[1]);
                Assert.Matches(@"^2 10\.78\.0\.2 RTT=\d+ TTL=63$", log[2]);
                Assert.Equal("3 10.78.0.3 Request timed out.", log[3]);
                Assert.Equal("Succeeded=2, Failed=1", log[4]);
                // An end address whose last octet is 255 is swept too, and ends the sweep.
                Ui.Field<TextBox>(form, "myStartIPTextBox").Text = "10.78.0.254";
                Ui.Field<TextBox>(form, "myEndIPTextBox").Text = "10.78.0.255";
                Ui.Click(form, "Ping Sweep");
                Ui.Until(() => Ui.Log(form, "mySweepLogger").Last().StartsWith("Succeeded"));
                Assert.StartsWith("2 10.78.0.255 ", Ui.Log(form, "mySweepLogger")[2]);
            });
        }

        [Fact]
        public void StopStopsARunningSweep()
        {
            // Nobody answers there, so each ping waits out its timeout.
            OnSweepScreen("10.78.0.3", "10.78.0.254", form =>
            {
                Ui.Click(form, "Ping Sweep");
                // More than one line means at least one address has been tried, so Stop lands on a
                // running sweep.
                Ui.Until(() => Ui.Log(form, "mySweepLogger").Length > 2);
                Ui.Click(form, "Stop");
                Ui.Until(() => Ui.Log(form, "mySweepLogger").Last() == "Ping Sweep Stopped.");
            });
        }

        [Fact]
        public void RejectsABadAddressOrRange()
        {
            OnSweepScreen("127.0.0.x", "127.0.0.3", form =>
            {
                Assert.Equal(new[] { "Unable to parse IP Address." }, Ui.Click(form, "Ping Sweep"));
                Ui.Field<TextBox>(form, "myStartIPTextBox").Text = "127.0.0.3";
                Assert.Equal(new[] { "The start address needs to be before the end address." }, Ui.Click(form, "Ping Sweep"));
                Assert.Empty(Ui.Log(form, "mySweepLogger"));
            });
        }
    }
}
