/*
 * Drives the title and pause menus with virtual pad presses. The title tests cover New Game
 * resetting progress, Continue staying disabled without a save, and Quit saving before it exits.
 * The pause tests cover Resume, volume settings saved on Back, Exit Level with its confirm step
 * and lost coins, and Exit Game on the hub. Menu entries are picked by setting the menu's cursor
 * and pressing A. Save contents are checked by reading the save file's lines back.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AMG.Tests
{
    public class TitleMenuTests
    {
        [Fact]
        public void NewGameResetsProgressAndEntersTheHub()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToTitleMenu();
                // Progress is set by hand before New Game so that its reset can be seen.
                driver.Game.StarsCleared[4] = true;
                driver.Game.m_LastCoinCount = 80;

                driver.ChooseFromTitle(0);

                Assert.Equal("Title", driver.Game.CurrentLevel.Name);
                Assert.Equal(0, driver.Game.Player.Coins);
                Assert.False(driver.Game.StarsCleared[4]);
                // A new game starts on the hub at the origin.
                Assert.Equal(Vector3.Zero, driver.Game.Player.Position);
            }
        }

        [Fact]
        public void ContinueIsDisabledWithoutASave()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToTitleMenu();
                Menu menu = driver.Menu(AvatarMazeGame.MenuState.Title);

                Assert.False(menu.m_Entries[1].Enabled);
                // The cursor starts on New Game.
                Assert.Equal(0, menu.m_CurActive);
                // Moving down from New Game skips the disabled Continue.
                driver.Press(Buttons.DPadDown);
                Assert.Equal(2, menu.m_CurActive);
            }
        }

        [Fact]
        public void QuitGameSavesAndExits()
        {
            using (GameDriver driver = new GameDriver())
            {
                // A first save, made on leaving the shop, lets the title menu load it.
                driver.NewGame();
                // Leaving the shop with B after entering it with 42 coins writes the first save.
                driver.EnterShop(42, 0);
                driver.Press(Buttons.B);
                // Reading the save back here lets the write finish before leaving the game resets
                // its fields.
                driver.SaveLines();
                // Pause entry 2 on the hub leaves for the title screen.
                driver.OpenPause(2);
                driver.Until(() => driver.Game.AwaitingStartPress);
                driver.ToTitleMenu();
                Assert.True(driver.Menu(AvatarMazeGame.MenuState.Title).m_Entries[1].Enabled);

                // The sound volume is changed after the first save, so the quit save must pick up
                // the new value.
                driver.Set("m_SFXVolume", 0.25f);
                driver.Menu(AvatarMazeGame.MenuState.Title).m_CurActive = 2;
                driver.Press(Buttons.A);

                string[] lines = driver.SaveLines();
                // The first line holds coins and the fifth holds the sound volume.
                Assert.Equal("42", lines[0]);
                Assert.Equal("0.25", lines[4]);
                // This reads the private flag MonoGame's Game sets when the game is told to exit.
                Assert.True((bool)typeof(Game).GetField("_shouldExit",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(driver.Game));
            }
        }
    }

    public class PauseMenuTests
    {
        [Fact]
        public void ResumeClosesThePauseMenu()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                // Entry 0 is Resume.
                driver.OpenPause(0);

                Assert.Equal(AvatarMazeGame.MenuState.None, driver.Game.m_MenuState);
            }
        }

        [Fact]
        public void SettingsChangeTheVolumesAndSaveOnBack()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.OpenPause(1);
                Assert.Equal(AvatarMazeGame.MenuState.Settings, driver.Game.m_MenuState);

                // Right raises the first entry, Sound, by one step. Down moves to the next entry
                // and Left lowers it by one step.
                driver.Press(Buttons.DPadRight);
                driver.Seconds(0.2f);
                driver.Press(Buttons.DPadDown);
                driver.Seconds(0.2f);
                driver.Press(Buttons.DPadLeft);
                driver.Press(Buttons.B);

                Assert.Equal(AvatarMazeGame.MenuState.Pause, driver.Game.m_MenuState);
                string[] lines = driver.SaveLines();
                // The fifth line is the sound volume and the sixth the music volume. Each moved
                // one step, ending at 0.55 and 0.45.
                Assert.Equal("0.55", lines[4]);
                Assert.Equal("0.45", lines[5]);
                // The Sound entry's text shows the new volume as a bar.
                Assert.StartsWith("Sound Volume   IIIIIIIIIII.", driver.Menu(AvatarMazeGame.MenuState.Settings).m_Entries[0].m_String);
            }
        }

        [Fact]
        public void ExitLevelAsksFirstAndDropsTheLevelsCoins()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                // m_LastCoinCount is the count the player had before the level; the 25 earned
                // inside it should be dropped.
                driver.Game.m_LastCoinCount = 10;
                driver.LoadLevel("Level01");
                driver.Game.Player.Coins = 25;

                driver.OpenPause(2);
                Assert.Equal(AvatarMazeGame.MenuState.ExitConfirm, driver.Game.m_MenuState);
                // The cursor starts on Cancel, which goes back to the pause menu.
                Assert.Equal(1, driver.Menu(AvatarMazeGame.MenuState.ExitConfirm).m_CurActive);
                driver.Draw();
                driver.Press(Buttons.A);
                Assert.Equal(AvatarMazeGame.MenuState.Pause, driver.Game.m_MenuState);

                // The cursor still rests on entry 2, so A opens the confirm box again.
                driver.Press(Buttons.A);
                driver.Menu(AvatarMazeGame.MenuState.ExitConfirm).m_CurActive = 0;
                driver.Press(Buttons.A);
                driver.UntilPlayable("Title");

                // Confirming the exit returns the coin count to the 10 held before the level.
                Assert.Equal(10, driver.Game.Player.Coins);
            }
        }

        [Fact]
        public void ExitGameOnTheHubReturnsToTheTitleScreen()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                driver.OpenPause(2);
                driver.Until(() => driver.Game.AwaitingStartPress);

                Assert.Equal("Title", driver.Game.CurrentLevel.Name);
                // Leaving from the hub also lets go of the save device.
                Assert.Null(Global.SaveDevice);
            }
        }
    }
}
