/*
 * Exercises ProcessManager against a uniquely named, executable copy of /bin/sleep, and
 * SingleInstance notification between two instances that share a generated name. The process test
 * checks the start result on quick exit, on timeout and with no wait, then kills by path. The
 * notification test runs the second instance on its own thread and checks the first instance's
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace MiveTra.Base.Tests
{
    public class ProcessTests
    {
        // start a hidden process, wait for it, and terminate every process of a name
        [Fact]
        public void StartAndTerminate()
        {
            // A random file name means GetProcessesByName further down can only match processes
            // this test started.
            var sleep = System.IO.Path.Combine(TestFolder.Create(), "mbs" + Guid.NewGuid().ToString("N").Substring(0, 8));
            File.Copy("/bin/sleep", sleep);
            File.SetAttributes(sleep, FileAttributes.Normal);
            // The copy needs the execute bit before it can be started; waiting for chmod to exit
            // makes sure the bit is set first.
            System.Diagnostics.Process.Start("chmod", "+x " + sleep).WaitForExit();

            int id;
            // "0" makes sleep exit at once, so the 5000 ms wait succeeds and an id is reported.
            Assert.True(ProcessManager.StartProcess(sleep, "0", null, StartupAppearance.Hidden, 5000, out id));
            Assert.NotEqual(0, id);
            // Sleeping 5 s outlasts the 100 ms wait, so the test expects false.
            Assert.False(ProcessManager.StartProcess(sleep, "5", null, StartupAppearance.Hidden, 100, out id));
            // A wait of 0 returns true without waiting, which leaves a 30 s process running for
            // the terminate call.
            Assert.True(ProcessManager.StartProcess(sleep, "30", null, StartupAppearance.Hidden, 0, out id));
            Assert.True(ProcessManager.TerminateProcess(sleep, 2000, true));
            Assert.Empty(System.Diagnostics.Process.GetProcessesByName(System.IO.Path.GetFileName(sleep)));
            // A path that does not exist is expected to return false.
            Assert.False(ProcessManager.StartProcess(sleep + "x", null, null, StartupAppearance.Hidden, 0, out id));
        }

        // the second instance finds the first, hands it its arguments
        [Fact]
        public void SingleInstanceNotifies()
        {
            var name = "mb_" + Guid.NewGuid().ToString("N");
            using (var first = new SingleInstance(name))
            {
                Assert.False(first.IsAnyOtherInstanceRunning());
                var received = new List<string>();
                var got = new ManualResetEvent(false);
                // The handler may run on another thread, so it signals the event that the test
                // waits on further down.
                first.NotifyMe += (s, e) => { received.AddRange(e.Args); got.Set(); };

                bool otherRunning = false, notified = false, tooLong = false;
                var thread = new Thread(() =>
                {
                    using (var second = new SingleInstance(name))
                    {
                        otherRunning = second.IsAnyOtherInstanceRunning();
                        // arguments too long for the shared block fail, and the next notification still arrives
                        try { second.NotifyOtherInstance(new[] { new string('x', 5000) }); } catch (Exception) { tooLong = true; }
                        // The 5000-character argument above must throw, and this notification must
                        // still get through afterwards.
                        notified = second.NotifyOtherInstance(new[] { "-open", "a.txt" });
                    }
                });
                thread.Start();
                thread.Join();
                Assert.True(otherRunning);
                Assert.True(tooLong);
                Assert.True(notified);
                // The event can fire after the thread has finished, so the test waits up to 5 s
                // for it.
                Assert.True(got.WaitOne(5000));
                Assert.Equal(new[] { "-open", "a.txt" }, received);
            }
        }
    }
}
