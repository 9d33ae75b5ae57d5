/*
 * Exercises the shop through a driver that starts a new game, enters the shop with a coin balance
 * and a selected item, and presses controller buttons. Assertions read the player, the shop item
 * list, private fields by name such as the shop speech, and the saved lines.
 */
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AMG.Tests
{
    public class ShopTests
    {
        [Fact]
        public void BuyingNeedsEnoughCoins()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.EnterShop(100, 0);
                driver.Draw();

                driver.Press(Buttons.A);
                // With only 100 coins the first press fails and the item stays locked.
                Assert.False(driver.Game.Player.UnlockedItem("Yellow Suit"));
                Assert.StartsWith("Sorry, you don't have enough money", driver.Get<string>("m_ShopSpeech"));

                driver.Game.Player.Coins = 250;
                driver.Press(Buttons.A);
                Assert.True(driver.Game.Player.UnlockedItem("Yellow Suit"));
                // The item costs 200, so 250 minus 200 leaves 50.
                Assert.Equal(50, driver.Game.Player.Coins);

                driver.Press(Buttons.B);
                Assert.Equal(AvatarMazeGame.MenuState.None, driver.Game.m_MenuState);
                // Pressing B leaves the shop and saves, and the first save line holds the coin
                // balance.
                Assert.Equal("50", driver.SaveLines()[0]);
            }
        }

        [Fact]
        public void TheMembershipCardTakesAQuarterOffEveryPrice()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.EnterShop(1000, 3);

                driver.Press(Buttons.A);

                // Buying item 3 cost 250 coins (1000 minus 750), and afterwards item 0, which cost
                // 200 above, is priced 150, a quarter off.
                Assert.Equal(750, driver.Game.Player.Coins);
                Assert.Equal(150, driver.Game.ShopItems[0].Price);
                Assert.Equal(187, driver.Game.ShopItems[9].Price);
            }
        }

        [Fact]
        public void LeveledItemsRiseToLevelTen()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.EnterShop(20000, 8);
                ShopItem speedBoost = driver.Game.ShopItems[8];

                for (int level = 2; level <= 10; level++)
                {
                    driver.Press(Buttons.A);
                    Assert.Equal(level, driver.Game.Player.SpeedBoostLevel);
                }
                // Nine presses take the level through 2 to 10 for 11410 coins in total.
                Assert.Equal(20000 - 11410, driver.Game.Player.Coins);
                Assert.True(speedBoost.m_Purchased);

                // A further press at the top level changes neither the level nor the coins.
                driver.Press(Buttons.A);
                Assert.Equal(10, driver.Game.Player.SpeedBoostLevel);
                Assert.Equal(20000 - 11410, driver.Game.Player.Coins);
                Assert.StartsWith("Looks like you already own the highest level", driver.Get<string>("m_ShopSpeech"));
            }
        }

        [Fact]
        public void ALockedStyleIsNotSwitchedTo()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.EnterShop(0, 13);

                // With no coins and a locked style selected, the press leaves the static visual
                // style at Normal.
                driver.Press(Buttons.A);

                Assert.Equal(AvatarMazeGame.VisualStyle.Normal, AvatarMazeGame.CurrentVisualStyle);
                Assert.StartsWith("Sorry, that item is not available yet", driver.Get<string>("m_ShopSpeech"));
            }
        }
    }
}
