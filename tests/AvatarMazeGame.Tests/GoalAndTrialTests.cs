/*
 * Tests the level goal and the trial-mode block. Reaching a goal clears the level, keeps the coins
 * held at that moment, returns to the hub and saves. In trial mode a block in the hub turns the
 * player back and prints a purchase prompt. With trial mode off, both the block and the title
 * menu's Purchase entry are gone.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace AMG.Tests
{
    public class GoalTests
    {
        [Fact]
        public void TheGoalClearsTheLevelKeepsItsCoinsAndReturnsToTheHub()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.Game.Player.Coins = 5;
                driver.LoadLevel("Level01");
                // Coins change inside the level, so the check below shows the goal keeps the
                // level's 12 rather than the hub's 5.
                driver.Game.Player.Coins = 12;

                driver.Teleport(driver.Find<Goal>().Position);
                driver.UntilPlayable("Title");

                Assert.True(driver.Game.IsLevelCleared("Level01"));
                Assert.Equal(12, driver.Game.Player.Coins);
                // The second save line lists cleared levels between bars.
                Assert.Equal("|Level01|", driver.SaveLines()[1]);
            }
        }
    }

    public class TrialTests
    {
        // The only way to the back hall passes through the trial block.
        static readonly Vector3 BeforeTheBlock = new Vector3(408, 0, 170);

        [Fact]
        public void TheTrialBlockBouncesAndOffersThePurchase()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                // In trial mode the title menu has a fourth entry, Purchase.
                Assert.Equal(" Purchase", driver.Menu(AvatarMazeGame.MenuState.Title).m_Entries[3].m_String);
                driver.Teleport(BeforeTheBlock);

                // A stick Y of -1 walks toward +Z, into the block.
                string printed = GameDriver.Printed(() => driver.Walk(0, -1, 1));

                // Staying below Z 209 shows the block pushed the player back.
                Assert.True(driver.Game.Player.Position.Z < 209);
                Assert.Contains("Trial Mode", printed);
            }
        }

        [Fact]
        public void OnceBoughtTheBlockAndThePurchaseEntryAreGone()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToTitleMenu();
                // Turning trial mode off on the title screen, then two steps, leaves the menu with
                // three entries.
                Guide.SetTrialModeForTests(false);
                driver.Step(2);
                Assert.Equal(3, driver.Menu(AvatarMazeGame.MenuState.Title).m_Entries.Count);

                driver.ChooseFromTitle(0);
                driver.Teleport(BeforeTheBlock);
                driver.Walk(0, -1, 1);
                // Getting past Z 260 shows the player walked through where the block stood.
                Assert.True(driver.Game.Player.Position.Z > 260);
            }
        }
    }
}
