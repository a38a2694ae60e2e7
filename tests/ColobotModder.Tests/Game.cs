using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tap attaches only when exactly one process named colobot runs, so no two tests may start
// the game's stand-in at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ColobotModder.Tests
{
    /// <summary>
    /// The game's stand-in, stubs/colobot, started with its four values; Dispose stops it.
    /// </summary>
    sealed class Game : IDisposable
    {
        public readonly Process Process;
        private string mLastLine = "";

        public Game(string aArguments)
        {
            string lDirectory = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(lDirectory, "stubs/colobot")))
                lDirectory = Path.GetDirectoryName(lDirectory.TrimEnd('/'));
            ProcessStartInfo lStart = new ProcessStartInfo(Path.Combine(lDirectory, "stubs/colobot"), aArguments);
            lStart.UseShellExecute = false;
            lStart.RedirectStandardOutput = true;
            Process = Process.Start(lStart);
            Process.OutputDataReceived += (sender, e) => { if (e.Data != null) mLastLine = e.Data; };
            Process.BeginOutputReadLine();
        }

        /// <summary>What the stand-in printed last: its four values.</summary>
        public string LastLine
        {
            get { return mLastLine; }
        }

        public void Dispose()
        {
            if (!Process.HasExited)
                Process.Kill();
            Process.WaitForExit();
            Process.Dispose();
        }

        /// <summary>
        /// Runs aTest on a thread of its own, as a program's UI thread, so that the taps that
        /// earlier tests left ticking on theirs do not run in it.
        /// </summary>
        public static void OnOwnThread(Action aTest)
        {
            Exception lFailure = null;
            Thread lThread = new Thread(() =>
            {
                try { aTest(); }
                catch (Exception e) { lFailure = e; }
            });
            lThread.SetApartmentState(ApartmentState.STA);
            lThread.Start();
            lThread.Join();
            if (lFailure != null)
                throw new Exception("Failed on the test's own thread", lFailure);
        }

        /// <summary>
        /// Runs the message loop, and with it the taps' timers, until aCondition holds or
        /// aMilliseconds have passed; returns aCondition.
        /// </summary>
        public static bool Pump(Func<bool> aCondition, int aMilliseconds = 5000)
        {
            Stopwatch lWatch = Stopwatch.StartNew();
            while (!aCondition() && lWatch.ElapsedMilliseconds < aMilliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return aCondition();
        }
    }
}
