using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace AMG.Tests
{
    public class CoinTests
    {
        [Fact]
        public void ACoinNearTheAvatarIsPulledInAndCounted()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.LoadLevel("Level01");
                Coin coin = driver.Find<Coin>();
                driver.Teleport(coin.Position + new Vector3(25, 0, 0));

                driver.Step(30);

                Assert.False(coin.IsAlive);
                Assert.Equal(1, driver.Game.Player.Coins);
            }
        }

        [Fact]
        public void TheMagnetReachesFurtherAtHigherLevels()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.Game.Player.MagnetLevel = 10;
                driver.LoadLevel("Level01");
                Coin coin = driver.Find<Coin>();
                driver.Teleport(coin.Position + new Vector3(0, 0, 280));

                driver.Step(60);

                Assert.False(coin.IsAlive);
                Assert.Equal(600, driver.Game.Player.MagnetRadius);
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
