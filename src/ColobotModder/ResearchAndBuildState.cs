/*
 * Mirrors three of the game's bit words as two rows of buttons and writes clicks back into them.
 * The constructor loads the four shared images, builds a two-toggle row for buildings and a
 * three-toggle row for research items, and only then creates the three tap handlers. Assigning
 * ColobotTap moves those handlers from the old tap to the new one. On each SynchronizeData the
 * three words are read and every button sets its own state from them. A click changes only that
 * button's bit with a read-then-write, and the tap's process start and exit enable and disable the
 * whole control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ProcessTap;

namespace ColobotModder
{
	/// <summary>
	/// Shows and sets which buildings are enabled and which research items are enabled and done:
	/// one TristateImageButton per item, read from and written to the game's BuildEnabled,
	/// ResearchEnabled and ResearchComplete words.
	/// </summary>
	public class ResearchAndBuildState : System.Windows.Forms.UserControl
	{
        public ColobotTappingBase ColobotTap
        {
            set
            {
                // Same hand-over as in ColobotTapUserExample.
                if (mColobotTap != null && mSynchronizeDataHandler != null)
                {
                    // Errors while detaching from the old tap are swallowed, so a new tap can
                    // still be attached.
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

                    // A tap whose process is already running has raised ProcessStarted before this
                    // subscription, so the handler is called directly with a null sender to enable
                    // the control now.
                    if (mColobotTap.HasProcessStarted)
                    {
                        ColobotTap_ProcessStarted(null);
                    }
                }
            }
        }

		/// <summary>
		/// The three delegates are kept in fields so the setter can add them to a tap and later
		/// remove them from it. They stay null until the end of the constructor, which is why the
		/// setter checks for null before removing.
		/// </summary>
		private ProcessTap.ProcessTappingBase.SynchronizeDataHandler mSynchronizeDataHandler = null;
		private ProcessTap.ProcessTappingBase.ProcessStartedHandler mProcessStartedHandler = null;
		private ProcessTap.ProcessTappingBase.ProcessExitedHandler mProcessExitedHandler = null;

        protected ColobotTappingBase mColobotTap;

		// Bits of the BuildEnabled word.
		private static readonly string[] BUILDING_NAMES = { "Bot factory", "Derrick", "Converter",
			"Radar station", "Power cell factory", "Nuclear power plant", "Power station",
			"Repair center", "Defense tower", "Research center", "Autolab", "Lightning conductor",
			"Exchange post", "Flat ground", "Flag" };
		/// <summary>
		/// Entry i is the bit number for BUILDING_NAMES[i], and both arrays hold 15 entries. Bits
		/// 13 to 15 are skipped, so Flat ground is bit 16 and Flag is bit 17, which gives the mask
		/// 0x20000.
		/// </summary>
		private static readonly int[] BUILDING_BITS = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 16, 17 };

		// Bits of the ResearchEnabled and ResearchComplete words.
		private static readonly string[] RESEARCH_NAMES = { "Tracked bots", "Winged bots", "Shooter",
			"Defense tower", "Nuclear power", "Thumper", "Shielder", "Phazer", "Legged bots",
			"Orga shooter", "Recycler", "Subber", "Sniffer" };
		/// <summary>
		/// These are parallel to RESEARCH_NAMES, so Winged bots is bit 1 (mask 0x2) and Phazer is
		/// bit 7 (mask 0x80).
		/// </summary>
		private static readonly int[] RESEARCH_BITS = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };

		/// <summary>
		/// The building row holds 15 buttons and wraps onto a second row at index 10, so it needs 2
		/// × 44 = 88 px of height.
		/// </summary>
		private const int BUTTONS_PER_ROW = 10;
		private const int BUTTON_PITCH = 44;

		/// <summary>
		/// One image per BUTTON_PHASE, shared by all buttons.
		/// </summary>
		private Image[] mImages = new Image[4];
		private TristateImageButton[] mBuildingButtons;
		private TristateImageButton[] mResearchButtons;

		public ResearchAndBuildState()
		{
			// The resource name is built from the enum member whose value is i. Each value from 0
			// to 3 therefore needs an embedded PNG named after its member, and all four images
			// must exist before AddButtons hands them to the buttons.
			for (int i = 0; i < mImages.Length; i++)
			{
				mImages[i] = Image.FromStream(typeof(ResearchAndBuildState).Assembly.GetManifestResourceStream(
					"ColobotModder.Images." + (TristateImageButton.BUTTON_PHASE)i + ".png"));
			}

			mBuildingButtons = AddButtons(BUILDING_NAMES, BUILDING_BITS, 2, 0, new EventHandler(BuildingButton_Click));
			// The research rows start 8 px below the two building rows, at 2 × 44 + 8 = 96.
			mResearchButtons = AddButtons(RESEARCH_NAMES, RESEARCH_BITS, 3, 2 * BUTTON_PITCH + 8, new EventHandler(ResearchButton_Click));
			this.Name = "ResearchAndBuildState";
			this.Size = new System.Drawing.Size(480, 224);

			// Initialize handlers
			mSynchronizeDataHandler = new ProcessTappingBase.SynchronizeDataHandler(SynchronizeData);
			mProcessStartedHandler = new ProcessTappingBase.ProcessStartedHandler(ColobotTap_ProcessStarted);
			mProcessExitedHandler = new ProcessTappingBase.ProcessExitedHandler(ColobotTap_ProcessExited);
		}

		/// <summary>
		/// Lays out one button per name, left to right, ten per row, 44 px apart. For example, i =
		/// 13 lands in column 3 of row 1, at (132, aTop + 44). Each button gets the mask of its own
		/// bit, and every button in the set shares one click handler.
		/// </summary>
		private TristateImageButton[] AddButtons(string[] aNames, int[] aBits, int aMaximumToggles, int aTop, EventHandler aClickHandler)
		{
			TristateImageButton[] lButtons = new TristateImageButton[aNames.Length];
			for (int i = 0; i < aNames.Length; i++)
			{
				lButtons[i] = new TristateImageButton();
				lButtons[i].Maximum_Toggles = aMaximumToggles;
				// A bit number of 17 gives a mask of 0x20000.
				lButtons[i].BitMask = (uint)1 << aBits[i];
				lButtons[i].ToolTip = aNames[i];
				lButtons[i].Image_First = mImages[0];
				lButtons[i].Image_Second = mImages[1];
				lButtons[i].Image_Third = mImages[2];
				lButtons[i].Image_Invalid = mImages[3];
				lButtons[i].Location = new Point((i % BUTTONS_PER_ROW) * BUTTON_PITCH, aTop + (i / BUTTONS_PER_ROW) * BUTTON_PITCH);
				lButtons[i].Click += aClickHandler;
				this.Controls.Add(lButtons[i]);
			}
			return lButtons;
		}

		/// <summary>
		/// Runs on each tap sync. Each word starts at 0 and is filled by ReadData. A building
		/// button looks only at BuildEnabled, while a research button combines ResearchEnabled with
		/// ResearchComplete to choose among Off, Enabled, Researched or invalid.
		/// </summary>
		public void SynchronizeData(object sender)
		{
			uint lBuildEnabled = 0;
			uint lResearchEnabled = 0;
			uint lResearchComplete = 0;
			mColobotTap.ReadData((uint)ColobotTappingBase.STATIC_MEMORY_ADDRESSES.BuildEnabled, ref lBuildEnabled);
			mColobotTap.ReadData((uint)ColobotTappingBase.STATIC_MEMORY_ADDRESSES.ResearchEnabled, ref lResearchEnabled);
			mColobotTap.ReadData((uint)ColobotTappingBase.STATIC_MEMORY_ADDRESSES.ResearchComplete, ref lResearchComplete);

			foreach (TristateImageButton lButton in mBuildingButtons)
			{
				lButton.InterpretState(lBuildEnabled);
			}
			foreach (TristateImageButton lButton in mResearchButtons)
			{
				lButton.InterpretState(lResearchEnabled, lResearchComplete);
			}
		}

		/// <summary>
		/// Writes the clicked building's bit: set when Enabled, cleared when Off. The other bits stay
		/// as the game has them.
		/// </summary>
		private void BuildingButton_Click(object sender, EventArgs e)
		{
			TristateImageButton lButton = (TristateImageButton)sender;
			// The button's state here is the one the click has just moved it to. A Derrick going
			// from Enabled to Off therefore clears bit 1.
			WriteBit(ColobotTappingBase.STATIC_MEMORY_ADDRESSES.BuildEnabled, lButton.BitMask,
				lButton.State == TristateImageButton.BUTTON_PHASE.SECOND);
		}

		/// <summary>
		/// Writes the clicked research item's bits: enabled when Enabled or Researched, complete when
		/// Researched.
		/// </summary>
		private void ResearchButton_Click(object sender, EventArgs e)
		{
			TristateImageButton lButton = (TristateImageButton)sender;
			// The enabled and complete bits are written as two separate read-then-writes. For
			// example, Tracked bots going from Off to Enabled sets bit 0 in ResearchEnabled and
			// clears it in ResearchComplete.
			WriteBit(ColobotTappingBase.STATIC_MEMORY_ADDRESSES.ResearchEnabled, lButton.BitMask,
				lButton.State == TristateImageButton.BUTTON_PHASE.SECOND || lButton.State == TristateImageButton.BUTTON_PHASE.THIRD);
			WriteBit(ColobotTappingBase.STATIC_MEMORY_ADDRESSES.ResearchComplete, lButton.BitMask,
				lButton.State == TristateImageButton.BUTTON_PHASE.THIRD);
		}

		/// <summary>
		/// The word is read fresh from the game before each write, so only aBitMask changes. For
		/// example, the word 0x2 with mask 0x20000 and aSet true becomes 0x20002.
		/// </summary>
		private void WriteBit(ColobotTappingBase.STATIC_MEMORY_ADDRESSES aAddress, uint aBitMask, bool aSet)
		{
			uint lWord = 0;
			mColobotTap.ReadData((uint)aAddress, ref lWord);
			mColobotTap.WriteData((uint)aAddress, aSet ? lWord | aBitMask : lWord & ~aBitMask);
		}

		protected void ColobotTap_ProcessExited(object sender)
		{
			// A disabled TristateImageButton shows Off by itself.
			this.Enabled = false;
		}

		protected void ColobotTap_ProcessStarted(object sender)
		{
			// This is also called from the ColobotTap setter with a null sender when the tap's
			// process is already running.
			this.Enabled = true;
		}
	}
}
