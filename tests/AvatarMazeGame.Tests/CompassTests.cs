/*
 * Checks through PlayerBall's private compass flags that bought compasses show only while Y is
 * held, and only once a maze level is loaded.
 */
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AMG.Tests
{
    public class CompassTests
    {
        /// <summary>
        /// Reads the private flag by its name, so renaming m_ShouldDrawHeartCompass or
        /// m_ShouldDrawStarCompass breaks this test.
        /// </summary>
        static bool Shown(GameDriver driver, string compass)
        {
            return (bool)typeof(PlayerBall).GetField("m_ShouldDraw" + compass + "Compass",
                BindingFlags.NonPublic | BindingFlags.Instance).GetValue(driver.Game.Player);
        }

        [Fact]
        public void BoughtCompassesShowWhileYIsHeldInAMazeOnly()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.EnterShop(400, 0);
                driver.Press(Buttons.A);
                driver.Set("m_CurItem", 2);
                driver.Press(Buttons.A);
                driver.Press(Buttons.B);

                driver.Pad.SetButton(Buttons.Y, true);
                driver.Step(2);
                // Y is already held here, yet after the shop steps neither flag is set until
                // Level02 is loaded.
                Assert.False(Shown(driver, "Heart"));
                Assert.False(Shown(driver, "Star"));

                driver.LoadLevel("Level02");
                driver.Step(2);
                Assert.True(Shown(driver, "Heart"));
                Assert.True(Shown(driver, "Star"));
                // Draws one frame with both flags on, so the compass drawing path runs too.
                driver.Draw();

                driver.Pad.SetButton(Buttons.Y, false);
                driver.Step(2);
                Assert.False(Shown(driver, "Heart"));
            }
        }
    }
}
