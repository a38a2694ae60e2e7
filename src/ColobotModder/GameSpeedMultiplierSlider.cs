/*
 * Binds a trackbar to the game speed value held in Colobot's memory. Each SynchronizeData call
 * reads the game's value and either adopts it or writes the control's own value back. Which one
 * happens depends on the hold checkbox and on whether the user moved the bar since the last call.
 * The scroll handler only records the new value and sets a flag that the next sync consumes. The
 * process events enable the control and reset it to a placeholder when the game exits.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ProcessTap;

namespace ColobotModder
{
	public class GameSpeedMultiplierSlider : System.Windows.Forms.UserControl
	{
        public ColobotTappingBase ColobotTap
        {
            set
            {
                // Old handlers are detached first so that a replaced tap no longer drives this
                // control.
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

                    if (mColobotTap.HasProcessStarted)
                    {
                        ColobotTap_ProcessStarted(null);
                    }
                }
            }
        }

		private ProcessTap.ProcessTappingBase.SynchronizeDataHandler mSynchronizeDataHandler = null;
		private ProcessTap.ProcessTappingBase.ProcessStartedHandler mProcessStartedHandler = null;
		private ProcessTap.ProcessTappingBase.ProcessExitedHandler mProcessExitedHandler = null;

        /// <summary>
        /// Last value read from or commanded to the game; trackbar positions map to it at 20 steps
        /// per unit.
        /// </summary>
        protected float mGameSpeedMultiplier;
        protected ColobotTappingBase mColobotTap;

		#region Designer Layout
		private System.Windows.Forms.TrackBar mGSMTrackBar;
		private System.Windows.Forms.CheckBox mHoldValue;
        private System.Windows.Forms.TextBox mGSMTextBox;
        private System.Windows.Forms.ToolTip mHoldStateCheckToolTip;
		private System.ComponentModel.IContainer components;
		#endregion

		public GameSpeedMultiplierSlider()
		{
			InitializeComponent();

			// Register event handlers
			this.Resize += new System.EventHandler(GameSpeedMultiplierSlider_Resize);
			mGSMTrackBar.Scroll += new EventHandler(mGSMTrackBar_Scroll);

			// Initialize handlers
			mSynchronizeDataHandler = new ProcessTappingBase.SynchronizeDataHandler(SynchronizeData);
			mProcessStartedHandler = new ProcessTappingBase.ProcessStartedHandler(ColobotTap_ProcessStarted);
			mProcessExitedHandler = new ProcessTappingBase.ProcessExitedHandler(ColobotTap_ProcessExited);
		}

		#region Designer Layout
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.mGSMTrackBar = new System.Windows.Forms.TrackBar();
            this.mHoldValue = new System.Windows.Forms.CheckBox();
            this.mGSMTextBox = new System.Windows.Forms.TextBox();
            this.mHoldStateCheckToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.mGSMTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // mGSMTrackBar
            // 
            this.mGSMTrackBar.AutoSize = false;
            this.mGSMTrackBar.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.mGSMTrackBar.LargeChange = 20;
            this.mGSMTrackBar.Location = new System.Drawing.Point(0, 0);
            this.mGSMTrackBar.Maximum = 200;
            this.mGSMTrackBar.Name = "mGSMTrackBar";
            this.mGSMTrackBar.Size = new System.Drawing.Size(392, 16);
            this.mGSMTrackBar.TabIndex = 0;
            this.mGSMTrackBar.Tag = "Game Speed Multiplier Slider";
            this.mGSMTrackBar.TickFrequency = 20;
            // 
            // mHoldValue
            // 
            this.mHoldValue.Location = new System.Drawing.Point(432, 0);
            this.mHoldValue.Name = "mHoldValue";
            this.mHoldValue.Size = new System.Drawing.Size(16, 16);
            this.mHoldValue.TabIndex = 1;
            this.mHoldStateCheckToolTip.SetToolTip(this.mHoldValue, "If checked Colobot will remain at the commanded game speed.");
            // 
            // mGSMTextBox
            // 
            this.mGSMTextBox.AutoSize = false;
            this.mGSMTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.mGSMTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mGSMTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mGSMTextBox.Location = new System.Drawing.Point(392, 0);
            this.mGSMTextBox.MaxLength = 10;
            this.mGSMTextBox.Name = "mGSMTextBox";
            this.mGSMTextBox.ReadOnly = true;
            this.mGSMTextBox.Size = new System.Drawing.Size(40, 16);
            this.mGSMTextBox.TabIndex = 2;
            this.mGSMTextBox.Text = "--.--";
            this.mGSMTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // mHoldStateCheckToolTip
            // 
            this.mHoldStateCheckToolTip.AutoPopDelay = 5000;
            this.mHoldStateCheckToolTip.InitialDelay = 100;
            this.mHoldStateCheckToolTip.ReshowDelay = 100;
            // 
            // GameSpeedMultiplierSlider
            // 
            this.Controls.Add(this.mGSMTrackBar);
            this.Controls.Add(this.mHoldValue);
            this.Controls.Add(this.mGSMTextBox);
            this.Name = "GameSpeedMultiplierSlider";
            this.Size = new System.Drawing.Size(448, 16);
            ((System.ComponentModel.ISupportInitialize)(this.mGSMTrackBar)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		protected void GameSpeedMultiplierSlider_Resize(object sender, System.EventArgs e)
		{
			// Resize the track bar
			this.mGSMTrackBar.Width = this.Width - 56;

			// Reposition the inner controls
			this.mGSMTextBox.Left = this.mGSMTrackBar.Width;
			this.mHoldValue.Left = this.mGSMTrackBar.Width + this.mGSMTextBox.Width;
		}

		protected void mGSMTrackBar_Scroll(object sender, EventArgs e)
		{
			// Apply the new value
			mGameSpeedMultiplier = mGSMTrackBar.Value / 20.0f;

			// The user has commanded a change in game speed -> set flag
			mUserCommandedChange = true;

			// Update the game speed multiplier display
			mGSMTextBox.Text = String.Format("{0:F2}", mGameSpeedMultiplier);
		}

		/// <summary>
		/// Set by a scroll and cleared at the end of each sync, so a user change is pushed to the
		/// game once even when hold is off.
		/// </summary>
		private bool mUserCommandedChange = false;
		public void SynchronizeData(object sender)
		{
			// Retrieve current game speed from Colobot's memory
			float lNewGameSpeedMultiplier = 0.0f;
			mColobotTap.ReadData((uint)ColobotTappingBase.STATIC_MEMORY_ADDRESSES.GameSpeedMultiplier, ref lNewGameSpeedMultiplier);

			// The game's value wins unless hold is checked or the user just moved the bar; in
			// those cases the control's value stays and is written back below.
			if (!mHoldValue.Checked && !mUserCommandedChange)
			{
				mGameSpeedMultiplier = lNewGameSpeedMultiplier;
			}

			// Rewrite current game speed if needed
			if (mGameSpeedMultiplier != lNewGameSpeedMultiplier)
			{
				mColobotTap.WriteData((uint)ColobotTappingBase.STATIC_MEMORY_ADDRESSES.GameSpeedMultiplier, mGameSpeedMultiplier);
			}

			// Update the game speed multiplier display
			mGSMTextBox.Text = String.Format("{0:F2}", mGameSpeedMultiplier);

			// Update the position on the track bar
			int lTrackBarPosition = (int)(mGameSpeedMultiplier * 20.0f);

			if (lTrackBarPosition > this.mGSMTrackBar.Maximum)
			{
				lTrackBarPosition = this.mGSMTrackBar.Maximum;
			}

			if (lTrackBarPosition < this.mGSMTrackBar.Minimum)
			{
				lTrackBarPosition = this.mGSMTrackBar.Minimum;
			}

			mGSMTrackBar.Value = lTrackBarPosition;

			mUserCommandedChange = false;
		}

		protected void ColobotTap_ProcessExited(object sender)
		{
			// Disabling the control blocks scrolling while no game is attached.
			this.Enabled = false;

			// Update the game speed multiplier display
			mGSMTextBox.Text = "--.--";

			// Reset position on the track bar
			mGSMTrackBar.Value = 0;
		}

		protected void ColobotTap_ProcessStarted(object sender)
		{
			this.Enabled = true;
		}
	}
}
