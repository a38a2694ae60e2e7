using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ColobotModder.Tests
{
    public class GameSpeedMultiplierSliderTests
    {
        /// <summary>
        /// This is the address of the game speed float, used to write and read it directly through
        /// the tap as the game itself would.
        /// </summary>
        private const uint SPEED = (uint)ColobotTappingBase.STATIC_MEMORY_ADDRESSES.GameSpeedMultiplier;

        private static string Shown(GameSpeedMultiplierSlider aSlider)
        {
            // Looks the text box up by control name. The speed is shown with two decimals.
            return aSlider.Controls["mGSMTextBox"].Text;
        }

        /// <summary>Moves the track bar as a user's scroll does, raising its Scroll event.</summary>
        private static void Scroll(GameSpeedMultiplierSlider aSlider, int aPosition)
        {
            TrackBar lTrackBar = (TrackBar)aSlider.Controls["mGSMTrackBar"];
            lTrackBar.Value = aPosition;
            // Setting Value alone does not raise Scroll, so the protected OnScroll is invoked
            // through reflection to act as a user's scroll.
            typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(lTrackBar, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void ShowsScrollsAndHoldsTheGameSpeed()
        {
            Game.OnOwnThread(() =>
            {
                using (Game lGame = new Game("1.5"))
                using (GameSpeedMultiplierSlider lSlider = new GameSpeedMultiplierSlider())
                {
                    ColobotTap lTap = new ColobotTap();
                    lSlider.ColobotTap = lTap;
                    Assert.True(Game.Pump(() => Shown(lSlider) == "1.50"));
                    Assert.True(lSlider.Enabled);

                    Scroll(lSlider, 60);
                    Assert.True(Game.Pump(() => lGame.LastLine.StartsWith("speed=3.00 ")));

                    // Without hold the game's own change is adopted; with hold it is undone.
                    lTap.WriteData(SPEED, 2.0f);
                    Assert.True(Game.Pump(() => Shown(lSlider) == "2.00"));
                    ((CheckBox)lSlider.Controls["mHoldValue"]).Checked = true;
                    Scroll(lSlider, 60);
                    Assert.True(Game.Pump(() => lGame.LastLine.StartsWith("speed=3.00 ")));
                    float lSpeed = 0.5f;
                    lTap.WriteData(SPEED, lSpeed);
                    // With hold on, a later sync puts the slider's 3.0 back over the 0.5 just
                    // written, so memory is polled until it reads 3.0 again.
                    Assert.True(Game.Pump(() => { lTap.ReadData(SPEED, ref lSpeed); return lSpeed == 3.0f; }));
                    Assert.Equal("3.00", Shown(lSlider));
                }
            });
        }

        [Fact]
        public void DevTapStartsOnlyWhenAskedAndKeepsValuesInItsOwnMemory()
        {
            Game.OnOwnThread(() =>
            {
                using (MainForm lForm = new MainForm())
                using (GameSpeedMultiplierSlider lSlider = new GameSpeedMultiplierSlider())
                {
                    DevColobotTap lTap = new DevColobotTap(lForm);
                    lSlider.ColobotTap = lTap;
                    // The development tap must not report a started process on its own within 300
                    // ms.
                    Assert.False(Game.Pump(() => lTap.HasProcessStarted, 300));

                    lTap.QueryForProcess(null);
                    Assert.True(lTap.HasProcessStarted);
                    Assert.True(lSlider.Enabled);
                    // The development tap's speed value starts at 0.
                    Assert.True(Game.Pump(() => Shown(lSlider) == "0.00"));
                    lTap.WriteData(SPEED, 2.5f);
                    Assert.True(Game.Pump(() => Shown(lSlider) == "2.50"));
                }
            });
        }
    }
}
