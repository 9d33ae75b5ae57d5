/*
 * Runs the game through GameDriver to check coin pickup: the magnet pull and its radius, W-Coins
 * doubling and its cap, and big coins that a level only has once they are bought.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace AMG.Tests
{
    public class CoinTests
    {
        [Fact]
        public void CoinsWithinTheMagnetRadiusArePulledInAndCounted()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.LoadLevel("Level01");
                Coin coin = driver.Find<Coin>();
                // Standing 25 units from one coin should pull it in within 30 frames, while a coin
                // more than 200 units away must stay.
                driver.Teleport(coin.Position + new Vector3(25, 0, 0));
                Coin farCoin = driver.Find<Coin>(c => Vector3.Distance(c.Position, coin.Position) > 200);

                driver.Step(30);

                Assert.False(coin.IsAlive);
                Assert.True(farCoin.IsAlive);
                Assert.Equal(1, driver.Game.Player.Coins);

                // At magnet level 10 the radius is 600.
                driver.Game.Player.MagnetLevel = 10;
                driver.LoadLevel("Level01");
                coin = driver.Find<Coin>();
                // Reloading gives a fresh set of coins; the far one is picked between 200 and 500
                // units off, beyond where the first check left a coin untouched yet inside the 600
                // radius, so only the stronger magnet can take it.
                farCoin = driver.Find<Coin>(c => Vector3.Distance(c.Position, coin.Position) > 200 &&
                    Vector3.Distance(c.Position, coin.Position) < 500);
                driver.Teleport(coin.Position);
                driver.Step(60);

                Assert.False(farCoin.IsAlive);
            }
        }

        [Fact]
        public void WCoinsDoubleTheValueUpToTheCap()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.Game.Player.ApplyItem(driver.Game.ShopItems.First(i => i.m_Name == "W-Coins"));

                driver.Game.Player.AddCoin(1);
                Assert.Equal(2, driver.Game.Player.Coins);

                driver.Game.Player.Coins = 9998;
                // Doubled, the 3 adds 6 to 9998; the test expects the total held at COIN_MAX
                // rather than going past it.
                driver.Game.Player.AddCoin(3);
                Assert.Equal(AvatarMazeGame.COIN_MAX, driver.Game.Player.Coins);
            }
        }

        [Fact]
        public void BigCoinsAppearOnlyOnceBought()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.LoadLevel("Level02");
                // Before the purchase Level02 has no big coins at all; after it, the same level is
                // reloaded and has at least one, worth 3 when picked up here.
                Assert.Empty(driver.Game.CurrentLevel.m_Objects.OfType<BigCoin>());

                driver.Game.Player.ApplyItem(driver.Game.ShopItems.First(i => i.m_Name == "Big Coins"));
                driver.LoadLevel("Level02");
                BigCoin bigCoin = driver.Find<BigCoin>();
                driver.Teleport(bigCoin.Position);
                driver.Step(30);

                Assert.False(bigCoin.IsAlive);
                Assert.Equal(3, driver.Game.Player.Coins);
            }
        }
    }
}
