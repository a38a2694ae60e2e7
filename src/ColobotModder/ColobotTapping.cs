/*
 * Specialises the generic process tap for the Colobot game. The shared base finds the game process
 * by name and lists the fixed memory addresses that other code reads and writes. The two concrete
 * taps differ in sync interval and in how a process is found. ColobotTapUserExample shows the
 * pattern that consumers follow: keep the handler delegates in fields, detach them from the old
 * tap and attach them to the new one on assignment, and replay the started event if the game is
 * already running.
 */
using ProcessTap;
using System.Diagnostics;

namespace ColobotModder
{
    public abstract class ColobotTappingBase : ProcessTappingBase
    {
        /// <summary>
        /// Process name passed to GetProcessesByName, which matches the name without its file
        /// extension.
        /// </summary>
        public const string mColobotProcName = "colobot";
        public ColobotTappingBase(uint aSyncronizationInterval)
            : base(aSyncronizationInterval)
        {

        }

        /// <summary>
        /// Adopts the game process only when exactly one process has that name; with none or
        /// several, TappedProcess keeps its previous value.
        /// </summary>
        public override void QueryForProcess(object sender)
        {
            Process[] lProcesses = Process.GetProcessesByName(mColobotProcName);
            if (lProcesses.Length == 1)
            {
                TappedProcess = lProcesses[0];
            }
        }

        /// <summary>
        /// Fixed addresses in the game's memory; callers cast them to uint and pass them to
        /// ReadData and WriteData.
        /// </summary>
        public enum STATIC_MEMORY_ADDRESSES : int
        {
            GameSpeedMultiplier = 14959772,
            BuildEnabled = 5579300,
            ResearchEnabled = 5579316,
            ResearchComplete = 5579324
        }
    }
    
    public class ColobotTap : ColobotTappingBase
    {
        public ColobotTap()
            : base(100)
        {
            ActivelyQuery = true;
        }
    }

    public class DevColobotTap : ColobotTappingBase
    {
        private MainForm mMainForm;

        public DevColobotTap(MainForm aMainForm)
            : base(50)
        {
            mMainForm = aMainForm;
            mDebuggingMode = true;
        }

        /// <summary>
        /// Raises the started event without searching for any process, so subscribers react as if
        /// the game had been found.
        /// </summary>
        public override void QueryForProcess(object sender)
        {
            Debug_RaiseProcessStarted();
        }
    }

    public class ColobotTapUserExample
    {
        private ColobotTappingBase mColobotTap;

        public ColobotTappingBase ColobotTap
        {
            set
            {
                if (mColobotTap != null && mSynchronizeDataHandler != null)
                {
                    try
                    {
                        mColobotTap.SynchronizeData -= mSynchronizeDataHandler;
                        mColobotTap.ProcessExited -= mProcessExitedHandler;
                        mColobotTap.ProcessStarted -= mProcessStartedHandler;
                    }
                    catch
                    {}
                }

                mColobotTap = value;

                if (mColobotTap != null)
                {
                    mColobotTap.ProcessStarted += mProcessStartedHandler;
                    mColobotTap.ProcessExited += mProcessExitedHandler;
                    mColobotTap.SynchronizeData += mSynchronizeDataHandler;

                    // Subscribing after the game has started would miss the started event, so it
                    // is replayed once with a null sender.
                    if (mColobotTap.HasProcessStarted)
                    {
                        ColobotTap_ProcessStarted(null);
                    }
                }
            }
        }

        /// <summary>
        /// Handlers are kept in fields so that the same delegate instances can be removed when the
        /// tap is replaced.
        /// </summary>
        private ProcessTap.ProcessTappingBase.SynchronizeDataHandler mSynchronizeDataHandler = null;
        private ProcessTap.ProcessTappingBase.ProcessStartedHandler mProcessStartedHandler = null;
        private ProcessTap.ProcessTappingBase.ProcessExitedHandler mProcessExitedHandler = null;

        public ColobotTapUserExample()
        {
            mSynchronizeDataHandler = new ProcessTappingBase.SynchronizeDataHandler(SynchronizeData);
            mProcessStartedHandler = new ProcessTappingBase.ProcessStartedHandler(ColobotTap_ProcessStarted);
            mProcessExitedHandler = new ProcessTappingBase.ProcessExitedHandler(ColobotTap_ProcessExited);
        }

        public void SynchronizeData(object sender)
        {

        }

        protected void ColobotTap_ProcessExited(object sender)
        {

        }

        protected void ColobotTap_ProcessStarted(object sender)
        {

        }
    }
}
