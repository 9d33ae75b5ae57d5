/*
 * Builds one maze level from a line-based text description and owns everything created for it. The
 * constructor reads the stream one line at a time and picks a case by the first space-separated
 * word. Each case loads the models, textures and sounds it needs through a ContentManager that
 * belongs to this level, then appends the built object to m_Objects; stars are also kept in
 * m_Stars for StarPosition. Update then passes each frame to every object in file order. Dispose
 * destroys the objects and unloads the level's content.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace AMG
{
    /// <summary>
    /// A maze level
    /// </summary>
    public class Level : IDisposable
    {
        // Physical structure of the level.

        private ContentManager content;
        /// <summary>
        /// Set by a BACKGROUND line. It stays null when the file has none, and a later BACKGROUND
        /// line replaces an earlier one.
        /// </summary>
        public Texture2D BackgroundImage;
        public AvatarMazeGame m_Game;

        /// <summary>
        /// Gets the content manager for this level
        /// </summary>
        public ContentManager Content
        {
            get { return content; }
        }

        /// <summary>
        /// Gets an active star position in world space.
        /// </summary>
        public Vector3 StarPosition
        {
            // Walks m_Stars in the order their STAR lines appeared and returns the first star
            // still alive, so once that star is collected the result moves on to the next one.
            // With no stars, or none alive, it returns Vector3.Zero, which is also an ordinary
            // world position.
            get 
            {
                foreach (Star star in m_Stars)
                {
                    if (star.IsAlive)
                        return star.Position;
                }

                // If we get this far, no stars ahead in maze
                return Vector3.Zero;
            }
        }

        /// <summary>
        /// All three key properties load the same "key" asset. ContentManager caches assets by
        /// name, so every call after the first returns the model already loaded, and the key
        /// colours differ only by the texture passed with them.
        /// </summary>
        private Model KeyModel_Blue { get { return Content.Load<Model>("key"); } }
        private Model KeyModel_Red { get { return Content.Load<Model>("key"); } }
        private Model KeyModel_Yellow { get { return Content.Load<Model>("key"); } }

        private string CurTextureDir { get { return "Textures/Terrain_A/"; } }

        public string Name { get; set; }
        /// <summary>
        /// Filled from a GOAL or PRINCESS line. If the file has both, whichever comes later wins,
        /// and the value stays at the origin if neither appears.
        /// </summary>
        public Vector3 GoalPosition = Vector3.Zero;
        public Model Terrain { get; set; }
        /// <summary>
        /// Starts as three empty slots but is replaced at the end of the constructor by only the
        /// stars that were built. Its length therefore runs from zero up to the number of uncleared
        /// STAR lines.
        /// </summary>
        private Star[] m_Stars = new Star[3];
        /// <summary>
        /// Holds every object built from the file, in file order. Update and Dispose both enumerate
        /// this list, and List enumeration throws if the list changes, so objects must not be added
        /// or removed during those loops.
        /// </summary>
        public List<MazeObject> m_Objects = new List<MazeObject>();

        /// <summary>
        /// Constructs a new level.
        /// </summary>
        /// <param name="serviceProvider">
        /// The service provider that will be used to construct a ContentManager.
        /// </param>
        /// <param name="fileStream">
        /// The stream to load the level from.
        /// </param>
        public Level(AvatarMazeGame game, IServiceProvider serviceProvider, Stream fileStream)
        {
            // Stored before parsing because every object constructor below receives the game.
            m_Game = game;

            // Create a new content manager to load content used just by this level.
            content = new ContentManager(serviceProvider, "Content");

            // Stars are gathered here as well as in m_Objects so that StarPosition can scan stars
            // alone.
            List<Star> stars = new List<Star>();

            // The using block disposes the reader, and by default a StreamReader also closes the
            // stream it wraps, so the caller's stream is closed when the constructor finishes.
            using (StreamReader reader = new StreamReader(fileStream))
            {
                // Read parameters
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    // Fields are split on single spaces, with the tag first. An empty line yields
                    // an empty tag that matches no case, and any unknown tag is ignored.
                    string[] data = line.Split(' ');
                    string tag = data[0];

                    switch (tag)
                    {
                        case "NAME":
                            // The name is the second field only, so a level name cannot contain
                            // spaces. Later cases compare it with "Title".
                            Name = data[1];
                            break;
                        case "TERRAIN":
                            string terrainName = data[1];

                            // Title and Credits terrains always use the base model. Otherwise the
                            // visual style picks a suffix: for a terrain named Maze3, Midnight
                            // loads "TerrainMaps/Maze3_2" and Neo loads "TerrainMaps/Maze3_1". If
                            // the style is none of the three, Terrain is not set.
                            if (AvatarMazeGame.CurrentVisualStyle == AvatarMazeGame.VisualStyle.Normal ||
                                terrainName == "Title" || terrainName == "Credits")
                            {
                                // Default
                                Terrain = Content.Load<Model>("TerrainMaps/" + terrainName);
                            }
                            else if (AvatarMazeGame.CurrentVisualStyle == AvatarMazeGame.VisualStyle.Midnight)
                            {
                                // Midnight
                                Terrain = Content.Load<Model>("TerrainMaps/" + terrainName + "_2");
                            }
                            else if (AvatarMazeGame.CurrentVisualStyle == AvatarMazeGame.VisualStyle.Neo)
                            {
                                // Neo
                                Terrain = Content.Load<Model>("TerrainMaps/" + terrainName + "_1");
                            }
                            break;
                        case "GOAL":
                            // A GOAL line is "GOAL x y z". The goal uses the heart model tinted
                            // red, and its position is copied into GoalPosition.
                            Goal goal = new Goal(m_Game,
                                new Vector3(Global.ParseFloat(data[1]), Global.ParseFloat(data[2]), Global.ParseFloat(data[3])),
                                Content.Load<Model>("heart"), null);

                            GoalPosition = goal.Position;
                            goal.Color = Color.Red;
                            m_Objects.Add(goal);
                            break;
                        case "PORTALS":
                            // PORTALS opens a block. Each following line is "x y z name", up to a
                            // line that is exactly "END PORTALS", so the marker must match with no
                            // extra spaces.
                            line = reader.ReadLine();

                            while (line != "END PORTALS")
                            {
                                if (line != null)
                                {
                                    string[] pData = line.Split(' ');
                                    // The portal texture name is the fourth field with its first
                                    // five characters removed. That field needs at least five
                                    // characters, or Substring throws ArgumentOutOfRangeException.
                                    Portal portal = new Portal(m_Game, new Vector3(Global.ParseFloat(pData[0]), Global.ParseFloat(pData[1]), Global.ParseFloat(pData[2])), pData[3],
                                        Content.Load<Model>("portal"), Content.Load<Texture2D>("Textures/Portals/" + pData[3].Substring(5)));

                                    m_Objects.Add(portal);
                                }
                                line = reader.ReadLine();
                            }
                            break;
                        case "PURPLEBARRIER":

                                // Barrier lines are "TAG x y z a b". The y field is used only when
                                // the level is named Title and is otherwise set to 0, so
                                // "PURPLEBARRIER 4 2 7 1 1" on any other level places the barrier
                                // at (4, 0, 7). Name comes from the NAME line, so that line must
                                // come earlier for the Title rule to apply.
                                Lava purpleBarrier = new Lava(m_Game, "purple",
                                    new Vector3(Global.ParseFloat(data[1]), Name == "Title" ? Global.ParseFloat(data[2]) : 0, Global.ParseFloat(data[3])),
                                    Content.Load<Model>("Barrier"), Content.Load<Texture2D>("Textures/PurpleBarrier"),
                                    Global.ParseFloat(data[4]), Global.ParseFloat(data[5]), Content.Load<SoundEffect>("Audio/BarrierDestroy"));
                                m_Objects.Add(purpleBarrier);
                                break;
                        case "YELLOWBARRIER":
                                // Same layout and y rule as the purple barrier; only the colour
                                // string and the texture change, and the orange case below follows
                                // the same pattern.
                                Lava yellowBarrier = new Lava(m_Game, "yellow",
                                    new Vector3(Global.ParseFloat(data[1]), Name == "Title" ? Global.ParseFloat(data[2]) : 0, Global.ParseFloat(data[3])),
                                    Content.Load<Model>("Barrier"), Content.Load<Texture2D>("Textures/YellowBarrier"),
                                    Global.ParseFloat(data[4]), Global.ParseFloat(data[5]), Content.Load<SoundEffect>("Audio/BarrierDestroy"));
                                m_Objects.Add(yellowBarrier);
                                break;
                        case "ORANGEBARRIER":
                                Lava orangeBarrier = new Lava(m_Game, "orange",
                                    new Vector3(Global.ParseFloat(data[1]), Name == "Title" ? Global.ParseFloat(data[2]) : 0, Global.ParseFloat(data[3])),
                                    Content.Load<Model>("Barrier"), Content.Load<Texture2D>("Textures/OrangeBarrier"),
                                    Global.ParseFloat(data[4]), Global.ParseFloat(data[5]), Content.Load<SoundEffect>("Audio/BarrierDestroy"));
                                m_Objects.Add(orangeBarrier);
                                break;
                        case "DECO":

                                // DECO lines are "DECO x y z model texture a b". The model name is
                                // loaded as given, the texture is loaded from under "Textures/",
                                // and the same Title-only y rule applies.
                                Deco deco = new Deco(m_Game,
                                            new Vector3(Global.ParseFloat(data[1]), Name == "Title" ? Global.ParseFloat(data[2]) : 0, Global.ParseFloat(data[3])),
                                            Content.Load<Model>(data[4]), Content.Load<Texture2D>("Textures/" + data[5]),
                                            Global.ParseFloat(data[6]), Global.ParseFloat(data[7]));
                                m_Objects.Add(deco);
                                break;
                        case "WATER":

                                // WATER reuses the "lava" model with the water texture. It has the
                                // same field layout and y rule as a barrier but no sound.
                                Water water = new Water(m_Game,
                                    new Vector3(Global.ParseFloat(data[1]), Name == "Title" ? Global.ParseFloat(data[2]) : 0, Global.ParseFloat(data[3])),
                                    Content.Load<Model>("lava"), Content.Load<Texture2D>("Textures/water"),
                                    Global.ParseFloat(data[4]), Global.ParseFloat(data[5]));
                                m_Objects.Add(water);
                                break;
                        case "COINS":
                            // COINS is a block like PORTALS: one "x y z" line per coin, up to the
                            // exact line "END COINS". Each coin has an empty name and a gold tint.
                            line = reader.ReadLine();
                            while (line != "END COINS")
                            {
                                if (line != null)
                                {
                                    string[] cData = line.Split(' ');
                                    Coin c = new Coin(m_Game, "", new Vector3(Global.ParseFloat(cData[0]), Global.ParseFloat(cData[1]), Global.ParseFloat(cData[2])),
                                                Content.Load<Model>("coin"), null);
                                    c.Color = Color.Gold;
                                    m_Objects.Add(c);
                                }
                                line = reader.ReadLine();
                            }
                            break;
                        case "STAR":
                            string[] sData = line.Split(' ');

                            int starIndex = Global.ParseInt(sData[1]);
                            // A STAR line is "STAR index x y z". A star the game reports as
                            // cleared is never built. Here continue moves the outer loop on to the
                            // next line, which has the same effect as break.
                            if (m_Game.StarCleared(starIndex))
                                continue;

                            Star star = new Star(m_Game, starIndex, new Vector3(Global.ParseFloat(sData[2]), Global.ParseFloat(sData[3]), Global.ParseFloat(sData[4])),
                                Content.Load<Model>("star"), null);
                            m_Objects.Add(star);
                            stars.Add(star);

                            break;
                        case "BIGCOIN":
                            // Big coins are built only once the player has unlocked "Big Coins".
                            // Otherwise continue skips the line and reads the next one.
                            if (!m_Game.Player.UnlockedItem("Big Coins"))
                                continue;

                            string[] bData = line.Split(' ');
                            BigCoin bc = new BigCoin(m_Game, new Vector3(Global.ParseFloat(bData[1]), Global.ParseFloat(bData[2]), Global.ParseFloat(bData[3])),
                                        Content.Load<Model>("bigCoin"), null);
                            m_Objects.Add(bc);
                            break;
                        case "BACKGROUND":
                            string[] bgData = line.Split(' ');
                            BackgroundImage = Content.Load<Texture2D>("Textures/" + bgData[1]);
                            break;
                        case "BRONTY":
                            string[] brontyData = line.Split(' ');
                            // BRONTY reads optional fifth and sixth fields for the model and
                            // texture names. When they are missing, it falls back to the door
                            // model and the blue door texture.
                            Model brontyModel = brontyData.Length > 4 ? Content.Load<Model>(brontyData[4]) : Content.Load<Model>("door");
                            Texture2D brontyTexture = brontyData.Length > 5 ? Content.Load<Texture2D>("Textures/" + brontyData[5]) : Content.Load<Texture2D>("Textures/blueDoor");
                            Bronty bronty = new Bronty(m_Game, "hammer", new Vector3(Global.ParseFloat(brontyData[1]), Global.ParseFloat(brontyData[2]), Global.ParseFloat(brontyData[3])),
                                brontyModel, brontyTexture);
                            m_Objects.Add(bronty);
                            break;
                        case "PRINCESS":
                            string[] prData = line.Split(' ');
                            Model princessModel = prData.Length > 4 ? Content.Load<Model>(prData[4]) : Content.Load<Model>("door");
                            // Unlike BRONTY, this case reads the texture field every time, so a
                            // PRINCESS line needs at least six fields; the model field stays
                            // optional.
                            Texture2D princessTexture = Content.Load<Texture2D>("Textures/" + prData[5]);
                            Princess princess = new Princess(m_Game, "princess", new Vector3(Global.ParseFloat(prData[1]), Global.ParseFloat(prData[2]), Global.ParseFloat(prData[3])),
                                princessModel, princessTexture);
                            // The princess position becomes GoalPosition and overrides any goal
                            // from an earlier GOAL line.
                            GoalPosition = princess.Position;
                            m_Objects.Add(princess);
                            break;
                        case "AVATAR":
                            string[] aData = line.Split(' ');
                            // The avatar gets only a position; no model or texture is loaded for
                            // it here.
                            FixedAvatar avatar = new FixedAvatar(m_Game, "avatar", new Vector3(Global.ParseFloat(aData[1]), Global.ParseFloat(aData[2]), Global.ParseFloat(aData[3])));
                            m_Objects.Add(avatar);
                            break;
                        case "HAMMER":
                            string[] hData = line.Split(' ');
                            Hammer hammer = new Hammer(m_Game, "hammer", new Vector3(Global.ParseFloat(hData[1]), Global.ParseFloat(hData[2]), Global.ParseFloat(hData[3])),
                                Content.Load<Model>("hammer"), Content.Load<Texture2D>("Textures/mallet"));
                            m_Objects.Add(hammer);
                            break;
                        case "CREDITSGROUND":
                            // The credits ground and its fader read no fields from the line beyond
                            // the tag.
                            CreditsGround creditsGround = new CreditsGround(m_Game, "creditsGround", Content.Load<Model>("creditsGround"),
                                Content.Load<Texture2D>("Textures/Terrain/creditsFloor"));
                            m_Objects.Add(creditsGround);
                            break;
                        case "CREDITSGROUNDFADER":
                            CreditsGroundFader creditsGroundFader = new CreditsGroundFader(m_Game, "creditsGroundFader", Content.Load<Model>("creditsGroundFader"),
                                Content.Load<Texture2D>("Textures/distanceFade"));
                            m_Objects.Add(creditsGroundFader);
                            break;
                        case "BLUEDOOR":
                            string[] bdData = line.Split(' ');
                            // The door and key cases pass the same colour strings, "blue", "red"
                            // and "yellow", so a door and a key of one colour share that string.
                            Door blueDoor = new Door(m_Game, "blue", new Vector3(Global.ParseFloat(bdData[1]), Global.ParseFloat(bdData[2]), Global.ParseFloat(bdData[3])),
                                Content.Load<Model>("door"), Content.Load<Texture2D>("Textures/blueDoor"));
                            m_Objects.Add(blueDoor);
                            break;
                        case "BLUEKEY":
                            string[] bkeyData = line.Split(' ');
                            // Keys take their model from the key properties above, which all
                            // return the same model, so only the texture sets a key's visible
                            // colour.
                            DoorKey blueKey = new DoorKey(m_Game, "blue", new Vector3(Global.ParseFloat(bkeyData[1]), Global.ParseFloat(bkeyData[2]), Global.ParseFloat(bkeyData[3])),
                                KeyModel_Blue, Content.Load<Texture2D>("Textures/blueKey"));
                            m_Objects.Add(blueKey);
                            break;
                        case "REDDOOR":
                            string[] rdData = line.Split(' ');
                            Door redDoor = new Door(m_Game, "red", new Vector3(Global.ParseFloat(rdData[1]), Global.ParseFloat(rdData[2]), Global.ParseFloat(rdData[3])),
                                Content.Load<Model>("door"), Content.Load<Texture2D>("Textures/redDoor"));
                            m_Objects.Add(redDoor);
                            break;
                        case "REDKEY":
                            string[] rkeyData = line.Split(' ');
                            DoorKey redKey = new DoorKey(m_Game, "red", new Vector3(Global.ParseFloat(rkeyData[1]), Global.ParseFloat(rkeyData[2]), Global.ParseFloat(rkeyData[3])),
                                KeyModel_Red, Content.Load<Texture2D>("Textures/redKey"));
                            m_Objects.Add(redKey);
                            break;
                        case "YELLOWDOOR":
                            string[] ydData = line.Split(' ');
                            Door yellowDoor = new Door(m_Game, "yellow", new Vector3(Global.ParseFloat(ydData[1]), Global.ParseFloat(ydData[2]), Global.ParseFloat(ydData[3])),
                                Content.Load<Model>("door"), Content.Load<Texture2D>("Textures/yellowDoor"));
                            m_Objects.Add(yellowDoor);
                            break;
                        case "YELLOWKEY":
                            string[] ykeyData = line.Split(' ');
                            DoorKey yellowKey = new DoorKey(m_Game, "yellow", new Vector3(Global.ParseFloat(ykeyData[1]), Global.ParseFloat(ykeyData[2]), Global.ParseFloat(ykeyData[3])),
                                KeyModel_Yellow, Content.Load<Texture2D>("Textures/yellowKey"));
                            m_Objects.Add(yellowKey);
                            break;
                    }
                }
            }

            // m_Stars is replaced only at this point, so StarPosition sees the uncleared stars in
            // file order.
            m_Stars = stars.ToArray();
        }

        /// <summary>
        /// Updates all objects in the world.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Objects update in the order they were read from the file.
            foreach (MazeObject mObject in m_Objects)
            {
                mObject.Update(gameTime);
            }
        }

        /// <summary>
        /// Unloads all level content but keeps the object alive.
        /// </summary>
        public void Dispose()
        {
            // Every object is destroyed and removed before Content.Unload releases the assets this
            // level loaded. After that, Terrain and BackgroundImage still refer to the released
            // assets.
            foreach (MazeObject mObject in m_Objects)
            {
                mObject.Destroy();
            }

            m_Objects.Clear();
            Content.Unload();
        }
    }
}
