using System.Windows.Forms;
using Xunit;

namespace ColobotModder.Tests
{
    public class MainFormTests
    {
        private static string Status(MainForm aForm)
        {
            // The status text is read from the first panel of the status bar, which is found by
            // control name.
            return ((StatusBar)aForm.Controls["mStatusBar"]).Panels[0].Text;
        }

        [Fact]
        public void StartsDisconnectedAndExitCloses()
        {
            Game.OnOwnThread(() =>
            {
                using (MainForm lForm = new MainForm())
                {
                    lForm.Show();
                    Assert.Equal("Colobot Modder", lForm.Text);
                    Assert.Equal("Not Connected to Colobot.", Status(lForm));
                    Assert.False(lForm.Controls["mResearchAndBuildState"].Enabled);
                    // With no game running, the status must stay at "Not Connected" for the whole
                    // 500 ms.
                    Assert.False(Game.Pump(() => Status(lForm) != "Not Connected to Colobot.", 500));

                    MenuItem lFile = lForm.Menu.MenuItems[0];
                    Assert.Equal("File", lFile.Text);
                    // The first item of the File menu is expected to close the form, which
                    // disposes it.
                    lFile.MenuItems[0].PerformClick();
                    Assert.True(lForm.IsDisposed);
                }
            });
        }

        [Fact]
        public void ConnectsToTheGameAgainAfterItExits()
        {
            Game.OnOwnThread(() =>
            {
                using (MainForm lForm = new MainForm())
                {
                    lForm.Show();
                    using (Game lGame = new Game(""))
                    {
                        Assert.True(Game.Pump(() => Status(lForm) == "Connected to Colobot."));
                        Assert.True(lForm.Controls["mResearchAndBuildState"].Enabled);
                        // Killing the game must both reset the status and disable the research and
                        // build panel.
                        lGame.Process.Kill();
                        Assert.True(Game.Pump(() => Status(lForm) == "Not Connected to Colobot."));
                        Assert.False(lForm.Controls["mResearchAndBuildState"].Enabled);
                    }
                    using (Game lGame = new Game(""))
                    {
                        Assert.True(Game.Pump(() => Status(lForm) == "Connected to Colobot."));
                    }
                }
            });
        }

        [Fact]
        public void DoesNotConnectWhileTwoGamesRun()
        {
            Game.OnOwnThread(() =>
            {
                using (Game lFirst = new Game(""))
                using (Game lSecond = new Game(""))
                using (MainForm lForm = new MainForm())
                {
                    lForm.Show();
                    // While two processes run, no connection may be made within 1 s. Once one of
                    // them has exited, the form must connect to the other.
                    Assert.False(Game.Pump(() => Status(lForm) == "Connected to Colobot.", 1000));
                    lSecond.Process.Kill();
                    lSecond.Process.WaitForExit();
                    Assert.True(Game.Pump(() => Status(lForm) == "Connected to Colobot."));
                }
            });
        }
    }
}
