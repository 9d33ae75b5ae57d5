/*
 * Tests saving and loading across two GameDriver instances that share one save folder, as a
 * restart would. Progress, coins, bought items, volumes, camera zoom and the visual style written
 * by the first game must come back through Continue in the second. A save that is cut short or
 * holds a non-number coin line shows an error and disables Continue, and it keeps the values read
 * before the bad line.
 */
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AMG.Tests
{
    public class SaveTests
    {
        [Fact]
        public void ASavedGameComesBackWithContinue()
        {
            // saveDir outlives the first driver so the second can read the same folder.
            string saveDir;
            using (GameDriver driver = new GameDriver())
            {
                saveDir = driver.SaveDir;
                driver.NewGame();
                driver.Game.ClearStar(7);
                driver.Call("SetLevelCleared", "Level03");
                driver.Set("m_MusicVolume", 0.3f);
                // This enters the shop with 450 coins on item 0, buys it with A and leaves with B,
                // which saves. The reload finds 250 coins, so item 0 costs 200.
                driver.EnterShop(450, 0);
                driver.Press(Buttons.A);
                driver.Press(Buttons.B);
                // The save is written on a worker thread that reads the game's fields when it
                // runs; in play a second passes before the title screen resets them.
                driver.SaveLines();
                driver.OpenPause(2);
                driver.Until(() => driver.Game.AwaitingStartPress);
                driver.ToTitleMenu();
                // Title entry 2 quits, saving once more.
                driver.Menu(AvatarMazeGame.MenuState.Title).m_CurActive = 2;
                driver.Press(Buttons.A);
            }

            using (GameDriver driver = new GameDriver(saveDir))
            {
                driver.ToTitleMenu();
                Menu menu = driver.Menu(AvatarMazeGame.MenuState.Title);
                // When a save exists the cursor starts on Continue.
                Assert.Equal(1, menu.m_CurActive);

                driver.ChooseFromTitle(1);

                Assert.Equal(250, driver.Game.Player.Coins);
                Assert.True(driver.Game.Player.UnlockedItem("Yellow Suit"));
                Assert.True(driver.Game.StarsCleared[7]);
                Assert.True(driver.Game.IsLevelCleared("Level03"));
                Assert.Equal(0.3f, driver.Get<float>("m_MusicVolume"));
            }
        }

        [Fact]
        public void ContinueGlidesTheCameraToTheSavedZoom()
        {
            string saveDir;
            using (GameDriver driver = new GameDriver())
            {
                saveDir = driver.SaveDir;
                driver.NewGame();
                // Zoom Out at level 3 lets the right stick zoom the camera out as far as 0.3.
                driver.Game.ZoomLevel = 3;
                // Holding the right stick at Y -1 for a second zooms out to the limit.
                driver.Pad.SetAxis(AMG.Stubs.VirtualGamePad.Axis.RightStickY, -1);
                driver.Seconds(1);
                driver.Pad.SetAxis(AMG.Stubs.VirtualGamePad.Axis.RightStickY, 0);
                driver.EnterShop(0, 0);
                driver.Press(Buttons.B);
                // Reading the save back lets the shop's save finish before the driver is disposed.
                driver.SaveLines();
            }

            using (GameDriver driver = new GameDriver(saveDir))
            {
                driver.ToTitleMenu();
                driver.ChooseFromTitle(1);

                // m_CamT is static, so it is read with a null instance. The zoom is compared to
                // two decimal places.
                FieldInfo zoom = typeof(AvatarMazeGame).GetField("m_CamT", BindingFlags.NonPublic | BindingFlags.Static);
                Assert.Equal(0.3f, (float)zoom.GetValue(null), 2);
            }
        }

        [Fact]
        public void ACutShortSaveShowsTheErrorAndDisablesContinue()
        {
            using (GameDriver driver = new GameDriver())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(driver.SaveFile));
                // The file holds only three lines: coins, cleared levels and one more.
                File.WriteAllLines(driver.SaveFile, new[] { "120", "|Level01|", "False|" });

                string printed = GameDriver.Printed(() => driver.ToTitleMenu());

                Assert.Contains("Save Data Error", printed);
                Assert.False(driver.Menu(AvatarMazeGame.MenuState.Title).m_Entries[1].Enabled);
                // The lines read before the cut keep their values.
                Assert.Equal(120, driver.Game.Player.Coins);

                // A save whose coin line is not a number is reported the same way.
                driver.Press(Buttons.B);
                // A coin line that is not a number fails at the first line.
                File.WriteAllLines(driver.SaveFile, new[] { "many" });
                printed = GameDriver.Printed(() => driver.ToTitleMenu());

                Assert.Contains("Save Data Error", printed);
                Assert.False(driver.Menu(AvatarMazeGame.MenuState.Title).m_Entries[1].Enabled);
            }
        }
    }

    public class StyleTests
    {
        [Fact]
        public void AStyleChosenInTheShopIsKeptAfterSavingAndLoading()
        {
            string saveDir;
            using (GameDriver driver = new GameDriver())
            {
                saveDir = driver.SaveDir;
                driver.NewGame();
                // Neo is unlocked by hand so that shop item 13 can pick it.
                driver.Set("m_StyleUnlocked_Neo", true);
                driver.EnterShop(0, 13);
                driver.Press(Buttons.A);
                Assert.Equal(AvatarMazeGame.VisualStyle.Neo, AvatarMazeGame.CurrentVisualStyle);
                driver.Press(Buttons.B);
                driver.SaveLines();
            }

            using (GameDriver driver = new GameDriver(saveDir))
            {
                driver.ToTitleMenu();
                driver.ChooseFromTitle(1);
                driver.LoadLevel("Level01");

                Assert.Equal(AvatarMazeGame.VisualStyle.Neo, AvatarMazeGame.CurrentVisualStyle);
                // In the Neo style, Level01 loads its "_1" terrain model. ContentManager returns
                // the cached instance for the same asset name, so the two are the same object.
                Assert.Same(driver.Game.CurrentLevel.Content.Load<Microsoft.Xna.Framework.Graphics.Model>("TerrainMaps/Level01_1"),
                    driver.Game.CurrentLevel.Terrain);
                // The Neo style also uses the third bloom preset.
                Assert.Same(BloomPostprocess.BloomSettings.PresetSettings[2],
                    driver.Get<BloomPostprocess.BloomComponent>("bloom").Settings);
            }
        }
    }
}
