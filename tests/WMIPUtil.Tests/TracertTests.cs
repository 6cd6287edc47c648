/*
 * Drives TracertForm through the test network and reads myTracertLogger through Ui.Log. The checks
 * cover the hop lines with names, the stored resolve setting, stopping and restarting a trace, and
 * the max hops limit.
 */
using System.Linq;
using System.Threading;
using WindowlessControls.CommonControls;
using Xunit;

namespace WMIPUtil.Tests
{
    public class TracertTests
    {
        [Fact]
        public void TracesHopByHopWithTheirNames()
        {
            Ui.OnScreen<TracertForm>(form =>
            {
                Ui.Field<DropdownTextControl>(form, "myHostNameDropdown").Text = "10.78.0.2";
                Ui.Field<CheckBoxControl>(form, "myResolveCheckBox").Checked = true;
                Ui.Click(form, "Trace Route");
                Ui.Until(() => Ui.Log(form, "myTracertLogger").Last() == "Trace Route Complete");
                string[] log = Ui.Log(form, "myTracertLogger");
                Assert.Equal("Trace Routing 10.78.0.2", log[0]);
                // With name resolution on, each hop shows its name in parentheses before the
                // address. TTL falls from 64 to 63 at the second hop.
                Assert.Matches(@"^1 \(rtr\.ipu\.test\) 10\.77\.0\.1 RTT=\d+ TTL=64$", log[1]);
                Assert.Matches(@"^2 \(dst\.ipu\.test\) 10\.78\.0\.2 RTT=\d+ TTL=63$", log[2]);
                // Four lines in all: the header, two hops and the completion line.
                Assert.Equal(4, log.Length);
                Assert.True(IPUtilSettings.TraceResolveNames);
            });
        }

        [Fact]
        public void StopThenTraceAgainEndsTheStoppedTrace()
        {
            Ui.OnScreen<TracertForm>(form =>
            {
                // Nobody holds none.ipu.test, so the trace goes on hop after hop.
                Ui.Field<DropdownTextControl>(form, "myHostNameDropdown").Text = "none.ipu.test";
                Ui.Field<NumericUpDownControl>(form, "myTimeoutTextBox").Value = 300;
                Ui.Click(form, "Trace Route");
                Ui.Until(() => Ui.Log(form, "myTracertLogger").Length > 1);
                // The first trace's thread is captured before Stop, because pressing Trace Route
                // again straight away must still leave it ended within 3.
                Thread first = Ui.Field<ThreadWrapper>(form, "myThread").Thread;
                Ui.Click(form, "Stop");
                Ui.Click(form, "Trace Route");
                Ui.Until(() => !first.IsAlive, 3);
                Ui.Click(form, "Stop");
                Ui.Until(() => Ui.Log(form, "myTracertLogger").Last() == "Tracert Stopped.");
            });
        }

        [Fact]
        public void StopsAtMaxHopsAndRejectsAValueOutOfRange()
        {
            Ui.OnScreen<TracertForm>(form =>
            {
                Ui.Field<DropdownTextControl>(form, "myHostNameDropdown").Text = "10.78.0.2";
                NumericUpDownControl maxHops = Ui.Field<NumericUpDownControl>(form, "myMaxHopsTextBox");
                maxHops.Value = 0;
                // 0 is below the range, so the trace is refused with this message.
                Assert.Equal(new[] { "The Max Hops must be between 1 and 4096." }, Ui.Click(form, "Trace Route"));
                maxHops.Value = 1;
                Ui.Click(form, "Trace Route");
                Ui.Until(() => Ui.Log(form, "myTracertLogger").Last() == "Trace Route Complete");
                // With max hops at 1, the log has three lines: the header, one hop and the
                // completion line.
                Assert.Equal(3, Ui.Log(form, "myTracertLogger").Length);
            });
        }
    }
}
