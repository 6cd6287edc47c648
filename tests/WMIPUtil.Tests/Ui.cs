using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WindowlessControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WMIPUtil.Tests
{
    /// <summary>
    /// Runs every test on one UI thread, with settings that keep the program on this machine, and
    /// drives the screens through their own menus.
    /// </summary>
    static class Ui
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "wmipu-tests-" + Process.GetCurrentProcess().Id);
        public static readonly string Opened = Path.Combine(Dir, "opened.txt");
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        static Ui()
        {
            Directory.CreateDirectory(Dir);
            // The desktop's opener records what it was asked to open, in a file that appears whole.
            string opener = Path.Combine(Dir, "xdg-open");
            File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" > '" + Opened + ".part' && mv '" + Opened + ".part' '" + Opened + "'\n");
            Process.Start("chmod", "+x " + opener).WaitForExit();
            System.Environment.SetEnvironmentVariable("PATH", Dir + ":" + System.Environment.GetEnvironmentVariable("PATH"));
            Thread thread = new Thread(() => { foreach (Action a in queue.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Runs the test body on the UI thread after fresh settings: loopback targets, a closed
        /// loopback port for the upgrade check, and the log in the test folder.
        /// </summary>
        public static void Run(Action body)
        {
            Exception error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                queue.Add(() =>
                {
                    try
                    {
                        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\EM\IPUtil", false);
                        Set("LogFolderLocation", Path.Combine(Dir, "Logs"));
                        Set("UpgradeCheckURL", "http://127.0.0.1:9/UpgradeCheck.asmx");
                        Set("SpeedTestURL", "http://127.0.0.1:9/speedtest");
                        IPUtilSettings.HostNames = new[] { "127.0.0.1" };
                        IPUtilSettings.DefaultPingSweepStart = "127.0.0.1";
                        IPUtilSettings.DefaultPingSweepEnd = "127.0.0.3";
                        File.Delete(Opened);
                        body();
                    }
                    catch (Exception e) { error = e; }
                    finally
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
                        done.Set();
                    }
                });
                if (!done.WaitOne(TimeSpan.FromMinutes(2))) throw new TimeoutException();
            }
            if (error != null) throw new TargetInvocationException(error);
        }

        /// <summary>
        /// Runs the test body with a new screen of the given kind shown.
        /// </summary>
        public static void OnScreen<T>(Action<T> body, Action setup = null) where T : Form, new()
        {
            Run(() =>
            {
                if (setup != null) setup();
                T form = new T();
                form.Show();
                body(form);
            });
        }

        public static void Set(string name, string value)
        {
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\EM\IPUtil").SetValue(name, value);
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        public static MenuItem Menu(Form form, string text)
        {
            return form.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>().Concat(new[] { m })).First(m => m.Text == text);
        }

        /// <summary>
        /// The lines of a screen's LogControl.
        /// </summary>
        public static string[] Log(Form form, string logField)
        {
            ItemsControl items = Field<ItemsControl>(Field<object>(form, logField), "myItemsControl");
            return items.Items.Cast<object>().Select(i => i.ToString()).ToArray();
        }

        /// <summary>
        /// Processes the UI thread's messages until the condition holds.
        /// </summary>
        public static void Until(Func<bool> condition, int seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Runs the action while a timer answers each message box, and while it waits, steps
        /// through the screens: each (screen, menu item) is clicked once that screen is on top.
        /// Returns the messages shown.
        /// </summary>
        public static List<string> Drive(Action action, DialogResult answer, params string[] screenAndItem)
        {
            List<string> messages = new List<string>();
            int step = 0;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                    if (top == null) return;
                    if (top.GetType().Name == "MessageBoxForm")
                    {
                        messages.Add(Field<string>(top, "msgbox_text"));
                        top.DialogResult = answer;
                    }
                    else if (step < screenAndItem.Length && top.GetType().Name == screenAndItem[step])
                    {
                        MenuItem item = Menu(top, screenAndItem[step + 1]);
                        step += 2;
                        top.BeginInvoke(new MethodInvoker(item.PerformClick));
                    }
                };
                timer.Start();
                action();
            }
            Assert.Equal(screenAndItem.Length, step);
            return messages;
        }

        public static List<string> Click(Form form, string item, DialogResult answer = DialogResult.OK)
        {
            return Drive(() => Menu(form, item).PerformClick(), answer);
        }
    }
}
