using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AMG.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheGameLoadsItsContentAndWaitsForStartOnTheTitleScreen()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Seconds(6);
                driver.Draw();

                Assert.True(driver.Game.AwaitingStartPress);
                Assert.Equal("Title", driver.Game.CurrentLevel.Name);
                Assert.NotNull(driver.Game.m_HudFont);
            }
        }

        [Fact]
        public void StartSignsInThenPicksStorageAndOpensTheTitleMenu()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Seconds(6);
                driver.Press(Buttons.Start);
                Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.One]);
                Assert.True(driver.Game.AwaitingStartPress);

                driver.Press(Buttons.Start);
                driver.Until(() => !driver.Game.AwaitingStartPress);

                Assert.Equal(AvatarMazeGame.MenuState.Title, driver.Game.m_MenuState);
                Assert.NotNull(Global.SaveDevice);
            }
        }

        [Fact]
        public void TheLaunchersPadFollowsQAtTheTitle()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Game.Components.Add(new AMG.Launcher.StartFollowsKeyQ(driver.Game, driver.Pad));
                driver.Seconds(6);

                for (int i = 0; i < 2; i++)
                {
                    driver.Key('q', true);
                    driver.Step(2);
                    driver.Key('q', false);
                    driver.Step(2);
                }
                driver.Until(() => !driver.Game.AwaitingStartPress);

                Assert.Equal(AvatarMazeGame.MenuState.Title, driver.Game.m_MenuState);
            }
        }
    }
}
