/*
 * Follows the game's ending and its parts. The first test goes from the last level through the
 * ending sequence, the credits and an unlock notice, then back to the title. The others drive
 * MazeCredits and a Firework directly, passing hand-built GameTime values instead of stepping the
 * whole game.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AMG.Tests
{
    public class CreditsTests
    {
        [Fact]
        public void TheFinalLevelLeadsThroughTheEndingAndCreditsBackToTheTitle()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.LoadLevel("Level20");
                driver.Draw();
                // Teleporting onto the level's first Hammer and stepping two frames lets the
                // player pick it up.
                Hammer hammer = driver.Find<Hammer>();
                driver.Teleport(hammer.Position);
                driver.Step(2);
                Assert.Same(hammer, driver.Game.Player.HeldItem);

                // Bronty stands across the corridor; carrying the hammer breaks it.
                driver.Teleport(new Vector3(0, 0, -200));
                // A stick Y of 1 walks toward -Z, from Z -200 across the corridor.
                driver.Walk(0, 1, 1);
                driver.Until(() => driver.Game.m_IsEndingSequence);
                // The credits get 30 seconds to start, more than Until's default of 20.
                driver.Until(() => driver.Game.IsCredits, 30);
                driver.Seconds(3);
                driver.Draw();

                // The notice appears once the credits run out; up to 60 seconds are allowed for
                // that.
                driver.Until(() => driver.Game.IsNotifying, 60);
                driver.Seconds(0.5f);
                driver.Draw();
                // A dismisses the notice and the game waits for Start again; finishing the game
                // has unlocked the Neo style.
                driver.Press(Buttons.A);
                driver.Until(() => driver.Game.AwaitingStartPress);
                Assert.True(driver.Get<bool>("m_StyleUnlocked_Neo"));
            }
        }

        [Fact]
        public void TheCreditsReturnOnceTheLastLineHasPassed()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Step();
                MazeCredits credits = new MazeCredits(driver.Game, driver.Game.m_HudFont);

                // Elapsed is 5 s per update; after this one the credits have not reached their
                // end.
                credits.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(5)));
                Assert.False(driver.Game.IsNotifying);

                // Another 60 s brings the total to 65 s, past the last line, so the credits raise
                // the notice.
                credits.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(60)));
                Assert.True(driver.Game.IsNotifying);

                // Once the flag is cleared by hand, further credit updates do not raise it again.
                driver.Set("IsNotifyingUnlockables", false);
                credits.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(60)));
                Assert.False(driver.Game.IsNotifying);
            }
        }

        [Fact]
        public void AFireworkRisesBurstsAndAsksToBeRemoved()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Step();
                SoundEffect sound = driver.Game.Content.Load<SoundEffect>("Audio/Firework_Whistle_1");
                // Random(1) is seeded, so the firework's flight repeats on every run.
                Firework firework = new Firework(driver.Game, new Vector3(0, -50, -200), new Random(1), sound, sound);
                FieldInfo hasBurst = typeof(Firework).GetField("m_HasBurst", BindingFlags.NonPublic | BindingFlags.Instance);
                GameTime frame = new GameTime(TimeSpan.Zero, GameDriver.Frame);

                bool remove = false;
                int framesToBurst = 0, framesToRemove = 0;
                // The 600-frame cap, which is 10 s at 60 frames per second, ends the loop if the
                // firework never bursts.
                while (!(bool)hasBurst.GetValue(firework) && framesToBurst < 600)
                {
                    firework.Update(frame, out remove);
                    Assert.False(remove);
                    framesToBurst++;
                }
                firework.Draw();
                while (!remove && framesToRemove < 600)
                {
                    firework.Update(frame, out remove);
                    framesToRemove++;
                }
                firework.Destroy();

                // Both rising and fading must take between 1 and 2 seconds at 60 frames per
                // second.
                Assert.InRange(framesToBurst, 60, 120);
                Assert.InRange(framesToRemove, 60, 120);
            }
        }
    }
}
