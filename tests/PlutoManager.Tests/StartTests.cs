/*
 * Tests the main window's start-up, its count of running copies, its server restart after the
 * machine's IP list changes, and its close path. The close and second-copy cases start this same
 * test assembly again as a child process. The child's Main runs the window in the mode named by
 * its first argument and answers any message box. It prints marker lines ("up", "asked",
 * "loaded=", "config=") that the parent reads back from redirected standard output. The other
 * tests start the window in-process through TestSupport and always stop it in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PlutoManager.Tests
{
    /// <summary>
    /// Start, the single-instance check, the IP-detect restart and closing. Closing ends the
    /// process (Environment.Exit), so it and the second copy run in child processes.
    /// </summary>
    public class StartTests
    {
        /// <summary>Name of the message box window of the stand-in library.</summary>
        private const string MessageBoxType = "CustomMessageBoxForm";

        [Fact]
        public void StartOpensTheSimpleViewWithTheServerUp()
        {
            TestSupport.WritePlayers();
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                // A good start means _curConnectSerInf reports the server set up, the simple panel
                // is showing and the error panel is hidden.
                Assert.True(TestSupport.Get<bool>(TestSupport.Get<object>(form, "_curConnectSerInf"), "IsInitSucceed"));
                Assert.True(TestSupport.Get<Control>(form, "SimpleClientInfo_UC").Visible);
                Assert.False(TestSupport.Get<Control>(form, "ServerInfoError_UC").Visible);
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void SingleInstanceCountSkipsProcessesThatEndDuringTheScan()
        {
            // The window is only constructed and never shown, so GetCurrentProcessCount runs on
            // its own; the test passes as long as none of the 30 calls throws.
            FormMain form = new FormMain();
            bool done = false;
            // Processes that start and end during the scans: some can no longer be read.
            System.Threading.Thread churn = new System.Threading.Thread(() => { while (!done) Process.Start("true").WaitForExit(); });
            // Each loop pass starts "true" and waits for it to end, so short-lived processes keep
            // appearing and vanishing while the scans run.
            churn.Start();
            try
            {
                for (int i = 0; i < 30; i++)
                    TestSupport.Call(form, "GetCurrentProcessCount");
            }
            finally
            {
                // done must be set before Join, or the churn loop never ends and Join never
                // returns.
                done = true;
                churn.Join();
                form.Dispose();
            }
        }

        [Fact]
        public void IPDetectTimerRestartsTheServerWhenTheIPsChange()
        {
            TestSupport.WritePlayers();
            FormMain form = TestSupport.StartMainWindow();
            try
            {
                object connectInfo = TestSupport.Get<object>(form, "_curConnectSerInf");
                System.Collections.IList ipList = TestSupport.Get<System.Collections.IList>(connectInfo, "ConnectIPInfoList");
                int count = ipList.Count;
                // Dropping the first entry makes the stored list differ from the machine's. The
                // tick must then rebuild it, so the wait passes once the count is back (for
                // example 3 to 2 to 3) and _isInitServer is false again.
                ipList.RemoveAt(0);
                TestSupport.Call(form, "timer_DetectIP_Tick", null, EventArgs.Empty);
                TestSupport.WaitUntil(() => TestSupport.Get<System.Collections.IList>(connectInfo, "ConnectIPInfoList").Count == count
                                            && !TestSupport.Get<bool>(form, "_isInitServer"));
            }
            finally
            {
                TestSupport.StopMainWindow(form);
            }
        }

        [Fact]
        public void ClosingAsksThenSavesTheConfigAndEndsTheProcess()
        {
            // One second of slack keeps a save made during the run from looking older than the
            // start because of coarse file-time resolution.
            DateTime started = DateTime.Now.AddSeconds(-1);
            string output;
            int exitCode = RunChild("close", out output);
            Assert.Equal(0, exitCode);
            Assert.Contains("asked", output);
            // The child prints "config=<path>"; Substring(7) drops the seven characters of
            // "config=" and Trim strips a trailing carriage return left by the split on '\n'.
            string configFile = Array.Find(output.Split('\n'), l => l.StartsWith("config=")).Substring(7).Trim();
            Assert.True(File.GetLastWriteTime(configFile) >= started);
        }

        [Fact]
        public void SecondCopySaysItIsRunningAndCloses()
        {
            Process first = StartChild("stay");
            try
            {
                // ReadLine blocks until the first copy's window is shown, so the second copy
                // starts only while the first is running.
                Assert.Equal("up", first.StandardOutput.ReadLine());
                string output;
                Assert.Equal(0, RunChild("second", out output));
                Assert.Contains("asked", output);
                // Without "loaded=True", the second copy answered the box and exited with 0
                // without ever reporting a loaded window.
                Assert.DoesNotContain("loaded=True", output);
            }
            finally
            {
                // "stay" mode never closes its window, so the first copy has to be killed.
                first.Kill();
            }
        }

        private static Process StartChild(string mode)
        {
            // Run through the runtime copy named after the test program, as the README starts PlutoManager.
            string program = typeof(StartTests).Assembly.Location;
            // ChangeExtension(program, null) strips the extension, so "…/PlutoManager.Tests.dll"
            // becomes "…/PlutoManager.Tests". The assembly path goes first, quoted so spaces
            // survive, followed by the mode.
            ProcessStartInfo info = new ProcessStartInfo(Path.ChangeExtension(program, null), "\"" + program + "\" " + mode);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            return Process.Start(info);
        }

        private static int RunChild(string mode, out string output)
        {
            Process child = StartChild(mode);
            // All output is read before waiting so the child cannot stall on a full pipe; the
            // 60000 ms limit fails the test instead of hanging it.
            output = child.StandardOutput.ReadToEnd();
            Assert.True(child.WaitForExit(60000));
            return child.ExitCode;
        }

        /// <summary>The child process: runs the main window as Program.Main does, in one mode.</summary>
        [STAThread]
        public static int Main(string[] args)
        {
            FormMain form = new FormMain();
            // Every message box is answered: Yes in "close" mode, OK in the other modes, each
            // after printing "asked" for the parent to check.
            TestSupport.WhenShown(f => f.GetType().Name == MessageBoxType, f =>
            {
                Console.WriteLine("asked");
                f.DialogResult = args[0] == "close" ? DialogResult.Yes : DialogResult.OK;
            });
            form.Shown += (s, e) =>
            {
                // "stay" prints only "up", which the parent waits for; other modes report
                // _frmIsLoaded.
                Console.WriteLine(args[0] == "stay" ? "up" : "loaded=" + TestSupport.Get<bool>(form, "_frmIsLoaded"));
                if (args[0] == "close")
                {
                    Console.WriteLine("config=" + TestSupport.Get<string>(form, "_configFilePath"));
                    // The config path is printed before Close, because the close path ends the
                    // process and nothing after it would run.
                    form.Close();
                }
            };
            Application.Run(form);
            // 3 is returned only if Application.Run comes back normally; the parent tests expect
            // 0.
            return 3;
        }
    }
}
