/*
 * Checks the button's cycling on click, how it reads its state from one or two bit words through
 * BitMask, how it shows Off when disabled, and that its size survives clearing the first image.
 */
using System;
using Xunit;
using PHASE = ColobotModder.TristateImageButton.BUTTON_PHASE;

namespace ColobotModder.Tests
{
    public class TristateImageButtonTests
    {
        /// <summary>
        /// Each row lists the states after successive clicks on a new button. With 2 toggles the
        /// state wraps after SECOND, with 3 after THIRD, and with 4 it goes through INVALID before
        /// returning to FIRST.
        /// </summary>
        [Theory]
        [InlineData(2, new[] { PHASE.SECOND, PHASE.FIRST, PHASE.SECOND })]
        [InlineData(3, new[] { PHASE.SECOND, PHASE.THIRD, PHASE.FIRST })]
        [InlineData(4, new[] { PHASE.SECOND, PHASE.THIRD, PHASE.INVALID, PHASE.FIRST })]
        public void ClickCyclesUpToTheMaximumToggles(int aMaximumToggles, PHASE[] aPhases)
        {
            using (TristateImageButton lButton = new TristateImageButton())
            {
                lButton.Maximum_Toggles = aMaximumToggles;
                int lClicks = 0;
                // Click must be raised exactly once per OnClick call.
                lButton.Click += (sender, e) => lClicks++;
                foreach (PHASE lPhase in aPhases)
                {
                    lButton.OnClick(null, EventArgs.Empty);
                    Assert.Equal(lPhase, lButton.State);
                }
                Assert.Equal(aPhases.Length, lClicks);
            }
        }

        [Fact]
        public void InterpretStateReadsTheBitMask()
        {
            using (TristateImageButton lButton = new TristateImageButton())
            {
                lButton.BitMask = 0x4;
                // 0x6 contains the mask 0x4, so the state is SECOND. 0x3 does not contain it, so
                // the state is FIRST.
                lButton.InterpretState(0x6);
                Assert.Equal(PHASE.SECOND, lButton.State);
                lButton.InterpretState(0x3);
                Assert.Equal(PHASE.FIRST, lButton.State);

                // The pairs are (enabled, complete): enabled only gives SECOND, both give THIRD,
                // complete only gives INVALID, and neither gives FIRST (0x3 lacks bit 2).
                lButton.InterpretState(0x4, 0x0);
                Assert.Equal(PHASE.SECOND, lButton.State);
                lButton.InterpretState(0x4, 0x4);
                Assert.Equal(PHASE.THIRD, lButton.State);
                lButton.InterpretState(0x0, 0x4);
                Assert.Equal(PHASE.INVALID, lButton.State);
                lButton.InterpretState(0x0, 0x3);
                Assert.Equal(PHASE.FIRST, lButton.State);

                // With two toggles the researched word alone decides.
                lButton.Maximum_Toggles = 2;
                lButton.InterpretState(0x0, 0x4);
                Assert.Equal(PHASE.SECOND, lButton.State);
            }
        }

        [Fact]
        public void DisabledButtonShowsOff()
        {
            using (TristateImageButton lButton = new TristateImageButton())
            {
                lButton.State = PHASE.THIRD;
                lButton.Enabled = false;
                // Disabling the button makes it report FIRST even though it was set to THIRD.
                Assert.Equal(PHASE.FIRST, lButton.State);
            }
        }

        [Fact]
        public void ClearingTheFirstImageKeepsTheSize()
        {
            using (TristateImageButton lButton = new TristateImageButton())
            {
                lButton.Image_First = new System.Drawing.Bitmap(48, 40);
                lButton.Image_First = null;
                Assert.Null(lButton.Image_First);
                // The button keeps the 48 × 40 size from the first image after that image is set
                // to null.
                Assert.Equal(new System.Drawing.Size(48, 40), lButton.Size);
            }
        }
    }
}
