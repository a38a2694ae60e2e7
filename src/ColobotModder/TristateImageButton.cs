using System;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;

namespace ColobotModder
{
	/// <summary>
	/// A control class providing a simulated tristate button with three images and three corresponding
	/// modes of (respectively) Off, Enabled, and Researched, plus an Invalid image for an item that is
	/// researched but not enabled.  To use, add primary, secondary, tertiary and invalid images for
	/// each of the states.
	/// 
	/// Furthermore, the state can be interpreted from bitflag integers, since often the button reflects
	/// the combination of a bitflag integer of enabled levels with another of research levels.
	/// Each of these are calculated as logical AND's with a third property of a user-set bitflag
	/// 
	/// The control's parent should set the BitMask's value and then use the InterpretState
	/// functions to set the button's state appropriately in response to some global
	/// external user event such as an "Update Display" issued by the form.  This must be done manually
	/// for each such control instance as distinct bitfield/bitmasks are used.
	/// </summary>
	public class TristateImageButton : UserControl
	{
        # region Type Definitions

		/// <summary>
		/// Enumerated type of the three possible states of the control.
		/// </summary>
        public enum BUTTON_PHASE
        {
			FIRST=0, // Off
			SECOND=1, // Enabled
			THIRD=2, // Researched
			INVALID=3 // Not enabled but researched, aka Red "X"
        }
        #endregion

        #region Data Fields

		private BUTTON_PHASE  mPhase = BUTTON_PHASE.FIRST; // The nominal state
		/// <summary>
		/// Holds the phase from before the most recent click or InterpretState call.
		/// </summary>
		private BUTTON_PHASE  mOldPhase = BUTTON_PHASE.FIRST; // Stores nominal state
		private int           mMaxToggleState = 3; // Between 2 and 4
		private uint          mBitMask = 0; // Used for applying and extracting levels
        #endregion

        #region Attributes

		/// <summary>
		/// Arguments instance passed along with the ChangedState event.
		/// </summary>
        public System.EventArgs StateChangedEventArgs
        {
            get { return mStateChangedEventArgs; }
            set { mStateChangedEventArgs = value; }
        }
		
		/// <summary>
		/// Bitflags used for extracting state from a bitfield value.
		/// (used if this is the n-th BitMask then it extracts the n-th value from the bitfield).
		/// </summary>
        public uint BitMask
        {
            get { return mBitMask; }
            set { mBitMask = value; }
        }

		/// <summary>
		/// The state of the button readable as a BUTTON_PHASE type value (Off, Enabled, Researched, or Off but researched)
		/// Also can be set, but doing so also updates the image.
		/// </summary>
        public BUTTON_PHASE State
        {
            get { return mPhase; }
            set
            {
                mPhase = value;
				// This path calls UpdateImage directly. It neither raises ChangedState nor updates
				// mOldPhase.
				UpdateImage();
            }
        }
		
		/// <summary>
		/// The maximum amount of toggles the button can have:
		/// Free on/off button is 2, field button can be 3.
		/// </summary>
        public int Maximum_Toggles
        {
            get { return mMaxToggleState; }
            set {
				// Out-of-range values are clamped, so 1 becomes 2 and 7 becomes 4. With 2 a click
				// toggles Off and Enabled. With 3 it cycles Off, Enabled, Researched and back.
				// With 4 the cycle also includes INVALID.
				if (value < 2)
					value = 2;
				if (value > 4)
					value = 4;
					mMaxToggleState = value;}
        }
		
		/// <summary>
		/// The tooltip text shown for the button.
		/// </summary>
        public string ToolTip
        {
            // The tooltip is attached to the inner button, because that button covers the whole
            // control and receives the mouse.
            get { return mToolTip.GetToolTip(mButton); }
            set { mToolTip.SetToolTip(mButton, value); }
        }

        public System.Drawing.Image Image_First
        {
            get { return mFirstImage; }
            set { 
					mFirstImage = value;
					// The control takes the first image's size, if there is one, and OnResize then
					// stretches the inner button to match.
					if (mFirstImage != null)
						this.Size = mFirstImage.Size;
					UpdateImage();
			}
        }
        public System.Drawing.Image Image_Second
        {
            get { return mSecondImage; }
            set { 
				mSecondImage = value;
				UpdateImage();
			}
        }
        public System.Drawing.Image Image_Third
        {
            get { return mThirdImage; }
            set { 
				mThirdImage = value;
				UpdateImage();
			}
        }
        public System.Drawing.Image Image_Invalid
        {
            get { return mInvalidImage; }
            set { 
				mInvalidImage = value;
				UpdateImage();
			}
        }
        #endregion

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		#region Design Glue code

		#region Events

		/// <summary>
		/// This event is raised whenever the button state has changed.
		/// It is used for updating the button image.
		/// </summary> 
		public delegate void ChangedStateHandler(object sender, System.EventArgs e);
		/// <summary>
		/// Raised by clicks and by InterpretState, but not by the State setter.
		/// </summary>
		public event  ChangedStateHandler ChangedState;
		
		/// <summary>
		/// This event is raised when the button is clicked, after the state has been advanced.
		/// </summary>
		public event System.EventHandler Click;
		#endregion
		private System.Windows.Forms.ToolTip mToolTip;
		private System.Windows.Forms.Button mButton;
		private System.Drawing.Image         mFirstImage;
		private System.Drawing.Image         mSecondImage;
		private System.Drawing.Image         mThirdImage;
		private System.Drawing.Image         mInvalidImage;
		/// <summary>
		/// This stays null until StateChangedEventArgs is assigned, so ChangedState handlers
		/// receive null as e.
		/// </summary>
		private System.EventArgs             mStateChangedEventArgs;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mButton = new System.Windows.Forms.Button();
			this.mToolTip = new ToolTip(this.components);
			this.SuspendLayout();
			// 
			// mButton
			// 
			this.mButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.mButton.ForeColor = System.Drawing.Color.Transparent;
			this.mButton.Location = new System.Drawing.Point(0, 0);
			this.mButton.Name = "mButton";
			this.mButton.Size = new System.Drawing.Size(80, 20);
			this.mButton.TabIndex = 0;
			this.mButton.Click += new System.EventHandler(this.OnClick);
			// 
			// mToolTip
			// 
			mToolTip.AutoPopDelay = 5000;
			mToolTip.InitialDelay = 250;
			mToolTip.ReshowDelay = 100;
			// 
			// TristateImageButton
			// 
			this.Controls.Add(this.mButton);
			this.Name = "TristateImageButton";
			this.Size = new System.Drawing.Size(80, 20);
			this.Resize += new EventHandler(this.OnResize);
			this.ResumeLayout(false);
		}
		
		#endregion
		
        #region Methods
		public TristateImageButton()
        {
			this.InitializeComponent();
			// The control subscribes to its own event so that ChangedState has a handler when
			// OnClick and InterpretState raise it. That handler redraws the image.
			this.ChangedState += new TristateImageButton.ChangedStateHandler(this.OnChangedState);
			// mFirstImage is still null here, so the button shows no image until Image_First is
			// set.
			this.mButton.BackgroundImage = mFirstImage;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Update the image shown on mButton to match the current state.
		/// </summary>
		protected void UpdateImage()
		{
                    // A phase whose image has not been set leaves the button with a null
                    // background, showing no image.
                    switch (this.mPhase)
                    {
                        case BUTTON_PHASE.FIRST:
                            this.mButton.BackgroundImage = mFirstImage;
                        break;
                        case BUTTON_PHASE.SECOND:
                            this.mButton.BackgroundImage = mSecondImage;
                        break; 
                        case BUTTON_PHASE.THIRD:
                            this.mButton.BackgroundImage = mThirdImage;
                        break;
                        case BUTTON_PHASE.INVALID:
                            this.mButton.BackgroundImage = mInvalidImage;
                        break;
                    }
		}
		
		/// <summary>
		/// Change the state of the button (inherent instance mPhase as a property).
		/// NOTE: this function is invoked by button, NOT by the parent, whereas the other functions
		/// are invoked by the parent on its child buttons for updating.
		/// </summary>
		public void OnClick(object sender, System.EventArgs e)
		{
                // Remember the old state...
                this.mOldPhase = this.mPhase;
                // Cycle through the states up to the max state, then wrap to the first
                if ((int)this.mPhase < this.mMaxToggleState - 1)
                    this.mPhase = (BUTTON_PHASE)((int) this.mPhase + 1);
                else
                    this.mPhase = BUTTON_PHASE.FIRST;
                
                // Notify any subscriber to the click event...
                if (Click != null) 
					this.Click(this, e);
                // Notify any subscriber that the state has changed...
                ChangedState(this, this.mStateChangedEventArgs);
        }
		
		private void OnResize(object sender, System.EventArgs e)
		{
			// Keeps the inner button covering the whole control so its background image fills it.
			mButton.Size = this.Size;
		}
		
		/// <summary>
		/// Change the button image to reflect the enable-level of an ONLY-enable level bitfield
		/// and currently supplied BitMask as determined by this instance.  Parent of instance is
		/// responsible for associating a bitfield/bitmask combo with a particular button instance.
		/// </summary>
		/// <param name="aEnabledWord">
		/// unsigned word that the user-set mask will be applied against in a logical AND operation
		/// </param>
		public void InterpretState(uint aEnabledWord)
		{
			// Remember the old state...
			this.mOldPhase = this.mPhase;
			
            // Any single shared bit counts. With BitMask 0x4, word 0x6 gives SECOND and 0x3 gives
            // FIRST. A BitMask of 0 always yields FIRST.
            if ((aEnabledWord & this.mBitMask) > 0)
                this.mPhase = BUTTON_PHASE.SECOND;
            else
                this.mPhase = BUTTON_PHASE.FIRST;
				
			// Call the event handler to update the button image.		
			ChangedState(this, this.mStateChangedEventArgs);
		}

		/// <summary>
		/// Change the button image to reflect the enable-level and research-level of an enabled/researched
		/// dual bitfield using the already-supplied bitmask as determined by the position of the button
		/// instance.
		/// KEY:
		///   Enabled | Researched |
		///   0       |    0       |  Not enabled
		///   1       |    0       |  Enabled
		///   1       |    1       |  Researched
		///   0       |    1       |  Invalid (researched but not enabled)
		/// </summary>
		/// <param name="aEnabledWord">
		/// unsigned word that the user-set mask will be applied against in a logical AND operation
		/// </param>
		/// <param name="aResearchedWord">
		/// unsigned word that the user-set mask will be applied against in a logical AND operation
		/// </param>
		public void InterpretState(uint aEnabledWord, uint aResearchedWord)
		{
			// Remember the old state...
			this.mOldPhase = this.mPhase;
			
			// Two-toggle handling:
			if (mMaxToggleState == 2)
			{
				// In two-toggle mode both calls raise ChangedState, and the second overwrites the
				// first. The final state is SECOND when aResearchedWord shares a bit with BitMask
				// and FIRST otherwise. mOldPhase ends as the phase the first call set.
				this.InterpretState(aEnabledWord);
				this.InterpretState(aResearchedWord);
				return;
			}
			
            // The researched bit only decides between THIRD and INVALID. Enabled alone picks
            // SECOND or FIRST.
            if ((aEnabledWord & this.mBitMask) > 0)
			{
				this.mPhase = BUTTON_PHASE.SECOND;

                if ((aResearchedWord & this.mBitMask) > 0)
				{
					this.mPhase = BUTTON_PHASE.THIRD;	
				}
			}
            else
			{
                this.mPhase = BUTTON_PHASE.FIRST;
				
				// Covers corner-case of a non-enabled object that has been researched

                if ((aResearchedWord & this.mBitMask) > 0)
                {
                    this.mPhase = BUTTON_PHASE.INVALID;
                }
			}
			
			// Send the event handler into action to update the button image.		
			ChangedState(this, this.mStateChangedEventArgs);
		}
		
		// This function is run in response to the ChangedState event.
		private void OnChangedState(object sender, System.EventArgs e)
		{
            this.UpdateImage();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			// The base call comes first, so Enabled already holds its new value when tested.
			base.OnEnabledChanged(e);
			if (! this.Enabled)
			{
				// Clearing both words forces FIRST in every toggle mode, so a disabled button
				// shows the Off image. ChangedState is raised as well.
				this.InterpretState(0, 0);	
			}
		}
		#endregion
		}
}
