/*
 * Watches for a process from a Windows Forms timer and gives typed reads and writes of its memory.
 * While no process is marked started, each tick calls the subclass's QueryForProcess if
 * ActivelyQuery is set. Once a process is marked started, a tick either reports ProcessExited
 * after the process has exited or raises SynchronizeData, so handlers run only while a process is
 * marked started. Setting TappedProcess marks it started. ReadData and WriteData turn four-byte
 * values into byte arrays and send them to the debug dictionary, to the Win32 memory calls, or to
 * /proc/<pid>/mem on other platforms.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ProcessTap
{
    /// <summary>
    /// Attaches to a running process and, on every tick of a timer on the UI thread, raises
    /// SynchronizeData so that its users can read and write that process's memory.
    /// </summary>
    public abstract class ProcessTappingBase
    {
        public delegate void SynchronizeDataHandler(object sender);
        public delegate void ProcessStartedHandler(object sender);
        public delegate void ProcessExitedHandler(object sender);

        public event SynchronizeDataHandler SynchronizeData;
        public event ProcessStartedHandler ProcessStarted;
        public event ProcessExitedHandler ProcessExited;

        /// <summary>
        /// With no process to tap, exits are not checked and ReadData and WriteData use
        /// mDebugMemory instead.
        /// </summary>
        protected bool mDebuggingMode = false;

        private Timer mTimer;
        private Process mTappedProcess;
        private bool mHasProcessStarted = false;
        private bool mActivelyQuery = false;
        /// <summary>
        /// Entries are keyed by the exact address of each write, so a read finds bytes only at an
        /// address that was written. For example, writing at 100 and then reading at 102 gives
        /// zeros.
        /// </summary>
        private Dictionary<uint, byte[]> mDebugMemory = new Dictionary<uint, byte[]>();

        public ProcessTappingBase(uint aSyncronizationInterval)
        {
            mTimer = new Timer();
            // The interval is in milliseconds. Zero, or a value above int.MaxValue (which turns
            // negative in the cast), gives an interval below 1, and Timer.Interval rejects that.
            mTimer.Interval = (int)aSyncronizationInterval;
            mTimer.Tick += new EventHandler(mTimer_Tick);
            // The timer starts here, so ticks begin as soon as the owning thread's message loop
            // runs, even before a subclass has finished setting up.
            mTimer.Start();
        }

        public abstract void QueryForProcess(object sender);

        /// <summary>
        /// When set, every tick without a tapped process calls QueryForProcess.
        /// </summary>
        public bool ActivelyQuery
        {
            get { return mActivelyQuery; }
            set { mActivelyQuery = value; }
        }

        public Process TappedProcess
        {
            get { return mTappedProcess; }
            set
            {
                mTappedProcess = value;
                // Even null marks the process as started. Outside debugging mode, the next tick
                // then reads HasExited on it, so only debugging mode can work without a process.
                Debug_RaiseProcessStarted();
            }
        }

        public bool HasProcessStarted
        {
            get { return mHasProcessStarted; }
        }

        /// <summary>
        /// Lets a subclass in debugging mode mark a process as started without assigning a Process.
        /// </summary>
        protected void Debug_RaiseProcessStarted()
        {
            mHasProcessStarted = true;
            if (ProcessStarted != null)
                ProcessStarted(this);
        }

        private void mTimer_Tick(object sender, EventArgs e)
        {
            if (!mHasProcessStarted)
            {
                if (mActivelyQuery)
                    QueryForProcess(this);
            }
            else if (!mDebuggingMode && mTappedProcess.HasExited)
            {
                // The flag is cleared before the event is raised, so the event is raised once per
                // start. The following ticks go back to querying, and a handler may assign
                // TappedProcess again.
                mHasProcessStarted = false;
                if (ProcessExited != null)
                    ProcessExited(this);
            }
            else if (SynchronizeData != null)
            {
                SynchronizeData(this);
            }
        }

        public void ReadData(uint aAddress, ref float aValue)
        {
            // The four bytes are read in the host's byte order, the same order that GetBytes
            // writes in.
            aValue = BitConverter.ToSingle(ReadBytes(aAddress, 4), 0);
        }

        public void ReadData(uint aAddress, ref uint aValue)
        {
            aValue = BitConverter.ToUInt32(ReadBytes(aAddress, 4), 0);
        }

        public void WriteData(uint aAddress, float aValue)
        {
            WriteBytes(aAddress, BitConverter.GetBytes(aValue));
        }

        public void WriteData(uint aAddress, uint aValue)
        {
            WriteBytes(aAddress, BitConverter.GetBytes(aValue));
        }

        /// <summary>
        /// Bytes that cannot be read stay 0, as ReadProcessMemory leaves them; a failed write, as
        /// with WriteProcessMemory, is dropped.
        /// </summary>
        private byte[] ReadBytes(uint aAddress, int aCount)
        {
            // The buffer starts zeroed and is returned as it is when nothing is found or read.
            byte[] lBytes = new byte[aCount];
            if (mDebuggingMode)
            {
                if (mDebugMemory.ContainsKey(aAddress))
                    Array.Copy(mDebugMemory[aAddress], lBytes, aCount);
            }
            else if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                IntPtr lDone;
                // Neither the returned bool nor the count of bytes read is checked, so a partial
                // read leaves zeros.
                ReadProcessMemory(mTappedProcess.Handle, (IntPtr)aAddress, lBytes, aCount, out lDone);
            }
            else
            {
                // Unbuffered, so that only the asked bytes of the other process are touched.
                try
                {
                    using (FileStream lMemory = new FileStream("/proc/" + mTappedProcess.Id + "/mem", FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
                    {
                        // The file offset is the virtual address itself, because that is how
                        // /proc/<pid>/mem maps the process's memory.
                        lMemory.Seek(aAddress, SeekOrigin.Begin);
                        lMemory.Read(lBytes, 0, aCount);
                    }
                }
                catch (IOException)
                {
                    // The process has just exited; the next tick reports it.
                }
            }
            return lBytes;
        }

        private void WriteBytes(uint aAddress, byte[] aBytes)
        {
            if (mDebuggingMode)
            {
                // Stores the four-byte array that GetBytes has just created, so later writes
                // replace it rather than change it.
                mDebugMemory[aAddress] = aBytes;
            }
            else if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                IntPtr lDone;
                WriteProcessMemory(mTappedProcess.Handle, (IntPtr)aAddress, aBytes, aBytes.Length, out lDone);
            }
            else
            {
                try
                {
                    using (FileStream lMemory = new FileStream("/proc/" + mTappedProcess.Id + "/mem", FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
                    {
                        lMemory.Seek(aAddress, SeekOrigin.Begin);
                        lMemory.Write(aBytes, 0, aBytes.Length);
                    }
                }
                catch (IOException)
                {
                    // The process has just exited; the next tick reports it.
                }
            }
        }

        [DllImport("kernel32.dll")]
        private static extern bool ReadProcessMemory(IntPtr hProcess, IntPtr lpBaseAddress, byte[] lpBuffer, int nSize, out IntPtr lpNumberOfBytesRead);

        [DllImport("kernel32.dll")]
        private static extern bool WriteProcessMemory(IntPtr hProcess, IntPtr lpBaseAddress, byte[] lpBuffer, int nSize, out IntPtr lpNumberOfBytesWritten);
    }
}
