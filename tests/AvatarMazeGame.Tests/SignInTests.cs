/*
 * Signs the first player out mid-game and checks that the game prints a notice and drops back to
 * the title level to wait for Start.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace AMG.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SigningOutDuringPlayReturnsToTheTitleScreen()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();

                // Printed captures the console output written while the action runs.
                string printed = GameDriver.Printed(() =>
                {
                    SignedInGamer.SignOut(PlayerIndex.One);
                    driver.Until(() => driver.Game.AwaitingStartPress);
                });

                Assert.Contains("Profile Signed Out", printed);
                Assert.Equal("Title", driver.Game.CurrentLevel.Name);
            }
        }
    }
}
