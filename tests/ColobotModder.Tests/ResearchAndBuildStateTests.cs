using System.Windows.Forms;
using Xunit;

namespace ColobotModder.Tests
{
    public class ResearchAndBuildStateTests
    {
        /// <summary>
        /// Matches on the toggle count as well as the name, because "Defense tower" appears both as
        /// a building (2 toggles) and as a research item (3 toggles). Every child control of the
        /// panel is cast to a button.
        /// </summary>
        private static TristateImageButton Button(Control aPanel, string aName, int aMaximumToggles)
        {
            foreach (TristateImageButton lButton in aPanel.Controls)
            {
                if (lButton.ToolTip == aName && lButton.Maximum_Toggles == aMaximumToggles)
                    return lButton;
            }
            return null;
        }

        [Fact]
        public void ShowsTheGamesWordsAndWritesTheClickedBit()
        {
            Game.OnOwnThread(() =>
            {
                // Building Derrick enabled; research Winged bots enabled and done, Phazer done only.
                using (Game lGame = new Game("1.0 0x2 0x2 0x82"))
                using (MainForm lForm = new MainForm())
                {
                    lForm.Show();
                    Control lPanel = lForm.Controls["mResearchAndBuildState"];
                    TristateImageButton lDerrick = Button(lPanel, "Derrick", 2);
                    TristateImageButton lWingedBots = Button(lPanel, "Winged bots", 3);
                    // Waits for the first sync; once Derrick has its state, the other buttons have
                    // theirs too.
                    Assert.True(Game.Pump(() => lDerrick.State == TristateImageButton.BUTTON_PHASE.SECOND));
                    Assert.Equal(TristateImageButton.BUTTON_PHASE.FIRST, Button(lPanel, "Bot factory", 2).State);
                    Assert.Equal(TristateImageButton.BUTTON_PHASE.THIRD, lWingedBots.State);
                    // Phazer is set in research_complete (0x80) but not in research_enabled, which
                    // is the invalid combination.
                    Assert.Equal(TristateImageButton.BUTTON_PHASE.INVALID, Button(lPanel, "Phazer", 3).State);
                    Assert.Equal(TristateImageButton.BUTTON_PHASE.FIRST, Button(lPanel, "Defense tower", 3).State);

                    // Flag is bit 17; Derrick is cleared; Tracked bots becomes enabled, not done.
                    Button(lPanel, "Flag", 2).OnClick(null, System.EventArgs.Empty);
                    Assert.True(Game.Pump(() => lGame.LastLine.Contains("build=0x00020002")));
                    lDerrick.OnClick(null, System.EventArgs.Empty);
                    Assert.True(Game.Pump(() => lGame.LastLine.Contains("build=0x00020000")));
                    Button(lPanel, "Tracked bots", 3).OnClick(null, System.EventArgs.Empty);
                    // Tracked bots is bit 0, so research_enabled becomes 0x2 | 0x1 = 0x3. Its
                    // complete bit was already clear, so research_complete stays 0x82.
                    Assert.True(Game.Pump(() => lGame.LastLine.EndsWith("research_enabled=0x00000003 research_complete=0x00000082")));

                    // Researched cycles back to Off: both of its bits are cleared.
                    lWingedBots.OnClick(null, System.EventArgs.Empty);
                    // research_enabled becomes 0x3 & ~0x2 = 0x1, and research_complete becomes
                    // 0x82 & ~0x2 = 0x80.
                    Assert.True(Game.Pump(() => lGame.LastLine.EndsWith("research_enabled=0x00000001 research_complete=0x00000080")));
                }
            });
        }
    }
}
