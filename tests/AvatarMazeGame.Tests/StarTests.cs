/*
 * Loads Level01, moves the player onto one of its three stars and checks the pickup effects, the
 * save data, and that reloading leaves the picked star out.
 */
using System.Linq;
using Xunit;

namespace AMG.Tests
{
    public class StarTests
    {
        [Fact]
        public void APickedUpStarIsClearedSavedAndNotCreatedAgain()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.LoadLevel("Level01");
                Assert.Equal(3, driver.Game.CurrentLevel.m_Objects.OfType<Star>().Count());
                Star star = driver.Find<Star>();
                // Waiting for the music fade to end keeps the level-load fade from masking the
                // volume target the pickup sets.
                driver.Until(() => driver.Get<float>("m_CurMusicFadeTime") <= 0);

                driver.Teleport(star.Position);
                driver.Step();

                // The music ducks to a quarter of the user's volume.
                Assert.Equal(driver.Get<float>("m_MusicVolume") * 0.25f, driver.Get<float>("m_FadeVolTo"), 3);

                Assert.False(star.IsAlive);
                Assert.True(driver.Game.StarsCleared[0]);
                // The pickup also starts a pause in movement.
                Assert.True(driver.Get<float>("m_CurMovePauseTimer") > 0);
                Assert.StartsWith("True|False|", driver.SaveLines()[3]);

                driver.LoadLevel("Level01");
                Assert.Equal(2, driver.Game.CurrentLevel.m_Objects.OfType<Star>().Count());
                Assert.DoesNotContain(driver.Game.CurrentLevel.m_Objects.OfType<Star>(), s => s.Position == star.Position);
            }
        }
    }
}
