/*
 * Loads every asset the tests name through a fresh ContentManager rooted at Content, then reads
 * each level file and loads the assets its lines name; the second test builds each level through
 * Level to check its terrain, stars and goal. Both walk the same list: Title, Credits and Level01
 * to Level20.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace AMG.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// Names under Textures; the loop below adds that folder prefix, and names with a slash sit
        /// in subfolders of it.
        /// </summary>
        static readonly string[] Textures =
        {
            "WillowLogo", "TitleScreen", "trialBlock", "toolTipFrame", "starInfoFrame", "starInfoFound",
            "starInfoNotFound", "black", "coin", "star", "pendant_purple", "pendant_yellow", "pendant_orange",
            "NeoUnlocked", "BlackLightUnlocked", "compass", "PurpleBarrier", "YellowBarrier", "OrangeBarrier",
            "water", "mallet", "distanceFade", "blueDoor", "redDoor", "yellowDoor", "blueKey", "redKey", "yellowKey",
            "Buttons/A", "Buttons/B", "Buttons/Y", "Buttons/RStick", "Shop Icons/Frame", "Shop Icons/FrameActive",
            "Shop Icons/Check", "Shop Icons/CoinSmall", "Shop Icons/QuestionMark", "Shop Icons/YellowSuit",
            "Shop Icons/RedSuit", "Shop Icons/EarthSuit", "Shop Icons/MembershipCard", "Shop Icons/WhiteSuit",
            "Shop Icons/MarbleSuit", "Shop Icons/EyeSuit", "Shop Icons/WCoins", "Shop Icons/SpeedBoost",
            "Shop Icons/BigCoins", "Shop Icons/ZoomOut", "Shop Icons/LavaBoots", "Shop Icons/RedKey",
            "Shop Icons/YellowKey", "Shop Icons/BlueKey", "Suits/shopFace", "Terrain/shopCounter",
            "Terrain/creditsWalls", "Terrain/creditsFloor"
        };
        /// <summary>
        /// Models sit at the content root, so these names load with no prefix.
        /// </summary>
        static readonly string[] Models =
        {
            "door", "sphere", "shopTable", "starWall", "compass", "key", "heart", "portal", "Barrier", "lava",
            "coin", "star", "bigCoin", "hammer", "creditsGround", "creditsGroundFader"
        };
        static readonly string[] Sounds =
        {
            "gameComplete", "Cash", "Zipper", "Tick", "Menu_Move", "BarrierDestroy", "Coin", "Shatter",
            "BrontyGrowl1", "BrontyGrowl2", "Bounce", "Key", "Unlock", "ExitReached", "Star", "Firework_Whistle_1",
            "Firework_Whistle_2", "Firework_Explode_1", "Firework_Explode_2", "Firework_Explode_3"
        };
        static readonly string[] Songs = { "titleMap", "credits", "bubbly", "darkMelody", "happy", "tech", "circusBox", "FinalStage" };
        static readonly string[] Fonts = { "Menu", "MenuDisabled", "HUD", "Shop", "ShopFontBig" };
        static readonly string[] Animations = { "Run", "PickUp", "Walk" };

        static IEnumerable<string> LevelNames()
        {
            yield return "Title";
            yield return "Credits";
            // The "00" format pads to two digits, so 1 gives Level01 and 20 gives Level20.
            for (int i = 1; i <= 20; i++)
                yield return "Level" + i.ToString("00");
        }

        [Fact]
        public void EveryAssetTheCodeAndTheLevelFilesNameLoads()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Its own ContentManager, so the Unload at the end frees what this test loaded.
                ContentManager content = new ContentManager(driver.Game.Services, "Content");
                foreach (string name in Textures) content.Load<Texture2D>("Textures/" + name);
                foreach (string name in Models) content.Load<Model>(name);
                foreach (string name in Sounds) content.Load<SoundEffect>("Audio/" + name);
                foreach (string name in Songs) content.Load<Song>("Audio/Music/" + name);
                foreach (string name in Fonts) content.Load<SpriteFont>("Fonts/" + name);
                foreach (string name in Animations) content.Load<CustomAvatarAnimationData>("Animations/" + name);
                content.Load<Effect>("Shaders/TexturesAndColors");

                foreach (string level in LevelNames())
                {
                    // Each LevelNN has three terrain maps, the plain one and the _1 and _2 styles;
                    // Title and Credits have only the plain one, and every map must carry a
                    // HeightMapInfo tag.
                    string[] styles = level.StartsWith("Level") ? new[] { "", "_1", "_2" } : new[] { "" };
                    foreach (string style in styles)
                        Assert.IsType<HeightMapInfo>(content.Load<Model>("TerrainMaps/" + level + style).Tag);

                    // The level files' own asset fields.
                    foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Content", "Levels", level + ".txt")))
                    {
                        // Each line splits on single spaces with the keyword in field 0; lines
                        // with other keywords load nothing unless they match the portal rule
                        // below.
                        string[] data = line.Split(' ');
                        switch (data[0])
                        {
                            case "BACKGROUND": content.Load<Texture2D>("Textures/" + data[1]); break;
                            case "DECO": content.Load<Model>(data[4]); content.Load<Texture2D>("Textures/" + data[5]); break;
                            case "BRONTY":
                            case "PRINCESS": content.Load<Model>(data[4]); content.Load<Texture2D>("Textures/" + data[5]); break;
                            // A TERRAIN line must name its own level, so a level file copied
                            // without updating it fails here.
                            case "TERRAIN": Assert.Equal(level, data[1]); break;
                        }
                        // Any four-field line whose last field names a level points at a portal
                        // texture named by what follows Level: Level05 loads Textures/Portals/05.
                        if (data.Length == 4 && data[3].StartsWith("Level"))
                            content.Load<Texture2D>("Textures/Portals/" + data[3].Substring(5));
                    }
                }

                // The boss model carries its own effect with the parameters Bronty sets.
                Effect boss = content.Load<Model>("bronty").Meshes[0].MeshParts[0].Effect;
                // Checks only that each name is found on the first mesh part's effect, not its
                // value.
                foreach (string parameter in new[] { "modelTexture", "TranslationAmount", "RotationAmount", "time",
                    "WorldViewProjection", "World", "eyePosition", "lightPosition", "ambientColor", "diffuseColor",
                    "specularColor", "specularPower" })
                    Assert.NotNull(boss.Parameters[parameter]);
                content.Unload();
            }
        }

        [Fact]
        public void EveryLevelFileLoadsThroughLevel()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.NewGame();
                foreach (string name in LevelNames())
                {
                    Level level;
                    // Builds each level straight from its stream rather than through LoadLevel,
                    // and disposes it before the next.
                    using (Stream stream = TitleContainer.OpenStream("Content/Levels/" + name + ".txt"))
                        level = new Level(driver.Game, driver.Game.Services, stream);

                    Assert.Equal(name, level.Name);
                    // The terrain model's Tag holds the HeightMapInfo the first test also checks.
                    HeightMapInfo heights = (HeightMapInfo)level.Terrain.Tag;
                    // Every terrain, Title and Credits included, must be at height 0 at the
                    // origin.
                    Assert.Equal(0, heights.GetHeight(Vector3.Zero));
                    if (name.StartsWith("Level"))
                    {
                        // Stars are numbered three per level across the game: Level04 gives first
                        // = 3 * 3 = 9, so its stars must be 9, 10 and 11, in that order in
                        // m_Objects.
                        int first = 3 * (int.Parse(name.Substring(5)) - 1);
                        Star[] stars = level.m_Objects.OfType<Star>().ToArray();
                        Assert.Equal(new[] { first, first + 1, first + 2 }, stars.Select(s => (int)typeof(Star)
                            .GetField("m_Index", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .GetValue(s)));
                        Assert.NotEqual(Vector3.Zero, level.GoalPosition);
                        // Level20 ends with the Princess instead of a Goal; every other level has
                        // a Goal and no Princess.
                        Assert.Equal(name == "Level20", level.m_Objects.OfType<Princess>().Any());
                        Assert.Equal(name != "Level20", level.m_Objects.OfType<Goal>().Any());
                    }
                    level.Dispose();
                }
            }
        }
    }
}
