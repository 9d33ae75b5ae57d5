/*
 * Tests the hub portals. Walking into an uncleared portal loads its level with the player at the
 * origin. Standing on a cleared portal stays on the hub and shows its star count until A is
 * pressed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AMG.Tests
{
    public class PortalTests
    {
        [Fact]
        public void WalkingIntoAnUnclearedPortalLoadsItsLevel()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                Portal portal = driver.Find<Portal>(p => p.Tag == "Level01");
                // Starting 60 units +Z of the portal, a stick Y of 1 walks into it.
                driver.Teleport(portal.Position + new Vector3(0, 0, 60));

                driver.Walk(0, 1, 1);

                driver.UntilPlayable("Level01");
                Assert.Equal(Vector3.Zero, driver.Game.Player.Position);
            }
        }

        [Fact]
        public void AClearedPortalShowsItsStarsAndWaitsForA()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                // Level01 is marked cleared and one star is set, so its portal shows 1 of 3.
                driver.Call("SetLevelCleared", "Level01");
                driver.Game.StarsCleared[1] = true;
                driver.LoadLevel("Title");
                Portal portal = driver.Find<Portal>(p => p.Tag == "Level01");

                driver.Teleport(portal.Position);
                // Thirty frames on the portal still leave the game on the hub.
                driver.Step(30);
                Assert.Equal("Title", driver.Game.CurrentLevel.Name);
                Assert.Equal(3, driver.Game.m_StarInfoNumPossible);
                Assert.Equal(1, driver.Game.m_StarInfoNumFound);
                driver.Draw();

                driver.Press(Buttons.A);
                driver.UntilPlayable("Level01");
            }
        }
    }
}
