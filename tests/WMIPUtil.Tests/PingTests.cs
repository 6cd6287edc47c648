/*
 * Drives PingForm against the test network and reads myPingLogger through Ui.Log. The checks cover
 * the reply lines and the summary, the host name and count stored in the settings, Stop and Done
 * on a running ping, and the checks that refuse to start one.
 */
using System.Linq;
using WindowlessControls.CommonControls;
using Xunit;

namespace WMIPUtil.Tests
{
    public class PingTests
    {
        [Fact]
        public void PingsLogsEachReplyAndRemembersTheHostAndValues()
        {
            Ui.OnScreen<PingForm>(form =>
            {
                // The name is resolved before pinging, and the header shows the resolved address
                // in brackets.
                Ui.Field<DropdownTextControl>(form, "myHostNameDropdown").Text = "rtr.ipu.test";
                Ui.Field<NumericUpDownControl>(form, "myCountTextBox").Value = 2;
                Ui.Click(form, "Ping");
                Ui.Until(() => Ui.Log(form, "myPingLogger").Last().EndsWith("Ping Complete"));
                string[] log = Ui.Log(form, "myPingLogger");
                Assert.Equal("Pinging rtr.ipu.test [10.77.0.1]", log[0]);
                Assert.Matches(@"^1 10\.77\.0\.1 RTT=\d+ TTL=64$", log[1]);
                Assert.Matches(@"^2 10\.77\.0\.1 RTT=\d+ TTL=64$", log[2]);
                Assert.Contains("Packs: Sent 2, Rec'd = 2, Lost = 0", log[3]);
                // The pinged host is expected first in the stored list, followed only by
                // 127.0.0.1. The count is also stored as PingTries.
                Assert.Equal(new[] { "rtr.ipu.test", "127.0.0.1" }, IPUtilSettings.HostNames);
                Assert.Equal(2, IPUtilSettings.PingTries);
            });
        }

        [Fact]
        public void StopStopsARunningPing()
        {
            Ui.OnScreen<PingForm>(form =>
            {
                // A hundred pings with a delay keep the ping running long enough for Stop to find
                // it active.
                Ui.Field<NumericUpDownControl>(form, "myCountTextBox").Value = 100;
                Ui.Field<NumericUpDownControl>(form, "myDelayTextBox").Value = 1;
                Ui.Click(form, "Ping");
                Ui.Until(() => Ui.Log(form, "myPingLogger").Length > 1);
                Ui.Click(form, "Stop");
                Ui.Until(() => Ui.Log(form, "myPingLogger").Last() == "Ping Stopped.");
                // Done stops a running ping too, without waiting out its delay.
                Ui.Field<NumericUpDownControl>(form, "myDelayTextBox").Value = 30;
                Ui.Click(form, "Ping");
                Ui.Until(() => Ui.Log(form, "myPingLogger").Length > 1);
                Ui.Click(form, "Done");
                // Done is checked through the worker thread held in the form's myThread field,
                // which must stop being alive.
                Ui.Until(() => !Ui.Field<ThreadWrapper>(form, "myThread").Thread.IsAlive, 10);
            });
        }

        [Fact]
        public void AnUnresolvableHostOrAValueOutOfRangeStartsNothing()
        {
            Ui.OnScreen<PingForm>(form =>
            {
                Ui.Field<DropdownTextControl>(form, "myHostNameDropdown").Text = "nowhere.ipu.test";
                // Each refusal returns exactly one message.
                Assert.Equal(new[] { "Unable to resolve host name." }, Ui.Click(form, "Ping"));
                Ui.Field<DropdownTextControl>(form, "myHostNameDropdown").Text = "127.0.0.1";
                Ui.Field<NumericUpDownControl>(form, "mySizeTextBox").Value = 70000;
                // 70000 is above the 65535 limit. After both refusals, nothing has been logged.
                Assert.Equal(new[] { "The Ping Size must be between 1 and 65535." }, Ui.Click(form, "Ping"));
                Assert.Empty(Ui.Log(form, "myPingLogger"));
            });
        }
    }
}
