/*
 * Calls the CalvoZo.WindowsMobile library and program classes directly. The checks cover ping,
 * trace route and IP configuration against the loopback and the machine's own interfaces, plus
 * settings, log rollover, ThreadWrapper and a form's Invoke. Tests that touch settings, the log or
 * forms run inside Ui.Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using CalvoZo.WindowsMobile;
using CalvoZo.WindowsMobile.Utilities;
using Xunit;
using PingReply = CalvoZo.WindowsMobile.PingReply;

namespace WMIPUtil.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void PingOfTheLoopbackAnswersWithSuccessAndTheAddress()
        {
            PingReply reply = IPUtil.Ping(IPAddress.Loopback, 64, 32, 1000);
            Assert.Equal(PingStatus.IP_SUCCESS, reply.Status);
            Assert.Equal(IPAddress.Loopback, reply.Address);
            Assert.Equal(64, reply.TimeToLive);
        }

        [Fact]
        public void TraceRouteToTheLoopbackEndsAtTheFirstHop()
        {
            List<int> hops = new List<int>();
            // The callback returns true at every hop. Hops count from 0, so a single entry of 0
            // means the loopback answered at the first hop and the trace stopped there.
            IPUtil.TraceRoute(IPAddress.Loopback, 30, 1000, (hop, reply, state) => { hops.Add(hop); return true; }, null);
            Assert.Equal(new[] { 0 }, hops);
        }

        [Fact]
        public void IPConfigHasTheLoopbackAddressAndEveryAdapter()
        {
            IPConfig config = IPUtil.GetIPConfig();
            Adapter lo = config.Adapters.Single(a => a.Name == "lo");
            Assert.Equal(IPAddress.Loopback, lo.IPAddressList[0]);
            Assert.Equal(IPAddress.Parse("255.0.0.0"), lo.IPMaskList[0]);
            // The expected names are every interface with at least one IPv4 unicast address, so an
            // IPv6-only interface must be absent. Both sides are sorted because order is not part
            // of the check.
            string[] names = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.GetIPProperties().UnicastAddresses.Any(u => u.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)).Select(n => n.Name).ToArray();
            Assert.Equal(names.OrderBy(n => n), config.Adapters.Select(a => a.Name).OrderBy(n => n));
        }

        [Fact]
        public void SettingsLastAndFallBackToTheirDefaults()
        {
            Ui.Run(() =>
            {
                // The default of 32 is expected, which holds only while no value has yet been
                // stored.
                Assert.Equal(32, IPUtilSettings.TraceMaxHops);
                IPUtilSettings.TraceMaxHops = 7;
                Assert.Equal(7, IPUtilSettings.TraceMaxHops);
                // Host names are capped at five. A shorter list replaces the stored one rather
                // than merging with it, and a list of six keeps its first five.
                IPUtilSettings.HostNames = new[] { "a", "b", "c", "d", "e", "f" };
                IPUtilSettings.HostNames = new[] { "f", "a" };
                Assert.Equal(new[] { "f", "a" }, IPUtilSettings.HostNames);
                IPUtilSettings.HostNames = new[] { "a", "b", "c", "d", "e", "f" };
                Assert.Equal(new[] { "a", "b", "c", "d", "e" }, IPUtilSettings.HostNames);
            });
        }

        [Fact]
        public void TheLogRollsOverToANewFileWithItsHeaderAndKeepsLogMaxNumFiles()
        {
            Ui.Run(() =>
            {
                string first = IPUtilLogger.LogFilePath;
                string line = new string('x', 1000);
                // File names have a resolution of one second, and each file fills within the second
                // it was opened, so it rolls again before a new name is possible.
                for (int file = 0; file < IPUtilSettings.LogMaxNum + 1; file++)
                {
                    string current = IPUtilLogger.LogFilePath;
                    while (IPUtilLogger.LogFilePath == current) IPUtilLogger.Log(line);
                }
                // After LogMaxNum + 1 rollovers, a newer file has started with its header. Only
                // LogMaxNum files remain, so the oldest ones were deleted.
                Assert.NotEqual(first, IPUtilLogger.LogFilePath);
                Assert.StartsWith("*****", File.ReadAllText(IPUtilLogger.LogFilePath));
                Assert.Equal(IPUtilSettings.LogMaxNum, Directory.GetFiles(IPUtilSettings.LogFolderLocation).Length);
            });
        }

        [Fact]
        public void AWaitOnAWorkerThatHasNotRunYetEndsWithItsResult()
        {
            // Math.Max(int, int) is found by reflection and run with a null target, since it is
            // static, and arguments 2 and 3. The result, 3, is expected in AsyncState once the
            // handle is signalled.
            ThreadWrapper worker = new ThreadWrapper(null, typeof(Math).GetMethod("Max", new[] { typeof(int), typeof(int) }), null, 2, 3);
            worker.Start();
            Assert.True(worker.AsyncWaitHandle.WaitOne(5000));
            Assert.Equal(3, worker.AsyncState);
            Assert.True(worker.IsCompleted);
        }

        /// <summary>
        /// Records the sender its handler received, so the test can see what Invoke passed.
        /// </summary>
        class Screen : WindowsMobileForm
        {
            public object Sender;
            public void Handler(object sender, EventArgs e) { Sender = sender; }
        }

        [Fact]
        public void ScreensInvokeAnEventHandlerWithTheArgumentAsSender()
        {
            Ui.Run(() =>
            {
                Screen screen = new Screen();
                screen.Show();
                // With an argument, the argument is expected as the sender. The test waits for the
                // worker to end before reading Sender.
                Thread worker = new Thread(() => screen.Invoke(new EventHandler(screen.Handler), "line"));
                worker.Start();
                Ui.Until(() => !worker.IsAlive);
                Assert.Equal("line", screen.Sender);
                // Without an argument, the form itself is expected as the sender.
                worker = new Thread(() => screen.Invoke(new EventHandler(screen.Handler)));
                worker.Start();
                Ui.Until(() => !worker.IsAlive);
                Assert.Same(screen, screen.Sender);
            });
        }
    }
}
