/*
 * Drives the game from launch: content loads during six simulated seconds onto the title level,
 * the first Start press signs in player one, and the second picks storage and opens the title
 * menu.
 */
using System.Linq;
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
            }
        }

        [Fact]
        public void StartSignsInThenPicksStorageAndOpensTheTitleMenu()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Seconds(6);
                // Signing in alone does not end the wait for Start.
                driver.Press(Buttons.Start);
                Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.One]);
                Assert.True(driver.Game.AwaitingStartPress);

                driver.Press(Buttons.Start);
                // The wait ends only after further updates, so the test steps until it does.
                driver.Until(() => !driver.Game.AwaitingStartPress);

                Assert.Equal(AvatarMazeGame.MenuState.Title, driver.Game.m_MenuState);
                Assert.NotNull(Global.SaveDevice);

                // Backing out to Start and picking storage again leaves one save device running.
                driver.Step();
                driver.Press(Buttons.B);
                Assert.True(driver.Game.AwaitingStartPress);
                driver.ToTitleMenu();
                // After backing out with B and going through storage selection again, the game
                // holds exactly one SaveDevice component, not one per selection.
                Assert.Single(driver.Game.Components.OfType<EasyStorage.SaveDevice>());
            }
        }
    }
}
