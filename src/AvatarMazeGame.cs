/*
 * Runs the whole game. It loads content, builds the menus and the shop, steps each frame through a
 * chain of early-return gates before any gameplay runs, and draws the splash, the title image, the
 * 3D level and the HUD as separate layers. A level change is queued by RequestLevelLoad, which
 * starts a fade-out; ActuallyLoadLevel swaps the level only when that fade ends. Progress lives in
 * fields: coins, cleared levels, purchases, stars, volumes, item levels and visual style. SaveGame
 * writes these as fourteen text lines and LoadGame reads them back in the same order. A single
 * static chase camera is shared, with offsets interpolated by a zoom factor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using EasyStorage;
using BloomPostprocess;
using System.Globalization;

namespace AMG
{
    public class AvatarMazeGame : Microsoft.Xna.Framework.Game
    {
        #region Fields

        /// <summary>
        /// Separator used in two places. DrawTipString splits tool-tip text on it into plain text
        /// and button tokens, and the save lines use it to separate level names, purchase flags and
        /// star flags.
        /// </summary>
        const string TS_SEP = "|";
        const string BTN_A = "[A]";
        const string BTN_B = "[B]";
        const string BTN_Y = "[Y]";
        const string BTN_RSTICK = "[RSTICK]";

        /// <summary>
        /// Wrapped in separators on both sides, so splitting "Press |[A]| to enter shop" on TS_SEP
        /// yields "[A]" as its own part. DrawTipString then matches that part against BTN_A and
        /// draws the button image instead of the text.
        /// </summary>
        public const string TOKEN_A_BUTTON = TS_SEP + BTN_A + TS_SEP;


        public const string TOKEN_B_BUTTON = TS_SEP + BTN_B + TS_SEP;


        public const string TOKEN_Y_BUTTON = TS_SEP + BTN_Y + TS_SEP;


        public const string TOKEN_RSTICK = TS_SEP + BTN_RSTICK + TS_SEP;
        /// <summary>
        /// Static so that every drawer shares the same camera. DrawModel reads its View and
        /// Projection, and UpdateCameraChaseTarget moves its chase position and offsets each frame.
        /// </summary>
        public static ChaseCamera Camera = new ChaseCamera();
        /// <summary>
        /// The zoom factor m_CamT interpolates between this minimum and the maximum below. At
        /// m_CamT 0.5 the desired offset is (0, 900, 362.5), halfway between (0, 300, 225) and (0,
        /// 1500, 500).
        /// </summary>
        static Vector3 m_MinCamOffset = new Vector3(0.0f, 300.0f, 300.0f * 0.75f);
        static Vector3 m_MaxCamOffset = new Vector3(0.0f, 1500.0f, 500.0f);
        /// <summary>
        /// Look-at offsets lerped by the same factor as the position offsets, from (0, 75, 30) at
        /// zoom 0 to (0, 325, 90) at zoom 1.
        /// </summary>
        static Vector3 m_MinCamLookAtOffset = new Vector3(0.0f, 75.0f, 30.0f);
        static Vector3 m_MaxCamLookAtOffset = new Vector3(0.0f, 325.0f, 30.0f * 3);

        /// <summary>
        /// During the ending sequence this replaces the normal maximum as the far end of the
        /// look-at lerp.
        /// </summary>
        static Vector3 m_EndingMaxCamLookAtOffset = new Vector3(0.0f, 267.0f, 77.0f);

        /// <summary>
        /// Fixed camera offset and look-at used for the whole credits level; only the chase
        /// position moves there.
        /// </summary>
        static Vector3 m_CreditsCamOffset = new Vector3(-136.0991f, -6.299828f, 308.29f);
        static Vector3 m_CreditsCamLookAtOffset = new Vector3(0, 17, -118);
                                                                             
        /// <summary>
        /// Direction of the full-screen fade. When true, m_CurFadeAlpha falls from 1 to 0. When
        /// false, it rises from 0 to 1, and a queued level is loaded when the fade finishes.
        /// </summary>
        bool m_FadeIn = true;

        /// <summary>
        /// Start and end of the current music fade, on the 0..1 scale before UpdateMusic's 0.8
        /// factor; m_CurMusicFadeTime counts the remaining seconds.
        /// </summary>
        float m_FadeVolFrom;
        float m_FadeVolTo = 0.8f;
        float m_CurMusicFadeTime;
        public const int COIN_MAX = 9999;
        public const int MAX_ITEM_LEVEL = 10;
        /// <summary>
        /// Length in seconds of the music fades that UpdateMusic runs; the interpolation factor is
        /// computed against this value.
        /// </summary>
        const float m_TotalMusicFadeTime = 0.25f;

        const float m_TotalDuckFadeTime = 0.1f;

        /// <summary>
        /// Seconds left until a duck ends. When it counts down through zero, UpdateMusic fades back
        /// to m_MusicVolume. FadeMusic(target) sets it to 0, so a normal fade cancels a pending
        /// restore.
        /// </summary>
        float m_CurDuckTime;

        /// <summary>
        /// Zoom factor forced while the title screen or the title menu is showing.
        /// </summary>
        const float m_TitleCamZoom = 0.1f;

        /// <summary>
        /// m_CamT is the current zoom factor, kept between 0 and MaxZoom during play. m_CamTTarget
        /// is the zoom the camera reaches at the end of the title-to-game glide. SaveGame writes
        /// m_CamT into the slot that LoadGame reads into m_CamTTarget.
        /// </summary>
        static float m_CamT = 0.5f;
        static float m_CamTTarget = 0.5f;
        /// <summary>
        /// Level of the Zoom Out item, from 1 to 10. MaxZoom turns it into the zoom ceiling, and
        /// the shop raises it by one per purchase.
        /// </summary>
        public int ZoomLevel = 1;
        /// <summary>
        /// Point the camera chases while the title screen shows, and the start point of the glide
        /// to the avatar.
        /// </summary>
        Vector3 m_TitleCamPos = new Vector3(522.3814f, 507.8956f, 615.7713f);

        /// <summary>
        /// Keys of m_Menus, where None means normal play. LoadContent registers menus only for
        /// Title, Settings, Pause and ExitConfirm. Store has no Menu object; UpdateStore and
        /// DrawMenus handle it directly.
        /// </summary>
        public enum MenuState
        {
            None,
            Title,
            Pause,
            Settings,
            ExitConfirm,
            PurchaseOption,
            PurchaseConfirm,
            Store,
            StoreConfirm
        };

        /// <summary>
        /// Indexes m_ShopItemFrames by casting to int, so the order of these values must match the
        /// slots filled in LoadContent. DrawMenus only assigns Regular and Active.
        /// </summary>
        enum ShopItemState
        {
            Regular,
            Active,
            Purchased,
            PurchasedActive
        };

        /// <summary>
        /// Always set together with bloomSettingsIndex. Normal pairs with index 1, Neo with index 2
        /// and Midnight with index 0, in both UpdateStore and LoadGame.
        /// </summary>
        public enum VisualStyle
        {
            Normal,
            Neo,
            Midnight
        };
        /// <summary>
        /// Set by UnlockUnlockables and saved. While one is false, its style key shows a question
        /// mark in the shop, and selecting it gives the not-available reply even though the key
        /// counts as owned.
        /// </summary>
        bool m_StyleUnlocked_Neo = false;
        bool m_StyleUnlocked_BlackLight = false;

        public static VisualStyle CurrentVisualStyle = VisualStyle.Normal;

        /// <summary>
        /// The splash counts down from 3 seconds. Draw brightens it over the first second and
        /// darkens it over the last, and Update does nothing else until it reaches zero.
        /// </summary>
        const float SPLASH_FADE_TIME = 1.0f;
        const float TOTAL_SPLASH_TIME = 3.0f;
        float m_SplashTime = TOTAL_SPLASH_TIME;
        Texture2D SplashTexture;
        Texture2D TitleTexture;

        /// <summary>
        /// True from a StartScreen load until a storage device has been chosen. While true, Update
        /// only animates "Press Start", polls the pads and moves the camera.
        /// </summary>
        public bool AwaitingStartPress = true;
        /// <summary>
        /// The "Press Start" colour blends over 0.75-second cycles between the previous and current
        /// target, which swap between yellow and light blue at the end of each cycle.
        /// </summary>
        float m_CurPressStartTime;
        Color m_CurPressStartColor = Color.Yellow;
        Color m_CurPressStartColorTarget = Color.LightBlue;
        Color m_PrevPressStartColorTarget = Color.LightYellow;

        /// <summary>
        /// Opacity of the black overlay Draw puts over everything, where 1 is fully black. It also
        /// tints the title image and the title menu.
        /// </summary>
        float m_CurFadeAlpha = 1.0f;
        float m_CurFadeTime;

        #region Variables for sound queue pausing
        /// <summary>
        /// Seconds during which Update returns early once the splash is over. It is set to 1 on the
        /// first load and on entering the credits, and to 2 after each storage prompt. When it runs
        /// out on the credits level, the credits song starts.
        /// </summary>
        float m_TimedPause;
        #endregion

        #region Ending Sequence Variables
        /// <summary>
        /// Set on every level load, true only when the loaded level is named "Credits".
        /// </summary>
        public bool IsCredits;

        /// <summary>
        /// The ending sequence walks toward this object. BeginEndingSequence picks it from the
        /// level objects by the tag "princess".
        /// </summary>
        Princess m_Princess;
        public bool m_IsEndingSequence;
        bool m_ReachedPrincess;
        float m_CurStareAtPrincessTime;
        /// <summary>
        /// Approach speed in world units per second; at 60 updates a second a step is about 0.67
        /// units.
        /// </summary>
        const float MoveToPrincessSpeed = 40;
        const float totalStareAtPrincessTime = 5.0f;
        /// <summary>
        /// Camera state captured when the ending starts. UpdateCameraChaseTarget lerps from it to
        /// m_EndingSequenceOffsetEnd and to the princess over m_EndingCamTransTime.
        /// </summary>
        float m_EndingSequenceZoomStart;
        Vector3 m_EndingSequenceOffsetStart = Vector3.Zero;
        Vector3 m_EndingSequenceOffsetEnd = new Vector3(0, 622, 367);
        Vector3 m_EndingCamPositionStart = Vector3.Zero;

        /// <summary>
        /// Sixty stars, three for each of Level01 to Level20. GetStarInfo maps Level n to indices
        /// (n-1)*3 through (n-1)*3+2.
        /// </summary>
        const int TOTAL_STARS = 60;
        public bool[] StarsCleared = new bool[TOTAL_STARS];
        /// <summary>
        /// Set from outside before a frame is drawn. DrawStarInfo shows them and then zeroes both,
        /// so the star row only stays visible while something keeps setting them every frame.
        /// </summary>
        public int m_StarInfoNumFound;
        public int m_StarInfoNumPossible;
        Texture2D m_StarInfoFrame;
        Texture2D m_StarInfoFound;
        Texture2D m_StarInfoNotFound;

        #endregion End ending sequence variables

        #region Main Menu and Shop Variables
        /// <summary>
        /// One Menu per MenuState, filled once in LoadContent. The Title menu later loses its
        /// fourth entry when trial mode ends.
        /// </summary>
        Dictionary<MenuState, Menu> m_Menus = new Dictionary<MenuState,Menu>();
        public MenuState m_MenuState = MenuState.Title;

        #region Shop Parameters
        /// <summary>
        /// The shop prompt appears when the avatar's next position is within 20 units of m_ShopPos
        /// + m_ShopOffset, which is (96.57, 5, 138.5).
        /// </summary>
        Vector3 m_ShopPos = new Vector3(96.574585f, 5f, 58.5f);
        Vector3 m_ShopOffset = new Vector3(0, 0, 80.0f);
        float m_ShopRadius = 20.0f;
        #endregion
        #endregion Main Menu and Shop Variables
        #region New Layout Params
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Seconds for the glide from the title camera to the avatar, and for the slower camera
        /// move in the ending sequence.
        /// </summary>
        const float m_CamTransTime = 1.0f;
        const float m_EndingCamTransTime = 6.0f;

        /// <summary>
        /// Static because the nested UnlockableNotification class reads button state from it
        /// without a reference to the game.
        /// </summary>
        public static EldaZa.Controller m_Controller;

        /// <summary>
        /// Seconds left in the running camera glide. It holds up to 1 for the title-to-avatar glide
        /// and up to 6 for the ending; 0 means no glide.
        /// </summary>
        float m_CurCamTransTime;

        PlayerBall player;

        Model shopFace;
        Texture2D shopFaceTexture;
        Model shopCounter;
        Texture2D shopCounterTexture;

        /// <summary>
        /// Name of the level waiting to load, or empty. While non-empty, RequestLevelLoad ignores
        /// new requests. ActuallyLoadLevel reads it and clears it at the end. The special name
        /// "StartScreen" loads "Title" and resets the save state.
        /// </summary>
        string m_RequestedLevel = "";

        Texture2D m_FadeTexture;
        Texture2D m_CoinTexture;
        Texture2D m_StarTexture;
        Texture2D m_PendantPurpleTexture;
        Texture2D m_PendantOrangeTexture;
        Texture2D m_PendantYellowTexture;

        Texture2D m_ToolTipFrame;

        Texture2D m_ButtonImage_A;
        Texture2D m_ButtonImage_B;
        Texture2D m_ButtonImage_Y;
        Texture2D m_ButtonImage_RStick;

        /// <summary>
        /// Names of finished levels. SetLevelCleared keeps each name at most once, and the list
        /// round-trips through the second save line.
        /// </summary>
        List<string> m_ClearedLevels = new List<string>();

        public SpriteFont m_HudFont;
        public SpriteFont m_ShopFont;
        public SpriteFont m_ShopFontBig;
        /// <summary>
        /// The tip for the current frame, which callers set every frame. DrawTipString clears it
        /// after drawing, so a tip vanishes as soon as nothing sets it.
        /// </summary>
        public string TipString { get; set; }

        SpriteBatch m_BGSpriteBatch;
        SpriteBatch m_SpriteBatch;
        HeightMapInfo heightMapInfo;
        GamerServicesComponent m_GamerServices;
        BloomComponent bloom;
        IAsyncSaveDevice m_SaveDevice;
        /// <summary>
        /// Raised by the sign-out event handler and acted on at the top of the next Update, so the
        /// menu and level changes happen inside the game loop.
        /// </summary>
        bool m_SignOutOccured;
        /// <summary>
        /// True once a save file was found and read. It enables Continue on the title menu, and
        /// OnExitGame only saves when it is set.
        /// </summary>
        public bool m_SaveDataExists;
        /// <summary>
        /// Coin checkpoint. ActuallyLoadLevel resets Player.Coins to it, so coins picked up in a
        /// level only survive if this is updated first. That happens on leaving the title map, when
        /// the shop closes, and when the ending starts.
        /// </summary>
        public int m_LastCoinCount;
        /// <summary>
        /// Set when a signed-in pad presses Start. Update then prompts for a storage device every 2
        /// seconds until Global.SaveDevice is set, and then loads the save.
        /// </summary>
        bool m_AwaitingStorageDevice;
        bool IsNotifyingUnlockables;
        /// <summary>
        /// Queue of unlock pop-ups shown one at a time after the credits. Only the first entry is
        /// updated and drawn.
        /// </summary>
        List<UnlockableNotification> m_UnlockableNotifications = new List<UnlockableNotification>();
        #endregion
        #region Variables for actual gameplay
        /// <summary>
        /// Ceiling of the zoom factor, ZoomLevel divided by ten for levels 1 to 10. For example,
        /// ZoomLevel 3 allows a zoom of 0.3. Any other level falls back to 0.1.
        /// </summary>
        public float MaxZoom
        {
            get {
                switch (ZoomLevel)
                {
                    case 1: return 0.1f;
                    case 2: return 0.2f;
                    case 3: return 0.3f;
                    case 4: return 0.4f;
                    case 5: return 0.5f;
                    case 6: return 0.6f;
                    case 7: return 0.7f;
                    case 8: return 0.8f;
                    case 9: return 0.9f;
                    case 10: return 1.0f;
                    default: return 0.1f;
                }
            }
        }
        /// <summary>
        /// Recomputes m_CamT and then both camera offsets. The title forces zoom 0.1, and the
        /// ending leaves the camera to UpdateCameraChaseTarget. During the glide the zoom runs from
        /// 0.1 to m_CamTTarget: with 0.25 of 1 second left, order is 0.75 and a target of 0.5 gives
        /// 0.4. Otherwise amount is added and clamped.
        /// </summary>
        public void ZoomCamera(float amount)
        {
            if (AwaitingStartPress || m_MenuState == MenuState.Title)
            { m_CamT = m_TitleCamZoom; }
            else if(m_IsEndingSequence) { return; }
            else if (m_CurCamTransTime > 0)
            {
                float order = 1 - m_CurCamTransTime / m_CamTransTime;
                m_CamT = MathHelper.Lerp(m_TitleCamZoom, m_CamTTarget, order);
            }
            else
            {
                // The clamp also pulls down a zoom above the current ceiling. At ZoomLevel 1, a
                // zoom of 0.5 left by the glide drops to 0.1 on the next call with any amount.
                m_CamT = MathHelper.Clamp(m_CamT + amount, 0, MaxZoom);
            }
            Camera.DesiredPositionOffset = Vector3.Lerp(m_MinCamOffset, m_MaxCamOffset, m_CamT);
            Camera.LookAtOffset = Vector3.Lerp(m_MinCamLookAtOffset, m_MaxCamLookAtOffset, m_CamT);
        }
        public PlayerBall Player
        {
            get { return player; }
        }
        public bool IsNotifying { get { return IsNotifyingUnlockables; } }
        public Level CurrentLevel { get; set; }

        /// <summary>
        /// Starts the walk to the princess. It saves with the current coins as the checkpoint, so
        /// loading the credits, which resets coins to m_LastCoinCount, keeps them. It captures the
        /// camera's zoom, offset and chase point for the 6-second camera move, then plays the
        /// completion sound and the run animation.
        /// </summary>
        public void BeginEndingSequence()
        {
            foreach(MazeObject obj in CurrentLevel.m_Objects)
            {
                if (obj.Tag == "princess")
                {
                    m_Princess = (Princess)obj;
                    m_LastCoinCount = this.Player.Coins;
                    SaveGame();
                    break;
                }
            }
            m_IsEndingSequence = true;
            m_EndingSequenceZoomStart = m_CamT;
            m_EndingSequenceOffsetStart = Camera.DesiredPositionOffset;
            m_EndingCamPositionStart = Camera.ChasePosition;
            m_CurCamTransTime = m_EndingCamTransTime;
            ZoomCamera(0);
            Content.Load<SoundEffect>("Audio/gameComplete").Play();
            player.PlayRunAnimX();
        }

        /// <summary>
        /// Called every Update while m_IsEndingSequence is set. The avatar walks in a straight line
        /// until it is within 160 units of the princess. It then plays the victory animation and
        /// stares for 5 seconds, after which the credits are requested, both ending flags are
        /// cleared and the unlock checks run.
        /// </summary>
        public void UpdateEndingSequence(float deltaTime)
        {
            if (!m_ReachedPrincess)
            {
                // The target sits 10 units past the princess on Z at the avatar's own height, so
                // the distance test ignores vertical difference.
                Vector3 PrincessPos = new Vector3(m_Princess.Position.X, this.player.Position.Y, m_Princess.Position.Z + 10);
                float distFromPrincess = Vector3.Distance(player.Position, PrincessPos);
                if(distFromPrincess < 160.0f)
                {
                    player.PlayVictoryAnimX();
                    m_CurStareAtPrincessTime = totalStareAtPrincessTime;
                    m_ReachedPrincess = true;
                }
                else
                {
                    Vector3 dir = Vector3.Normalize(PrincessPos - player.Position);
                    player.Move(heightMapInfo, dir * (MoveToPrincessSpeed * deltaTime), true);
                }
            }
            else
            {
                if (m_CurStareAtPrincessTime > 0)
                {
                    m_CurStareAtPrincessTime -= deltaTime;
                }
                else
                {
                    // RequestLevelLoad only starts a fade. The ending flags are cleared now so
                    // this branch does not run again while the fade plays.
                    RequestLevelLoad("Credits");
                    m_IsEndingSequence = false;
                    m_ReachedPrincess = false;
                    UnlockUnlockables();
                }
            }
        }

        /// <summary>
        /// Update counts this timer down, and HandleInput is skipped until it reaches zero.
        /// </summary>
        public void PauseMovement(float duration)
        {
            m_CurMovePauseTimer = duration;
        }

        /// <summary>
        /// Marks star ID (0 to 59) as found and saves at once; an ID outside that range throws.
        /// </summary>
        public void ClearStar(int ID)
        {
            StarsCleared[ID] = true;
            SaveGame();
        }

        int NumStarsCleared
        {
            get {
                int result = 0;
                for (int i = 0; i < TOTAL_STARS; ++i)
                {
                    if (StarsCleared[i])
                    {
                        ++result;
                    }
                }
                return result;
            }
        }

        #endregion Variables for actual gameplay
        #endregion Fields

        #region dynamic level/shop
        /// <summary>
        /// The order matters. Index 3 (Membership Card) and 12 to 14 (the three keys) are used
        /// directly. The third save line stores m_Purchased in this order, and the shop grid lays
        /// the 15 items out five to a row.
        /// </summary>
        public ShopItem[] ShopItems;

        int m_CurItem = 0;
        /// <summary>
        /// Saved and loaded as a number and set to 4 by InitializeSaveData.
        /// </summary>
        public int m_CurrentSuit = 0;

        float m_CurMovePauseTimer = 0;
        
        /// <summary>
        /// Minimum seconds between repeated shop cursor moves, shared through m_CurDPadDelay with
        /// the settings sliders, which use half of it.
        /// </summary>
        public static float m_TotalDPadDelay = 0.2f;
        public static float m_CurDPadDelay = 0;

        Texture2D[] m_ShopItemFrames;

        Texture2D m_CheckTexture;
        Texture2D m_CoinTextureSmall;
        Texture2D m_QuestionMark;

        SoundEffect m_SuitSound;
        SoundEffect m_PurchaseSound;
        public SoundEffect m_MenuSelectionChanged;
        SoundEffect m_TickSound;

        Song m_MainSong;
        Song m_CreditsSong;
        Song m_LevelSong_Dark;
        Song m_LevelSong_Bubbly;
        Song m_LevelSong_Happy;
        Song m_LevelSong_Tech;
        Song m_LevelSong_circusBox;
        Song m_LevelSong_Final;

        #region Trial Block
        Model m_TrialBlock;
        Texture2D m_TrialBlockTexture;
        Rectangle m_TrialBlockArea;
        Vector3 m_TrialBlockPos = new Vector3(408.0f, 5.0f, 234.0f);
        #endregion

        #region Credits Declarations
        Vector3 m_CreditsChaseTarget = Vector3.Zero;
        MazeCredits m_Credits;
        #region Credits Star Wall
        /// <summary>
        /// Holds the scrolling wall of the credits level: its model, its texture and the effect
        /// parameters looked up once when Credits loads. UpdateCredits sets these each update and
        /// adds m_ScrollSpeed to m_CurOffset per update call, not scaled by time. The negated
        /// offset goes to uOffset so the texture scrolls.
        /// </summary>
        class CreditsStarWall
        {
            public const float m_ScrollSpeed = 0.01f;
            public Model m_Model;
            public Texture2D m_WallTexture;

            public Effect cswEffect;
            public EffectParameter m_CWEffect_Proj;
            public EffectParameter m_CWEffect_View;
            public EffectParameter m_CWEffect_World;
            public EffectParameter m_CWEffect_UOffset;

            public EffectParameter m_TextureParameter;

            public float m_CurOffset;
        }
        CreditsStarWall csw ;
        #endregion Credits Star Wall
        #region Fireworks
        FireworkManager m_FireworksManager;
        #endregion
        #endregion
        #endregion

        #region Initialization


        /// <summary>
        /// Adds the bloom and gamer-services components and sets the save container and file names.
        /// It also subscribes to the static sign-out event. The bloom preset comes from
        /// bloomSettingsIndex's field initializer (1), which runs before this body.
        /// </summary>
        public AvatarMazeGame()
        {
            TipString = "";
            m_Controller = new EldaZa.Controller();
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            bloom = new BloomComponent(this);
            Components.Add(bloom);
            bloom.Settings = BloomSettings.PresetSettings[bloomSettingsIndex];
            bloom.Visible = true;

            Global.containerName = "AvatarMazeGame_Save";
            Global.fileName_options = "AvatarMazeGame_gameData";

            #region GS Signed Out Code
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamerSignedOut);

            m_GamerServices = new GamerServicesComponent(this);
            Components.Add(m_GamerServices);
            #endregion
        }
        #endregion

        #region Content 
        /// <summary>
        /// Initialization code. 
        /// </summary>
        protected override void Initialize()
        {
            #region Set up graphics device
            // Requests a 1280x720 multisampled back buffer; ApplyChanges below makes it take
            // effect.
            graphics.PreferredBackBufferWidth = 1280;

            graphics.PreferredBackBufferHeight = 720;

            graphics.PreferMultiSampling = true;
            #endregion

            #region Set up camera
            // Spring constants and clip distances for the chase camera; Reset puts the camera at
            // its current desired position.
            Camera.NearPlaneDistance = 10.0f;
            Camera.FarPlaneDistance = 3000.0f;
            Camera.Stiffness = 6800;
            Camera.Damping = 1600;
            Camera.Mass = 50;
            Camera.AspectRatio =
                (float)graphics.GraphicsDevice.Viewport.Width /
                graphics.GraphicsDevice.Viewport.Height;

            Camera.Reset();
            #endregion

            graphics.ApplyChanges();

            base.Initialize();
        }

        /// <summary>
        /// Public form used by other code. Zeroing the duck timer first stops a pending duck
        /// restore from replacing this fade.
        /// </summary>
        public void FadeMusic(float target)
        {
            m_CurDuckTime = 0;
            FadeMusic(target, m_TotalMusicFadeTime);
        }

        /// <summary>
        /// Records the fade endpoints. UpdateMusic then moves MediaPlayer.Volume between them frame
        /// by frame.
        /// </summary>
        void FadeMusic(float target, float fadeTime)
        {
            // MediaPlayer.Volume already holds the 0.8 scale that UpdateMusic applies.
            m_FadeVolFrom = MediaPlayer.Volume / 0.8f;
            m_FadeVolTo = target;
            m_CurMusicFadeTime = m_TotalMusicFadeTime; 
        }

        public void DuckMusic(float duration)
        {
            // The fade target is the current volume, without UpdateMusic's 0.8 scale, times 0.25.
            // A 0.5 volume drops to 0.125 and is restored once the duration has elapsed.
            FadeMusic(MediaPlayer.Volume / 0.8f * 0.25f, m_TotalDuckFadeTime);
            m_CurDuckTime = duration;
        }

        Song m_CurSong = null;

        /// <summary>
        /// Does nothing if the song is already current, so repeated calls on level loads keep the
        /// track playing. A new song starts at volume 0 and fades up to m_MusicVolume.
        /// </summary>
        void PlaySong(Song song)
        {
            if (song != m_CurSong)
            {
                MediaPlayer.Volume = 0.0f;
                FadeMusic(m_MusicVolume);
                MediaPlayer.Play(song);
                m_CurSong = song;
            }
        }

        /// <summary>
        /// Advances the music fade and the duck timer. For a fade from 0 to 0.5: after 0.1 second,
        /// 0.15 remains, so t is 1 - 0.15/0.25 = 0.4, the lerp gives 0.2, and the volume is 0.8 ×
        /// 0.2 = 0.16.
        /// </summary>
        void UpdateMusic(GameTime gameTime)
        {
            float totalSecs = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (m_CurMusicFadeTime > 0)
            {
                m_CurMusicFadeTime -= totalSecs; 
                float t = MathHelper.Clamp(1 - m_CurMusicFadeTime / m_TotalMusicFadeTime, 0, 1);
                MediaPlayer.Volume = 0.8f * MathHelper.Lerp(m_FadeVolFrom, m_FadeVolTo, t);
                // A completed fade to silence forgets the current song, so the next PlaySong of
                // the same track restarts it instead of being skipped.
                if (m_CurMusicFadeTime <= 0 && m_FadeVolTo == 0)
                {
                    m_CurSong = null;
                }
            }
            if (m_CurDuckTime > 0)
            {
                m_CurDuckTime -= totalSecs;
                if (m_CurDuckTime <= 0)
                {
                    FadeMusic(m_MusicVolume, m_TotalDuckFadeTime);
                }
            }
        }
        /// <summary>
        /// Picks the camera target by priority: title screen, credits, ending move, then normal
        /// play with an optional glide from the title camera. It always keeps the chase direction
        /// and up vector fixed afterward.
        /// </summary>
        void UpdateCameraChaseTarget(GameTime gameTime)
        {
            if (AwaitingStartPress || m_MenuState == MenuState.Title)
            {
                Camera.ChasePosition = m_TitleCamPos;
                ZoomCamera(0);
            }
            else if (IsCredits)
            {
                Camera.DesiredPositionOffset = m_CreditsCamOffset;
                Camera.LookAtOffset = m_CreditsCamLookAtOffset;
                Camera.ChasePosition = m_CreditsChaseTarget;
            }
            else if(m_IsEndingSequence)
            {
                // The ending move runs 6 seconds. With 3 seconds left, order is 0.5: the zoom is
                // halfway from its start value to 0, the offset is halfway to (0, 622, 367), and
                // the chase point is halfway from the old camera target to the princess.
                this.m_CurCamTransTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                m_CurCamTransTime = MathHelper.Clamp(m_CurCamTransTime, 0, m_EndingCamTransTime);
                float order = 1 - m_CurCamTransTime / m_EndingCamTransTime;
                m_CamT = MathHelper.Lerp(m_EndingSequenceZoomStart, 0, order);
                Camera.DesiredPositionOffset = Vector3.Lerp(m_EndingSequenceOffsetStart, m_EndingSequenceOffsetEnd, order);
                Camera.LookAtOffset = Vector3.Lerp(m_MinCamLookAtOffset, m_EndingMaxCamLookAtOffset, m_CamT);
                Camera.ChasePosition = Vector3.Lerp(m_EndingCamPositionStart, m_Princess.Position, order);
            }
            else
            {
                // Title-to-avatar glide: the chase point moves from the title spot to the avatar
                // over 1 second. ZoomCamera raises the zoom in step with it.
                if (this.m_CurCamTransTime > 0)
                {
                    this.m_CurCamTransTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    m_CurCamTransTime = MathHelper.Clamp(m_CurCamTransTime, 0, m_CamTransTime);
                    float order = 1 - m_CurCamTransTime / m_CamTransTime;
                    Camera.ChasePosition = Vector3.Lerp(m_TitleCamPos, player.Position, order);
                    ZoomCamera(0);
                }
                else
                {
                    Camera.ChasePosition = player.Position;
                }
            }

            // A fixed forward direction keeps the camera from turning with the avatar.
            Camera.ChaseDirection = Vector3.Forward;
     
            Camera.Up = Vector3.Up;
        }

        /// <summary>
        /// Loads the graphics, audio and menu content.
        /// </summary>
        protected override void LoadContent()
        {
            // Loads the content and then builds the menus and the shop. It creates the avatar and
            // finally loads the "StartScreen" level. That load must come after ShopItems and the
            // player exist, because ActuallyLoadLevel stops the player and resets the save data,
            // and that reset touches both.
            SplashTexture = Content.Load<Texture2D>("Textures/WillowLogo");
            TitleTexture = Content.Load<Texture2D>("Textures/TitleScreen");
            m_MainSong = Content.Load<Song>("Audio/Music/titleMap");
            m_CreditsSong = Content.Load<Song>("Audio/Music/credits");
            m_LevelSong_Bubbly= Content.Load<Song>("Audio/Music/bubbly");
            m_LevelSong_Dark = Content.Load<Song>("Audio/Music/darkMelody");
            m_LevelSong_Happy = Content.Load<Song>("Audio/Music/happy");
            m_LevelSong_Tech = Content.Load<Song>("Audio/Music/tech");
            m_LevelSong_circusBox = Content.Load<Song>("Audio/Music/circusBox");
            m_LevelSong_Final = Content.Load<Song>("Audio/Music/FinalStage");
            // Stored volumes are 0..1 and are applied scaled by 0.8, the same scale UpdateMusic
            // and the settings sliders use.
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = m_MusicVolume * 0.8f;
            SoundEffect.MasterVolume = m_SFXVolume * 0.8f;

            #region Trial Block
            m_TrialBlock = Content.Load<Model>("door");
            m_TrialBlockTexture = Content.Load<Texture2D>("Textures/trialBlock");

            // Walk-blocking area in world X/Z, centred on the trial block: X 382 to 434 and Z 209
            // to 259. Update tests the avatar's next X and Z against it.
            m_TrialBlockArea = new Rectangle((int)m_TrialBlockPos.X - 26, (int)m_TrialBlockPos.Z - 25, 52, 50);
            #endregion

            m_ToolTipFrame = Content.Load<Texture2D>("Textures/toolTipFrame");
            m_StarInfoFrame = Content.Load<Texture2D>("Textures/starInfoFrame");
            m_StarInfoFound = Content.Load<Texture2D>("Textures/starInfoFound");
            m_StarInfoNotFound = Content.Load<Texture2D>("Textures/starInfoNotFound");


            m_ButtonImage_A = Content.Load<Texture2D>("Textures/Buttons/A");
            m_ButtonImage_B = Content.Load<Texture2D>("Textures/Buttons/B");
            m_ButtonImage_Y = Content.Load<Texture2D>("Textures/Buttons/Y");
            m_ButtonImage_RStick = Content.Load<Texture2D>("Textures/Buttons/RStick");

            #region Title Menu
            // Entry 1 (Continue) is enabled only once a save is found. Entry 3 (Purchase) exists
            // only in trial mode, and UpdateMenus removes it once trial mode ends.
            Menu menu = new Menu(this);
            menu.m_Position = new Vector2(
                graphics.GraphicsDevice.Viewport.Width * 0.5f - 100,
                graphics.GraphicsDevice.Viewport.Height * 0.8f - 130
                );
            menu.m_Entries.Add(new Menu.Entry("New Game", new MenuEvent(OnNewGame)));
            menu.m_Entries.Add(new Menu.Entry(" Continue", new MenuEvent(OnContinue)));
            menu.m_Entries.Add(new Menu.Entry("Quit Game", new MenuEvent(OnExitGame)));
            if (Guide.IsTrialMode)
            {
                menu.m_Entries.Add(new Menu.Entry(" Purchase", new MenuEvent(ShowPurchaseScreen)));
            }
            menu.m_Spacing = 50;
            m_Menus.Add(MenuState.Title, menu);
            #endregion
            #region Settings menu (accessible from pause and title menu
            // The first two entries' text is rebuilt by UpdateOptionsText as volume bars. Their
            // handlers do nothing; the volumes change with left and right in UpdateSettings.
            menu = new Menu(this);
            menu.m_Position = new Vector2(
                graphics.GraphicsDevice.Viewport.Width * 0.5f - 220,
                (graphics.GraphicsDevice.Viewport.Height - 150) * 0.5f
                );
            menu.m_Entries.Add(new Menu.Entry(SOUND_VOL_OPTION, new MenuEvent(OnSoundOption)));
            menu.m_Entries.Add(new Menu.Entry(MUSIC_VOL_OPTION, new MenuEvent(OnMusicOption)));
            menu.m_Entries.Add(new Menu.Entry("           Back", new MenuEvent(OnOptionsReturn)));

            m_Menus.Add(MenuState.Settings, menu);
            #endregion

            #region Shop icons
            // One frame texture per ShopItemState. The two purchased states reuse the plain frame.
            m_ShopItemFrames = new Texture2D[4];

            m_ShopItemFrames[(int)ShopItemState.Regular] = this.Content.Load<Texture2D>("Textures/Shop Icons/Frame");
            m_ShopItemFrames[(int)ShopItemState.Active] = this.Content.Load<Texture2D>("Textures/Shop Icons/FrameActive");
            m_ShopItemFrames[(int)ShopItemState.Purchased] = this.Content.Load<Texture2D>("Textures/Shop Icons/Frame");
            m_ShopItemFrames[(int)ShopItemState.PurchasedActive] = this.Content.Load<Texture2D>("Textures/Shop Icons/Frame");

            m_CheckTexture = this.Content.Load<Texture2D>("Textures/Shop Icons/Check");
            m_CoinTextureSmall = this.Content.Load<Texture2D>("Textures/Shop Icons/CoinSmall");
            m_QuestionMark = this.Content.Load<Texture2D>("Textures/Shop Icons/QuestionMark");

            // Name, tool tip, icon and starting price for each item. Speed Boost, Zoom Out and Red
            // Suit get their prices reset by RefreshLeveledItems from their current levels.
            ShopItems = new ShopItem[]
            {
                new ShopItem(this, "Yellow Suit", "Heart Compass: Points to the heart (press " + TOKEN_Y_BUTTON + ")", this.Content.Load<Texture2D>("Textures/Shop Icons/YellowSuit"), 200, null),
                new ShopItem(this, "Red Suit", "Magnet Power: Sucks in surrounding coins", this.Content.Load<Texture2D>("Textures/Shop Icons/RedSuit") , 20, null),
                new ShopItem(this, "Earth Suit", "Star Compass: Points to a star (press " + TOKEN_Y_BUTTON + ")", this.Content.Load<Texture2D>("Textures/Shop Icons/EarthSuit") , 200, null),
                new ShopItem(this, "Membership Card", "Membership Card", this.Content.Load<Texture2D>("Textures/Shop Icons/MembershipCard") , 250, null),
                new ShopItem(this, "White Suit", "Carrot: Enhances vision, allowing for keys to be seen more easily", this.Content.Load<Texture2D>("Textures/Shop Icons/WhiteSuit") , 100, null),
                new ShopItem(this, "Marble Suit", "Orange Pendant: Allows movement through orange barriers", this.Content.Load<Texture2D>("Textures/Shop Icons/MarbleSuit") , 600, null),
                new ShopItem(this, "Eye Suit", "Yellow Pendant: Allows movement through yellow barriers", this.Content.Load<Texture2D>("Textures/Shop Icons/EyeSuit") , 600, null),
                new ShopItem(this, "W-Coins", "W Coins:  Doubles the value of coins", this.Content.Load<Texture2D>("Textures/Shop Icons/WCoins") , 350, null),
                new ShopItem(this, "Speed Boost", "Speed Boost:  Increases your speed", this.Content.Load<Texture2D>("Textures/Shop Icons/SpeedBoost") , 20, null),
                new ShopItem(this, "Big Coins", "Big Coins:  Enables the appearance of large valuable coins", this.Content.Load<Texture2D>("Textures/Shop Icons/BigCoins") , 250, null),
                new ShopItem(this, "Zoom Out", "Zoom Out:  Allows for zooming even further out (using   " + TOKEN_RSTICK + ")", this.Content.Load<Texture2D>("Textures/Shop Icons/ZoomOut") , 20, null),
                new ShopItem(this, "Lava Boots", "Purple Pendant:  Allows movement through purple barriers", this.Content.Load<Texture2D>("Textures/Shop Icons/LavaBoots") , 600, null),
                new ShopItem(this, "Red Key", "Normal Style:  Switches visual style to normal", this.Content.Load<Texture2D>("Textures/Shop Icons/RedKey"), 0, null),
                new ShopItem(this, "Yellow Key", "Simple:  Switches visual style to Simple", this.Content.Load<Texture2D>("Textures/Shop Icons/YellowKey"), 800, null),
                new ShopItem(this, "Blue Key", "Carpet:  Switches visual style to Carpet", this.Content.Load<Texture2D>("Textures/Shop Icons/BlueKey"), 800, null)
               
            };
            m_PurchaseSound = this.Content.Load<SoundEffect>("Audio/Cash");
            m_SuitSound = this.Content.Load<SoundEffect>("Audio/Zipper");
            m_TickSound = this.Content.Load<SoundEffect>("Audio/Tick");
            m_MenuSelectionChanged = this.Content.Load<SoundEffect>("Audio/Menu_Move");
            #endregion
            #region Pause menu (controls/resume/etc)

            // Static fonts shared by every Menu instance.
            Menu.m_Font = Content.Load<SpriteFont>("Fonts/Menu");
            Menu.m_DisabledFont = Content.Load<SpriteFont>("Fonts/MenuDisabled");

            // Entry 2's label is switched between "Exit Game" and "Exit Level" by DrawMenus.
            menu = new Menu(this);
            menu.m_Position = new Vector2(
                graphics.GraphicsDevice.Viewport.Width * 0.5f - 92,
                graphics.GraphicsDevice.Viewport.Height * 0.5f - 75
                );
            menu.m_Entries.Add(new Menu.Entry(" Resume", new MenuEvent(CloseMenu)));
            menu.m_Entries.Add(new Menu.Entry(" Settings", new MenuEvent(OnOptions)));
            menu.m_Entries.Add(new Menu.Entry(" Exit", new MenuEvent(OnExitLevel)));

            m_Menus.Add(MenuState.Pause, menu);
            
            #endregion

            m_HudFont = this.Content.Load<SpriteFont>("Fonts/HUD");
            m_ShopFont = this.Content.Load<SpriteFont>("Fonts/Shop");
            m_ShopFontBig = this.Content.Load<SpriteFont>("Fonts/ShopFontBig");

            #region Yes/No Menus
            // Opened from the pause menu with the cursor on Cancel. Exit goes back to the title
            // map and Cancel returns to the pause menu.
            menu = new Menu(this);
            menu.m_Position = new Vector2(
                graphics.GraphicsDevice.Viewport.Width * 0.5f - 92,
                graphics.GraphicsDevice.Viewport.Height * 0.5f
                );
            menu.m_Entries.Add(new Menu.Entry("  Exit", new MenuEvent(ConfirmExit)));
            menu.m_Entries.Add(new Menu.Entry(" Cancel", new MenuEvent(CancelExit)));
            m_Menus.Add(MenuState.ExitConfirm, menu);
            #endregion


            shopFace = Content.Load<Model>("sphere");
            shopFaceTexture = Content.Load<Texture2D>("Textures/Suits/shopFace");
            shopCounter = Content.Load<Model>("shopTable");
            shopCounterTexture = Content.Load<Texture2D>("Textures/Terrain/shopCounter");

            player = new PlayerBall(this);

            m_SpriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            m_BGSpriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            m_FadeTexture = Content.Load<Texture2D>("Textures/black");
            m_CoinTexture = Content.Load<Texture2D>("Textures/coin");
            m_StarTexture = Content.Load<Texture2D>("Textures/star");
            m_PendantPurpleTexture = Content.Load<Texture2D>("Textures/pendant_purple");
            m_PendantYellowTexture = Content.Load<Texture2D>("Textures/pendant_yellow");
            m_PendantOrangeTexture = Content.Load<Texture2D>("Textures/pendant_orange");

            // The first Update after the splash waits one more second. The "StartScreen" request
            // makes ActuallyLoadLevel show the title screen with reset save data.
            m_TimedPause = 1.0f;
            m_RequestedLevel = "StartScreen";

            this.ActuallyLoadLevel();

            // Gives the fresh player the items and sets the three levelled items' prices to match
            // their level 1 state.
            Player.InitializeItems(ShopItems);
            RefreshLeveledItems(null);
            ZoomCamera(0);
        }

        /// <summary>
        /// Counts the found stars among the three slots of a "LevelNN" name. "Level05", for
        /// example, checks indices 12, 13 and 14. Other names give 0 found. numPossible is 3 for
        /// every name, so the result is true.
        /// </summary>
        public bool GetStarInfo(string level, out int numFound, out int numPossible)
        {
            numFound = 0;
            numPossible = 3;
            switch (level)
            {
                case "Level01":
                    if (StarsCleared[0]) { ++numFound; }
                    if (StarsCleared[1]) { ++numFound; }
                    if (StarsCleared[2]) { ++numFound; }
                    break;
                case "Level02":
                    if (StarsCleared[3]) { ++numFound; }
                    if (StarsCleared[4]) { ++numFound; }
                    if (StarsCleared[5]) { ++numFound; }
                    break;
                case "Level03":
                    if (StarsCleared[6]) { ++numFound; }
                    if (StarsCleared[7]) { ++numFound; }
                    if (StarsCleared[8]) { ++numFound; }
                    break;
                case "Level04":
                    if (StarsCleared[9]) { ++numFound; }
                    if (StarsCleared[10]) { ++numFound; }
                    if (StarsCleared[11]) { ++numFound; }
                    break;
                case "Level05":
                    if (StarsCleared[12]) { ++numFound; }
                    if (StarsCleared[13]) { ++numFound; }
                    if (StarsCleared[14]) { ++numFound; }
                    break;
                case "Level06":
                    if (StarsCleared[15]) { ++numFound; }
                    if (StarsCleared[16]) { ++numFound; }
                    if (StarsCleared[17]) { ++numFound; }
                    break;
                case "Level07":
                    if (StarsCleared[18]) { ++numFound; }
                    if (StarsCleared[19]) { ++numFound; }
                    if (StarsCleared[20]) { ++numFound; }
                    break;
                case "Level08":
                    if (StarsCleared[21]) { ++numFound; }
                    if (StarsCleared[22]) { ++numFound; }
                    if (StarsCleared[23]) { ++numFound; }
                    break;
                case "Level09":
                    if (StarsCleared[24]) { ++numFound; }
                    if (StarsCleared[25]) { ++numFound; }
                    if (StarsCleared[26]) { ++numFound; }
                    break;
                case "Level10":
                    if (StarsCleared[27]) { ++numFound; }
                    if (StarsCleared[28]) { ++numFound; }
                    if (StarsCleared[29]) { ++numFound; }
                    break;
                case "Level11":
                    if (StarsCleared[30]) { ++numFound; }
                    if (StarsCleared[31]) { ++numFound; }
                    if (StarsCleared[32]) { ++numFound; }
                    break;
                case "Level12":
                    if (StarsCleared[33]) { ++numFound; }
                    if (StarsCleared[34]) { ++numFound; }
                    if (StarsCleared[35]) { ++numFound; }
                    break;
                case "Level13":
                    if (StarsCleared[36]) { ++numFound; }
                    if (StarsCleared[37]) { ++numFound; }
                    if (StarsCleared[38]) { ++numFound; }
                    break;
                case "Level14":
                    if (StarsCleared[39]) { ++numFound; }
                    if (StarsCleared[40]) { ++numFound; }
                    if (StarsCleared[41]) { ++numFound; }
                    break;
                case "Level15":
                    if (StarsCleared[42]) { ++numFound; }
                    if (StarsCleared[43]) { ++numFound; }
                    if (StarsCleared[44]) { ++numFound; }
                    break;
                case "Level16":
                    if (StarsCleared[45]) { ++numFound; }
                    if (StarsCleared[46]) { ++numFound; }
                    if (StarsCleared[47]) { ++numFound; }
                    break;
                case "Level17":
                    if (StarsCleared[48]) { ++numFound; }
                    if (StarsCleared[49]) { ++numFound; }
                    if (StarsCleared[50]) { ++numFound; }
                    break;
                case "Level18":
                    if (StarsCleared[51]) { ++numFound; }
                    if (StarsCleared[52]) { ++numFound; }
                    if (StarsCleared[53]) { ++numFound; }
                    break;
                case "Level19":
                    if (StarsCleared[54]) { ++numFound; }
                    if (StarsCleared[55]) { ++numFound; }
                    if (StarsCleared[56]) { ++numFound; }
                    break;
                case "Level20":
                    if (StarsCleared[57]) { ++numFound; }
                    if (StarsCleared[58]) { ++numFound; }
                    if (StarsCleared[59]) { ++numFound; }
                    break;
                default: break;
            }
            return numPossible > 0;
        }
        #region Logic
        /// <summary>
        /// Queues a level change: the screen fades to black over 1 second and the music fades to
        /// silence, then Update loads the level. AwaitingLevelExit is set even when another request
        /// is already pending, but the first queued name stays.
        /// </summary>
        public void RequestLevelLoad(string name)
        {
            AwaitingLevelExit = true;
            if (m_RequestedLevel.Length > 0) { return; }
            FadeMusic(0.0f);
            m_CurFadeTime = SPLASH_FADE_TIME;
            m_FadeIn = false;
            m_RequestedLevel = name;
        }

        /// <summary>
        /// While true, Update only advances the level and the avatar, so play is frozen during the
        /// exit fade. ActuallyLoadLevel clears it.
        /// </summary>
        public bool AwaitingLevelExit;


        /// <summary>
        /// Records the current level by name and saves at once.
        /// </summary>
        public void SetCurrentLevelAsCleared()
        {
            SetLevelCleared(CurrentLevel.Name);
            SaveGame();
        }

        void SetLevelCleared(string level)
        {
            if (!m_ClearedLevels.Contains(level))
            {
                m_ClearedLevels.Add(level);
            }
        }
  
        public bool IsLevelCleared(string level)
        {
            return m_ClearedLevels.Contains(level);
        }

        public bool StarCleared(int ID)
        {
            return StarsCleared[ID];
        }
        #endregion

        #region Sign-In Handling

        /// <summary>
        /// Sound and music volumes in 0..1, adjusted in 0.05 steps by the settings menu and stored
        /// in the fifth and sixth save lines.
        /// </summary>
        float m_SFXVolume = 0.5f;
        float m_MusicVolume = 0.5f;
        /// <summary>
        /// Only the gamer mapped to logical player one matters; other pads signing out are ignored.
        /// </summary>
        void SignedInGamerSignedOut(object sender, SignedOutEventArgs e)
        {
            PlayerIndex player = e.Gamer.PlayerIndex;
            PlayerIndex loggedInPlayer = LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One);

            // This is the player we're using
            if (player == loggedInPlayer)
            {
                // A local signed in gamer has signed out, so raise the flag to go back to the title screen
                m_SignOutOccured = true;
            }
        }

        /// <summary>
        /// Shows an alert and returns to the start screen. On the title menu it resets the
        /// start-press state in place. In a menu it closes it first, and during play it only
        /// requests the StartScreen load.
        /// </summary>
        void HandleSignOut()
        {
            List<string> buttons = new List<string>();
            buttons.Add("OK");

            String text = "The profile being used for this play session has been signed out. The game will now return to the title screen.";

            Guide.BeginShowMessageBox("Profile Signed Out", text, buttons, 0, MessageBoxIcon.Alert, null, null);

            m_SignOutOccured = false;

            // return back to the title screen
            if (m_MenuState == MenuState.Title)
            {
                AwaitingStartPress = true;
                m_SaveDataExists = false;
                Global.SaveDevice = null;
                CloseMenu();
            }
            else if (m_MenuState != MenuState.None)
            {
                CloseMenu();
                QuitToTitle();
            }
            else
            {
                QuitToTitle();
            }

        }
        #endregion
        #region Save/Load
        /// <summary>
        /// Where the avatar stood on the title map, recorded when leaving it and restored on
        /// return. InitializeSaveData resets it to the origin.
        /// </summary>
        Vector3 m_LastTitlePos = new Vector3(0.0f, 5.0f, 0.0f);
        /// <summary>
        /// The shop keeper's current line, replaced by each shop action and drawn by DrawMenus.
        /// </summary>
        string m_ShopSpeech = "";
        /// <summary>
        /// Seconds before the purchase screen may open again while the avatar keeps bouncing off
        /// the trial block.
        /// </summary>
        float m_PurchaseScreenDelay = 0.1f;
        /// <summary>
        /// ReadLine returns null at the end of the stream, so a null here means the save has fewer
        /// lines than expected. The player is then told the save is corrupt, and Continue is
        /// disabled.
        /// </summary>
        bool CheckSavedValueIsValid(string val)
        {
            if (val == null)
            {
                List<string> buttons = new List<string>();
                buttons.Add("OK");

                String text = "The save data being loaded is corrupt. Please select New Game from the main menu.";
                Guide.BeginShowMessageBox("Save Data Error", text, buttons, 0, MessageBoxIcon.Error, null, null);
                m_SaveDataExists = false;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the fourteen lines SaveGame writes, in the same order. Each block returns from the
        /// callback at the first missing line. Values already read stay applied, later ones keep
        /// their current values, and m_SaveDataExists ends false. With no save file, nothing
        /// changes and m_SaveDataExists stays as it was.
        /// </summary>
        public void LoadGame()
        {
            try
            {
                if (Global.SaveDevice.FileExists(Global.containerName, Global.fileName_options))
                {
                    Global.SaveDevice.Load(
                        Global.containerName,
                        Global.fileName_options,
                        (stream) =>
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                // A new PlayerBall replaces the current one before any value is
                                // read, so the coins and item levels below are set on it.
                                player = new PlayerBall(this);

                                m_SaveDataExists = true;
                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    Player.Coins = Global.ParseInt(line);
                                    m_LastCoinCount = Player.Coins;
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    LoadLevelsClearedFromString(line);
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    LoadItemsPurchasedFromString(line);
                                    // Item effects are rebuilt only after the purchase flags are
                                    // loaded, so the new player sees the owned items.
                                    Player.InitializeItems(ShopItems);
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    LoadStarsClearedFromString(line);
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    m_SFXVolume = Global.ParseFloat(line);
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    m_MusicVolume = Global.ParseFloat(line);
                                    // Both volumes are applied with the usual 0.8 scale once the
                                    // music line has been read.
                                    MediaPlayer.Volume = m_MusicVolume * 0.8f;
                                    SoundEffect.MasterVolume = m_SFXVolume * 0.8f;
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    m_CurrentSuit = Global.ParseInt(line);
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    ZoomLevel = Global.ParseInt(line);
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    Player.SpeedBoostLevel = Global.ParseInt(line);
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    Player.MagnetLevel = Global.ParseInt(line);
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    // The saved zoom becomes the glide target, so the
                                    // title-to-avatar glide ends at the zoom the player last used.
                                    m_CamTTarget = Global.ParseFloat(line);
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    // 0 selects Midnight and 2 selects Neo; any other value
                                    // selects Normal while still indexing PresetSettings with it.
                                    // An index outside the preset array throws, and the catch
                                    // below reports the save as corrupt.
                                    bloomSettingsIndex = Global.ParseInt(line);
                                    if (bloomSettingsIndex == 0)
                                    {
                                        CurrentVisualStyle = VisualStyle.Midnight;
                                    }
                                    else if (bloomSettingsIndex == 2)
                                    {
                                        CurrentVisualStyle = VisualStyle.Neo;
                                    }
                                    else
                                    {
                                        CurrentVisualStyle = VisualStyle.Normal;
                                    }
                                    bloom.Settings = BloomSettings.PresetSettings[bloomSettingsIndex];
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    m_StyleUnlocked_Neo = Global.ParseBool(line);
                                }

                                {
                                    string line = reader.ReadLine();
                                    if (!CheckSavedValueIsValid(line))
                                        return;

                                    m_StyleUnlocked_BlackLight = Global.ParseBool(line);
                                }

                            }
                        }
                    );
                }
            }
            catch
            {
                // A save that cannot be read or parsed is reported as corrupt, like a cut-short one.
                CheckSavedValueIsValid(null);
            }
        }

        /// <summary>
        /// Captured before the asynchronous save starts, and read inside the write callback.
        /// </summary>
        int coinCountToSave = 0;
        public void SaveGame()
        {
            // On the title map the live coin count is saved. Inside a level only the checkpoint is
            // saved, so coins from an unfinished level are not written.
            coinCountToSave = CurrentLevel.Name == "Title" ? Player.Coins : m_LastCoinCount;
            try
            {
                // If the device is not ready, nothing is written and no error is shown.
                if (Global.SaveDevice.IsReady)
                {
                    Global.SaveDevice.SaveAsync(
                        Global.containerName,
                        Global.fileName_options,
                        (stream) =>
                        {
                            using (StreamWriter writer = new StreamWriter(stream))
                            {
                                // The line order must match LoadGame's reads. Numbers are written
                                // with the invariant culture so the decimal separator does not
                                // depend on the console's language.
                                writer.WriteLine(coinCountToSave.ToString(CultureInfo.InvariantCulture));
                                writer.WriteLine(GetLevelsClearedString());
                                writer.WriteLine(GetItemsPurchasedString());
                                writer.WriteLine(GetStarsClearedString());
                                writer.WriteLine(m_SFXVolume.ToString(CultureInfo.InvariantCulture));
                                writer.WriteLine(m_MusicVolume.ToString(CultureInfo.InvariantCulture));
                                writer.WriteLine(m_CurrentSuit.ToString(CultureInfo.InvariantCulture));
                                writer.WriteLine(ZoomLevel.ToString(CultureInfo.InvariantCulture));
                                writer.WriteLine(Player.SpeedBoostLevel.ToString(CultureInfo.InvariantCulture));
                                writer.WriteLine(Player.MagnetLevel.ToString(CultureInfo.InvariantCulture));
                                writer.WriteLine(m_CamT.ToString(CultureInfo.InvariantCulture));
                                writer.WriteLine(bloomSettingsIndex.ToString(CultureInfo.InvariantCulture));
                                writer.WriteLine(m_StyleUnlocked_Neo.ToString(CultureInfo.InvariantCulture));
                                writer.WriteLine(m_StyleUnlocked_BlackLight.ToString(CultureInfo.InvariantCulture));
                            }
                        }
                    );
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes a leading separator plus one separator after each name. ["Level01", "Level02"]
        /// becomes "|Level01|Level02|", and an empty list becomes "|".
        /// </summary>
        string GetLevelsClearedString()
        {
            string result = TS_SEP;
            for (int i = 0; i < m_ClearedLevels.Count; ++i)
            {
                result += m_ClearedLevels[i];
                result += TS_SEP;
            }
            return result;
        }

        /// <summary>
        /// Places the avatar at position facing backward and forces it to walk; setting both
        /// Position and NextPosition stops it from sliding back to an old next position.
        /// </summary>
        public void LockAvatar(Vector3 position)
        {
            this.Player.Position = position;
            this.Player.NextPosition = position;
            this.Player.Forward = Vector3.Backward;
            Player.ForceToWalkingX();
        }

        /// <summary>
        /// Empty entries are dropped, so the leading and trailing separators vanish and "|" gives
        /// an empty list.
        /// </summary>
        void LoadLevelsClearedFromString(string data)
        {
            m_ClearedLevels = new List<string>(data.Split(TS_SEP.ToCharArray(),
                StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Fifteen "True" or "False" entries in ShopItems order, each followed by the separator.
        /// </summary>
        string GetItemsPurchasedString()
        {
            String result = "";
            foreach (ShopItem item in ShopItems)
            {
                result += item.m_Purchased.ToString() + TS_SEP;
            }
            return result;
        }

        /// <summary>
        /// Entry i sets ShopItems[i]. A line with fewer entries leaves the remaining items as they
        /// were. A line with more entries indexes past the array, which LoadGame's catch reports as
        /// a corrupt save.
        /// </summary>
        void LoadItemsPurchasedFromString(string data)
        {
            string[] purchasedItems = data.Split(TS_SEP.ToCharArray(),
                StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < purchasedItems.Length; ++i)
            {
                ShopItems[i].m_Purchased = Global.ParseBool(purchasedItems[i]);
            }
        }

        /// <summary>
        /// Sixty "True" or "False" entries, one per star index, each followed by the separator.
        /// </summary>
        string GetStarsClearedString()
        {
            String result = "";
            for (int i = 0; i < TOTAL_STARS; ++i)
            {
                result += StarsCleared[i] + TS_SEP;
            }
            return result;
        }

        void LoadStarsClearedFromString(string data)
        {
            string[] clearedStars = data.Split(TS_SEP.ToCharArray(),
                StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < clearedStars.Length; ++i)
            {
                StarsCleared[i] = Global.ParseBool(clearedStars[i]);
            }
        }
        #endregion

        /// <summary>
        /// Swaps in the level named by m_RequestedLevel. It clears credits and fireworks, restores
        /// the coin checkpoint and starts a fade-in, then loads the level text and sets the music
        /// and light for the level. m_RequestedLevel is cleared last, so a new request is refused
        /// until the load is done.
        /// </summary>
        void ActuallyLoadLevel()
        {
            if (m_FireworksManager != null) 
            { 
                m_FireworksManager.Destroy();
                m_FireworksManager = null;
            }
            m_Credits = null;
            Player.Stop();
            Player.HeldItem = null;
            // This reset is what discards coins picked up in a level left without a checkpoint, as
            // the exit confirmation warns.
            Player.Coins = m_LastCoinCount;
            string nextLevel = m_RequestedLevel;
            m_FadeIn = true;
            m_CurFadeTime = SPLASH_FADE_TIME;
            AwaitingLevelExit = false;
            m_MenuState = MenuState.None;
            // "StartScreen" is the title map shown as a fresh start screen. The save state is
            // reset, the storage device is dropped and the main song restarts, so the next Start
            // press goes through storage selection again.
            if (nextLevel == "StartScreen")
            {
                nextLevel = "Title";
                AwaitingStartPress = true;
                m_SaveDataExists = false;
                Global.SaveDevice = null;
                InitializeSaveData();
                MediaPlayer.Play(m_MainSong);
                MediaPlayer.Volume = m_MusicVolume;
                m_CurSong = m_MainSong;
            }


            if (CurrentLevel != null)
            {
                // Leaving the title map records where the avatar stood and makes its coins the new
                // checkpoint.
                if (CurrentLevel.Name == "Title")
                {
                    this.m_LastTitlePos = this.Player.PrevPos;
                    m_LastCoinCount = Player.Coins;
                }
                CurrentLevel.Dispose();
            }
            
            // Levels are plain text files under Content/Levels named after the level, read through
            // TitleContainer.
            string levelPath = string.Format("Content/Levels/" + nextLevel + ".txt");
            using (Stream fileStream = TitleContainer.OpenStream(levelPath))
                CurrentLevel = new Level(this, Services, fileStream);
            IsCredits = CurrentLevel.Name == "Credits";
            if (IsCredits)
            {
                m_CamT = 0;
            }
            // The terrain model must carry a HeightMapInfo tag; the avatar's movement uses it, and
            // loading stops with an exception if it is absent.
            heightMapInfo = CurrentLevel.Terrain.Tag as HeightMapInfo;
            if (heightMapInfo == null)
            {
                string message = "The terrain model did not have a HeightMapInfo " +
                                    "object attached. Are you sure you are using " +
                                    "the TerrainProcessor?";
                throw new InvalidOperationException(message);
            }

            if (CurrentLevel.Name == "Title")
            {
                player.Position = m_LastTitlePos;
                player.NextPosition = m_LastTitlePos;
                if (!AwaitingStartPress && m_CurCamTransTime <= 0)
                {
                    PlaySong(m_MainSong);
                }

                // lightDir feeds DirectionalLight0 in DrawModel, so each level's lighting is
                // chosen here.
                lightDir = new Vector3(-1, -0.6400003f, -1);
            }
            else if(CurrentLevel.Name == "Credits")
            {
                m_TimedPause = 1.0f;
                m_Credits = new MazeCredits(this, m_HudFont);
                
                m_FireworksManager = new FireworkManager(this, -50, -200);
                    
                csw = new CreditsStarWall();
                csw.m_Model = Content.Load<Model>("starWall");
                csw.m_WallTexture = Content.Load<Texture2D>("Textures/Terrain/creditsWalls");
                csw.cswEffect = Content.Load<Effect>("Shaders/TexturesAndColors");
                csw.m_CWEffect_World = csw.cswEffect.Parameters["world"];
                csw.m_CWEffect_View = csw.cswEffect.Parameters["view"];
                csw.m_CWEffect_Proj = csw.cswEffect.Parameters["projection"];
                csw.m_CWEffect_UOffset = csw.cswEffect.Parameters["uOffset"];
                csw.m_TextureParameter = csw.cswEffect.Parameters["modelTexture"];
                csw.cswEffect.Parameters["glowAmount"].SetValue(0f);

                lightDir = new Vector3(1, -1, 1);
            }
            else
            {
                player.ResetPosition();
                // The number after "Level" picks the song and light: "Level07" gives 7, which
                // selects the happy song. Numbers with no case keep the previous song and light.
                int levelNum = Global.ParseInt(CurrentLevel.Name.Replace("Level", ""));
                switch (levelNum)
                {
                    case 1:
                    case 5: 
                    case 9: 
                    case 12: 
                    case 17: PlaySong(m_LevelSong_Dark); lightDir = new Vector3(1, -0.01999933f, 0.4199992f); break;
                    case 4: 
                    case 8: 
                    case 14: 
                    case 18: PlaySong(m_LevelSong_Bubbly); lightDir = new Vector3(1, -1, -1); break;
                    case 3: 
                    case 7: 
                    case 13: 
                    case 16: PlaySong(m_LevelSong_Happy); lightDir = new Vector3(-0.65f, -0.39f, -0.02f); break;
                    case 6: 
                    case 11: 
                    case 19: PlaySong(m_LevelSong_Tech); lightDir = new Vector3(-1, -1, 1); break;
                    case 2: 
                    case 10: 
                    case 15: PlaySong(m_LevelSong_circusBox); lightDir = new Vector3(-0.3899993f, -1, 1); break;
                    case 20: PlaySong(m_LevelSong_Final); lightDir = new Vector3(-0.75f, -1, 1); break;
                    default: break;
                }
            }
            m_RequestedLevel = "";

        }

        void ReloadCurrentLevel()
        {
            RequestLevelLoad(CurrentLevel.Name);
        }

        /// <summary>
        /// Resets progress to a new game. All purchases and stars are cleared, item levels go back
        /// to 1, the volumes to 0.5, the coin checkpoint to 0 and the suit to 4. The three keys
        /// (indices 12 to 14) count as owned from the start. The style unlock flags are not reset
        /// here.
        /// </summary>
        void InitializeSaveData()
        {
            for (int i = 0; i < ShopItems.Length; ++i)
            {
                ShopItems[i].m_Purchased = false;
            }
            for(int i = 0; i < TOTAL_STARS; ++i)
            {
                StarsCleared[i] = false;
            }
            ZoomLevel = 1;
            Player.SpeedBoostLevel = 1;
            Player.MagnetLevel = 1;
            m_CamTTarget = 0.5f;
            m_ClearedLevels.Clear();
            m_LastCoinCount = 0;
            m_LastTitlePos = Vector3.Zero;
            m_SFXVolume = 0.5f;
            m_MusicVolume = 0.5f;
            m_SaveDevice = null;
            ShopItems[12].m_Purchased = true;
            ShopItems[13].m_Purchased = true;
            ShopItems[14].m_Purchased = true;
            m_CurrentSuit = 4;
            // A fresh PlayerBall carries none of the old session's coins or items, and receives
            // the reset purchase list.
            player = new PlayerBall(this);
            player.InitializeItems(ShopItems);
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Runs a chain of gates, each of which can end the frame: the system guide overlay,
            // sign-out, the title-close fade, the splash, the timed pause, the level fade, the
            // storage prompt, the start press and the level-exit freeze. After these come unlock
            // notifications, menus and finally gameplay. The camera is updated at the end of a
            // normal frame.
            float totalSecs = (float)gameTime.ElapsedGameTime.TotalSeconds;
            try
            {
                // While the system guide is visible, only gamer services are updated so the game
                // stays paused behind it; exceptions from the check are swallowed.
                if (Guide.IsVisible)
                {
                    m_GamerServices.Update(gameTime);
                    return;
                }
            }
            catch
            {
            }
       
            base.Update(gameTime);

            if (m_SignOutOccured)
            {
                HandleSignOut();
                return;
            }
            if (m_CurMovePauseTimer > 0) { m_CurMovePauseTimer -= totalSecs; }
            #region Music/Camera Updates
            UpdateMusic(gameTime);
            #endregion
            // A fade-out that starts on the title map toward anything but the start screen is run
            // here instead of below. When it ends, ActuallyBeginGame loads the level and starts
            // the camera glide.
            if(m_CurFadeTime > 0.0f && !m_FadeIn && CurrentLevel.Name == "Title" && m_RequestedLevel != "StartScreen")
            {
                UpdateTitleScreenClose(totalSecs);
                return;
            }

            #region Timer and Splash Updates
            // Nothing but the splash countdown runs until the splash finishes.
            if (m_SplashTime > 0)
            {
                m_SplashTime -= totalSecs;
                return;
            }
            if (m_TimedPause > 0)
            {
                m_TimedPause -= totalSecs;
                if (m_TimedPause <= 0 && IsCredits)
                {
                    PlaySong(m_CreditsSong);
                }
                return;
            }
            // The fade runs for 1 second. With 0.25 second left, alpha is 0.25 when fading in and
            // 0.75 when fading out. At the end of a fade-out with a level queued, the level loads;
            // at the end of a fade-in the overlay is cleared to 0.
            if (m_CurFadeTime > 0)
            {
                m_CurFadeTime -= totalSecs;
                m_CurFadeAlpha = m_CurFadeTime / SPLASH_FADE_TIME;
                if (!m_FadeIn)
                {
                    m_CurFadeAlpha = 1.0f - m_CurFadeAlpha;
                }
                if (m_CurFadeTime <= 0)
                {
                    if (!m_FadeIn)
                    {
                        if (m_RequestedLevel.Length > 0)
                        {
                            ActuallyLoadLevel();
                            return;
                        }
                    }
                    else
                    {
                        m_CurFadeAlpha = 0.0f;
                    }
                    return;
                }
            }
            #endregion

            if (m_IsEndingSequence)
            {
                UpdateEndingSequence(totalSecs);
            }
            #region Launch Storage Request
            // Once the selector has set Global.SaveDevice, the save is loaded and the title menu
            // opens. The cursor starts on Continue if a save exists, otherwise on New Game.
            if (m_AwaitingStorageDevice)
            {
                if (Global.SaveDevice != null)
                {
                    AwaitingStartPress = false;
      
                    LoadGame();
                    m_Menus[MenuState.Title].m_Entries[1].Enabled = m_SaveDataExists;
                    m_MenuState = MenuState.Title;
                    m_Menus[MenuState.Title].m_CurActive = m_SaveDataExists ? 1 : 0;
                    m_AwaitingStorageDevice = false;
                }
                else
                {
                    // No device yet: prompt again and wait 2 seconds. PromptMe removes any device
                    // component added by an earlier prompt.
                    PromptMe();
                    m_TimedPause = 2.0f;
                }
                return;
            }
            #endregion
            #region Start Button Check
            if (AwaitingStartPress)
            {
                m_CurPressStartTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (m_CurPressStartTime > 0.75f)
                {
                    m_CurPressStartTime = 0.0f;
                    // After the swap, the previous target is set to the opposite colour, so each
                    // 0.75-second cycle blends from the old target to the new one.
                    m_CurPressStartColorTarget = 
                        m_CurPressStartColorTarget == Color.Yellow ? Color.LightBlue : Color.Yellow;
                    m_PrevPressStartColorTarget = 
                        m_CurPressStartColorTarget == Color.Yellow ? Color.LightBlue : Color.Yellow;
                }
                float ratio = m_CurPressStartTime / 0.75f;
                m_CurPressStartColor = Color.Lerp(m_PrevPressStartColorTarget, m_CurPressStartColorTarget, ratio);
                // Any of the four pads can claim the game with Start.
                for (int i = 0; i < 4; ++i)
                {
                    CheckForStartPress((PlayerIndex)i);
                }
                UpdateCamera(gameTime);
                return;
            }
            #endregion
            #region Launch requested level loading if awaiting
            if (AwaitingLevelExit)
            {
                CurrentLevel.Update(gameTime);
                player.Update(gameTime);
                return;
            }
            #endregion
            m_Controller.Update(gameTime);

            // Only the first pop-up is updated. When the last one finishes, the game returns to
            // the start screen, and an empty queue returns there at once.
            if (IsNotifyingUnlockables)
            {
                if (m_UnlockableNotifications.Count > 0)
                {
                    bool finished;
                    m_UnlockableNotifications[0].Update(totalSecs, out finished);
                    if (finished)
                    {
                        m_UnlockableNotifications.RemoveAt(0);
                        if (m_UnlockableNotifications.Count <= 0)
                        {
                            IsNotifyingUnlockables = false;
                            QuitToTitle();
                        }
                    }
                }
                else {
                    QuitToTitle();
                    IsNotifyingUnlockables = false;
                    return;
                }
            }

            // One shared countdown limits cursor repeat in the shop and the settings sliders.
            if (m_CurDPadDelay > 0) { m_CurDPadDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds; }

            #region Handle main game updates (in-game)
            // Gameplay and menus wait for the fade to finish, except in the credits, which run
            // under the fade.
            if (m_CurFadeTime <= 0 || IsCredits)
            {
                    
                #region Menu input and logic
                if (m_MenuState != MenuState.None)
                {
                    UpdateMenus(gameTime);
                    return;
                }
                #endregion


                //Check to see if we need to pause the game
                if (!IsCredits && !m_IsEndingSequence && !IsNotifyingUnlockables)
                {
                    if (Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Enter) || m_Controller.Start.IsDown())
                    {
                        m_MenuState = MenuState.Pause;
                    }
                }
                if (m_MenuState == MenuState.None && CurrentLevel.Name == "Title")
                {
                    if (Vector3.Distance(player.NextPosition, m_ShopPos + m_ShopOffset) < m_ShopRadius)
                    {
                        TipString = "                         Press " + TOKEN_A_BUTTON + " to enter shop";
                        if (m_Controller.A.IsDown())
                        {
                            // Owning the Membership Card (index 3) changes only the greeting here.
                            m_ShopSpeech = ShopItems[3].m_Purchased ? "You get the special membership discount! What would you like?" :
                                "Welcome to the items shop. What would you like?";
                            m_MenuState = MenuState.Store;
                            RefreshLeveledItems(null);
                        }
                    }
                    // Inside this X/Z rectangle on the title map, the avatar is bounced back.
                    if (player.NextPosition.Z > -201.8f && player.NextPosition.Z < -139.45f
                            && player.NextPosition.X > -125.1f && player.NextPosition.X < -31.3f)
                    {
                        Player.Bounce();
                    }
                }
                player.Update(gameTime);
                if (m_PurchaseScreenDelay > 0)
                {
                    m_PurchaseScreenDelay -= totalSecs;
                }
                // In trial mode the avatar bounces off the trial block area, and the purchase
                // screen opens at most once per 0.1 second while it keeps pushing.
                if (CurrentLevel.Name == "Title" && Guide.IsTrialMode
                    && m_TrialBlockArea.Contains((int)player.NextPosition.X, (int)player.NextPosition.Z))
                {
                    player.Bounce();
                    if (m_PurchaseScreenDelay <= 0)
                    {
                        ShowPurchaseScreen();
                        m_PurchaseScreenDelay = 0.1f;
                    }
                }
                
                // The level is updated between the avatar's update and ApplyMovement, so the
                // level's objects act on the avatar before its movement is committed.
                CurrentLevel.Update(gameTime);
                player.ApplyMovement();
                if (IsCredits)
                {
                    UpdateCredits(gameTime);
                }
                else if (m_CurMovePauseTimer <= 0 && !m_IsEndingSequence)
                {
                    HandleInput(gameTime);
                }
                #endregion
            }
            UpdateCamera(gameTime);

        }
        #endregion

        int bloomSettingsIndex = 1;
        Vector3 lightDir = Vector3.One;

        /// <summary>
        /// If the pad that pressed Start belongs to a signed-in gamer, that pad becomes logical
        /// player one and storage selection begins. Otherwise the sign-in guide opens for one
        /// player.
        /// </summary>
        void CheckForStartPress(PlayerIndex plyrIndex)
        {
            if (GamePad.GetState(plyrIndex).Buttons.Start == ButtonState.Pressed)
            {
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == plyrIndex)
                    {
                        // make sure that plyrIndex is our logged in player
                        LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, plyrIndex);

                        // request the player's save device selector
                        m_AwaitingStorageDevice = true;
                        return;
                    }
                }
                Guide.ShowSignIn(1, false);
            }

        }

        /// <summary>
        /// The credits level's first object is the moving anchor. The camera and the star wall
        /// follow a point 150 units behind it on X, and the wall's transform and camera matrices
        /// are pushed into its effect each update.
        /// </summary>
        void UpdateCredits(GameTime gameTime)
        {
            m_Credits.Update(gameTime);
            Vector3 playerPos = CurrentLevel.m_Objects[0].Position;

            m_CreditsChaseTarget = playerPos - new Vector3(150,0,0);
            csw.m_CWEffect_World.SetValue(Matrix.CreateTranslation(m_CreditsChaseTarget));
            csw.m_CWEffect_Proj.SetValue(Camera.Projection);
            csw.m_CWEffect_View.SetValue(Camera.View);
            csw.m_TextureParameter.SetValue(csw.m_WallTexture);

            csw.m_CurOffset += CreditsStarWall.m_ScrollSpeed;
            csw.m_CWEffect_UOffset.SetValue(-csw.m_CurOffset);

            if(m_FireworksManager != null)
            {
                m_FireworksManager.LaunchZone_X_Min = (int)playerPos.X - 700;
                // Fireworks launch from 700 units behind the scrolling credits object to 10 units
                // behind it.
                m_FireworksManager.LaunchZone_X_Max = (int)playerPos.X - 10;
                m_FireworksManager.Update(gameTime);
            }
        }
        void UpdateTitle(GameTime gameTime)
        {
        }

        /// <summary>
        /// A on the selected item buys it if it is not owned and the coins suffice, then applies
        /// it. Applying sets the visual style for keys, raises the zoom level for Zoom Out, and
        /// otherwise hands the item to the player. B or Back saves, makes the coins the checkpoint
        /// and closes. The D-pad or left stick moves a five-column cursor that wraps.
        /// </summary>
        void UpdateStore(GameTime gameTime)
        {
            ShopItem item = ShopItems[m_CurItem];
            bool unlock =
                item.m_Name == "Yellow Key" && !m_StyleUnlocked_Neo ||
                 item.m_Name == "Blue Key" && !m_StyleUnlocked_BlackLight;
            // Captured before buying, so a fresh purchase can be told apart from selecting an item
            // already owned.
            bool purchaseStateAlready = item.m_Purchased;
            if (m_Controller.A.IsDown())
            {
                if (!purchaseStateAlready)
                {
                    // A purchase needs at least the full price: 200 coins buy the 200-coin Yellow
                    // Suit and leave 0.
                    if (item.Price <= Player.Coins)
                    {
                        m_PurchaseSound.Play();
                        Player.Coins -= item.Price;
                        item.m_Purchased = true;
                    }
                    else
                    {
                        m_ShopSpeech = "Sorry, you don't have enough money for that. Anything else you'd like?";
                    }
                }
                if (item.m_Purchased)
                {

                    // Style keys count as owned from a new game, so a locked key reaches this
                    // branch and gets the not-available reply without being applied.
                    if (unlock) { m_ShopSpeech = "Sorry, that item is not available yet. Anything else you'd like?"; }
                    else
                    {
                        m_ShopSpeech = item.m_Name == "Membership Card" ? "Great choice! Now you'll get the special membership discount!" :
                            "Thank you. Is there anything else you'd like?";
                        // Keys are excluded because selecting an owned key is how the style is
                        // switched. Levelled items only show as owned at level 10, so their
                        // message is about the highest level.
                        if (purchaseStateAlready && !(item.m_Name == "Yellow Key")
                            && !(item.m_Name == "Blue Key")
                            && !(item.m_Name == "Red Key"))
                        {
                            if (item.m_Name == "Zoom Out" || item.m_Name == "Red Suit" || item.m_Name == "Speed Boost")
                            {
                                m_ShopSpeech = "Looks like you already own the highest level of that item.";
                            }
                            else { m_ShopSpeech = "You've already purchased that item."; }
                        }

                        if (item.m_Name == "Zoom Out")
                        {
                            ZoomLevel = Math.Min(ZoomLevel+1, MAX_ITEM_LEVEL);

                        }
                        else if (item.m_Name == "Yellow Key")
                        {
                            CurrentVisualStyle = VisualStyle.Neo;
                            bloomSettingsIndex = 2;
                        }
                        else if (item.m_Name == "Blue Key")
                        {
                            CurrentVisualStyle = VisualStyle.Midnight;
                            bloomSettingsIndex = 0;
                        }
                        else if (item.m_Name == "Red Key")
                        {
                            CurrentVisualStyle = VisualStyle.Normal;
                            bloomSettingsIndex = 1;
                        }
                        else
                        {
                            Player.ApplyItem(item);
                        }
                        // The bloom preset is reapplied after every selection; for items other
                        // than keys the index is unchanged.
                        bloom.Settings = BloomSettings.PresetSettings[bloomSettingsIndex];
                        // For a levelled item this clears its owned flag and sets the next price,
                        // so it can be bought again. Buying Zoom Out at level 1 for 20 raises
                        // ZoomLevel to 2, and the next level costs 90.
                        RefreshLeveledItems(item);

                    }
                }
            }
            if (m_Controller.B.IsDown() || m_Controller.Back.IsDown())
            {
                SaveGame();
                m_LastCoinCount = Player.Coins;
                CloseMenu();
            }
            bool sfx = false;
            if (m_Controller.Up.IsHeld() || m_Controller.LStick.Y > 0.5)
            {
                if (m_CurDPadDelay <= 0)
                {
                    // Rows are five items wide on a 15-item list. Up from item 2 wraps to 12 (2 +
                    // 15 - 5), down from 12 wraps to 2, left from 0 goes to 14, and right from 14
                    // goes to 0.
                    m_CurItem = m_CurItem - 5 >= 0 ? m_CurItem - 5 : m_CurItem + ShopItems.Length - 5;
                    m_CurDPadDelay = m_TotalDPadDelay;
                    sfx = true;
                }
            }
            if (m_Controller.Down.IsHeld() || m_Controller.LStick.Y < -0.5)
            {
                if (m_CurDPadDelay <= 0)
                {
                    m_CurItem = m_CurItem + 5 < ShopItems.Length ? m_CurItem + 5 : m_CurItem + 5 - ShopItems.Length;
                    m_CurDPadDelay = m_TotalDPadDelay;
                    sfx = true;
                }
            }
            if (m_Controller.Left.IsHeld() || m_Controller.LStick.X < -0.5)
            {
                if (m_CurDPadDelay <= 0)
                {
                    m_CurItem = m_CurItem - 1 >= 0 ? m_CurItem - 1 : ShopItems.Length - 1;
                    m_CurDPadDelay = m_TotalDPadDelay;
                    sfx = true;
                }
            }
            if (m_Controller.Right.IsHeld() || m_Controller.LStick.X > 0.5)
            {
                if (m_CurDPadDelay <= 0)
                {
                    m_CurItem = m_CurItem + 1 < ShopItems.Length ? m_CurItem + 1 : 0;
                    m_CurDPadDelay = m_TotalDPadDelay;
                    sfx = true;
                }
            }
            // At most one selection sound per update, even if several directions moved the cursor.
            if (sfx) { m_MenuSelectionChanged.Play(); }
        }

        /// <summary>
        /// With null, all three levelled items are updated: Speed Boost, Zoom Out and Red Suit.
        /// Otherwise only the given item is updated, and only if it is one of them. Each gets the
        /// price for its next level, from 20 at level 1 up to 3000 at level 9. At level 10 it is
        /// marked owned, which the shop shows as maxed.
        /// </summary>
        void RefreshLeveledItems(ShopItem item)
        {
            bool refreshAll = item == null;
            #region SpeedBoost
            if (refreshAll) { foreach (ShopItem refItem in ShopItems) { if (refItem.m_Name == "Speed Boost") { item = refItem; break; } } }
            if (item.m_Name == "Speed Boost")
            {
                item.m_Purchased = false;
                switch (Player.SpeedBoostLevel)
                {
                    case 1: item.Price = 20; break;
                    case 2: item.Price = 90; break;
                    case 3: item.Price = 300; break;
                    case 4: item.Price = 700; break;
                    case 5: item.Price = 1200; break;
                    case 6: item.Price = 1600; break;
                    case 7: item.Price = 2000; break;
                    case 8: item.Price = 2500; break;
                    case 9: item.Price = 3000; break;
                    case 10: item.m_Purchased = true; break;
                    default: break;
                }
            }
            
            #endregion
            #region Zoom
            if (refreshAll) { foreach (ShopItem refItem in ShopItems) { if (refItem.m_Name == "Zoom Out") { item = refItem; break; } } }
            if (item.m_Name == "Zoom Out")
            {
                item.m_Purchased = false;
                switch (ZoomLevel)
                {
                    case 1: item.Price = 20; break;
                    case 2: item.Price = 90; break;
                    case 3: item.Price = 300; break;
                    case 4: item.Price = 700; break;
                    case 5: item.Price = 1200; break;
                    case 6: item.Price = 1600; break;
                    case 7: item.Price = 2000; break;
                    case 8: item.Price = 2500; break;
                    case 9: item.Price = 3000; break;
                    case 10: item.m_Purchased = true; break;
                    default: break;
                }
            }
            #endregion
            #region Magnet
            if (refreshAll) { foreach (ShopItem refItem in ShopItems) { if (refItem.m_Name == "Red Suit") { item = refItem; break; } } }
            if (item.m_Name == "Red Suit")
            {
                item.m_Purchased = false;
                switch (Player.MagnetLevel)
                {
                    case 1: item.Price = 20; break;
                    case 2: item.Price = 90; break;
                    case 3: item.Price = 300; break;
                    case 4: item.Price = 700; break;
                    case 5: item.Price = 1200; break;
                    case 6: item.Price = 1600; break;
                    case 7: item.Price = 2000; break;
                    case 8: item.Price = 2500; break;
                    case 9: item.Price = 3000; break;
                    case 10: item.m_Purchased = true; break;
                    default: break;
                }
            }
            #endregion
        }

        /// <summary>
        /// The store is handled on its own. Every other state updates its Menu, and the settings
        /// screen also reads the sliders.
        /// </summary>
        void UpdateMenus(GameTime gameTime)
        {
            if (m_MenuState == MenuState.Store)
            {
                UpdateStore(gameTime);
                return;
            }

            // If trial mode has ended while the title menu shows, the Purchase entry is removed
            // and the cursor is put back on Continue or New Game.
            if (m_MenuState == MenuState.Title && 
                m_Menus[m_MenuState].m_Entries.Count > 3 && 
                !Guide.IsTrialMode)
            {
                m_Menus[m_MenuState].m_Entries.RemoveAt(3);
                m_Menus[m_MenuState].m_CurActive = m_SaveDataExists ? 1 : 0;
            }

            m_Menus[m_MenuState].Update(gameTime);
            if (m_MenuState == MenuState.Settings)
            {
                UpdateSettings(gameTime);
            }
        }
        /// <summary>
        /// Left or right changes the selected volume by 0.05 no more often than every 0.1 second,
        /// clamped to 0..1. A tick plays only when the value can still move in that direction.
        /// </summary>
        void UpdateSettings(GameTime gameTime)
        {
            Menu menu = m_Menus[MenuState.Settings];

            float amount = 0;

            if (m_Controller.Right.IsHeld() && m_CurDPadDelay <= 0)
            {
                m_CurDPadDelay = m_TotalDPadDelay * 0.5f;
                amount = 0.05f;
            }
            else if (m_Controller.Left.IsHeld() && m_CurDPadDelay <= 0)
            {
                m_CurDPadDelay = m_TotalDPadDelay * 0.5f;
                amount = -0.05f;
            }
            if (menu.m_CurActive == 0)
            {
                if (amount > 0 && m_SFXVolume < 1 || amount < 0 && m_SFXVolume > 0)
                {
                    m_SFXVolume = MathHelper.Clamp(m_SFXVolume + amount, 0.0f, 1.0f);
                    SoundEffect.MasterVolume = m_SFXVolume * 0.8f;
                    m_TickSound.Play();
                }
            }
            else if (menu.m_CurActive == 1 && amount != 0)
            {
                if (amount > 0 && m_MusicVolume < 1 || amount < 0 && m_MusicVolume > 0)
                {
                    m_MusicVolume = MathHelper.Clamp(m_MusicVolume + amount, 0.0f, 1.0f);
                    MediaPlayer.Volume = m_MusicVolume * 0.8f;
                    m_TickSound.Play();
                }
            }
            UpdateOptionsText();
        }

        const string SOUND_VOL_OPTION = "Sound Volume   ";
        const string MUSIC_VOL_OPTION = "Music Volume    ";

        const int NUM_VOL_TICKS = 20;
        /// <summary>
        /// Turns each volume into a 20-character bar of 'I' and '.': a volume of 0.5 gives 10 'I's
        /// followed by 10 dots. The bars replace the first two settings entries' text.
        /// </summary>
        void UpdateOptionsText()
        {
            string soundVol = SOUND_VOL_OPTION;
            Menu menu = m_Menus[MenuState.Settings];
            int numVolTicks = (int)(m_SFXVolume * NUM_VOL_TICKS);
            for (int i = 0; i < NUM_VOL_TICKS; ++i)
            {
                soundVol += i < numVolTicks ? 'I' : '.';
            }
            menu.m_Entries[0].m_String = soundVol;

            soundVol = MUSIC_VOL_OPTION;
            numVolTicks = (int)(m_MusicVolume * NUM_VOL_TICKS);
            for (int i = 0; i < NUM_VOL_TICKS; ++i)
            {
                soundVol += i < numVolTicks ? 'I' : '.';
            }
            menu.m_Entries[1].m_String = soundVol;
        }

        /// <summary>
        /// The chase target and offsets are refreshed before the camera steps, so the step uses
        /// this frame's target.
        /// </summary>
        void UpdateCamera(GameTime gameTime)
        {
            UpdateCameraChaseTarget(gameTime);
            Camera.Update(gameTime);
            Camera.Reset();
        }
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>

        protected override void Draw(GameTime gameTime)
        {
            // During the splash only the logo is drawn, faded from black. With 2.5 seconds left
            // the brightness is 0.5, and with 0.4 left it is 0.4.
            if (m_SplashTime > 0 )
            {
                m_SpriteBatch.Begin();
                float alpha = 1.0f;
                if (m_SplashTime < SPLASH_FADE_TIME)
                {
                    alpha = m_SplashTime / SPLASH_FADE_TIME;
                }
                else if (m_SplashTime > (TOTAL_SPLASH_TIME - SPLASH_FADE_TIME))
                {
                    alpha = (TOTAL_SPLASH_TIME - m_SplashTime) / SPLASH_FADE_TIME;
                }
                Color c = Color.Lerp(Color.Black, Color.White, alpha);
                m_SpriteBatch.Draw(SplashTexture, graphics.GraphicsDevice.Viewport.Bounds, c);
                m_SpriteBatch.End();
                return;
            }

            // The 3D scene is drawn after bloom.BeginDraw so the bloom component can process it
            // when base.Draw runs the components.
            bloom.BeginDraw();
            GraphicsDevice device = graphics.GraphicsDevice;
            device.BlendState = BlendState.AlphaBlend;
            device.DepthStencilState = DepthStencilState.DepthRead;

            device.Clear(Color.Black); 


            // Set the texture address mode to "wrap" as that's how the textures have been tiled within the artist modelling tools
            graphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            // The title screen and title menu are 2D only. The title image darkens with the fade.
            // "Press Start" appears once the fade is done and no storage prompt is pending. While
            // the title menu fades out, only its active entry is drawn.
            if (AwaitingStartPress || m_MenuState == MenuState.Title)
            {
                m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
                m_SpriteBatch.Draw(TitleTexture, graphics.GraphicsDevice.Viewport.Bounds, Color.Lerp(Color.Black, Color.White, (1.0f - m_CurFadeAlpha)));
                if (AwaitingStartPress && !m_AwaitingStorageDevice && m_CurFadeAlpha <= 0.0f)
                {
                    m_SpriteBatch.DrawString(m_HudFont, "Press Start", new Vector2(566, 530), m_CurPressStartColor);
                }
                if (m_MenuState == MenuState.Title)
                {
                    if (m_CurFadeAlpha > 0.0f && !m_FadeIn)
                    {
                        m_Menus[m_MenuState].DrawActiveOnly(m_SpriteBatch,
                            Color.Lerp(Color.Black, Color.White, (1.0f - m_CurFadeAlpha)));
                    }
                    else {
                        m_Menus[m_MenuState].Draw(m_SpriteBatch);
                    }
                }
                m_SpriteBatch.End();

                base.Draw(gameTime);
                return;
            }
            //Clears the screen with the bg color
            if (CurrentLevel != null)
            {
                if (CurrentLevel.BackgroundImage != null)
                {
                    m_BGSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                    Texture2D tex = CurrentLevel.BackgroundImage;
                    m_BGSpriteBatch.Draw(tex, base.GraphicsDevice.Viewport.Bounds, Color.White);
                    m_BGSpriteBatch.End();
                    graphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
                }
                device.BlendState = BlendState.AlphaBlend;
                // The 3D models need depth writes, replacing the read-only depth state set for the
                // background.
                device.DepthStencilState = DepthStencilState.Default;
                DrawModel(CurrentLevel.Terrain, Matrix.Identity, null, null, false);
                if (m_MenuState != MenuState.Title)
                {
                    if (IsCredits)
                    {
                        DrawModel(
                            csw.m_Model,
                            Matrix.CreateTranslation(m_CreditsChaseTarget),
                            csw.m_WallTexture, Color.White, csw.cswEffect, false);
                        m_FireworksManager.Draw();
                    }
                    foreach (MazeObject obj in CurrentLevel.m_Objects)
                    {
                        if (obj.IsAlive && obj.ShouldDraw)
                        {
                            obj.PreDraw(gameTime);
                            if (!obj.CustomDrawOnly)
                            {
                                // Objects without a texture are drawn with their vertex colours.
                                DrawModel(obj.Model, obj.Matrix, obj.Texture, obj.Color, obj.CustomEffect, obj.Texture == null);
                            }
                            obj.PostDraw(gameTime);
                        }
                    }
                    if(CurrentLevel.Name == "Title")
                    {
                        DrawModel(
                            shopFace,
                            Matrix.CreateRotationZ(0) * Matrix.CreateRotationX(-1.2f) * Matrix.CreateRotationY(0) *
                            Matrix.CreateTranslation(m_ShopPos), shopFaceTexture, Color.White, false
                            );
                        DrawModel(
                            shopCounter,
                            Matrix.CreateTranslation(m_ShopPos - new Vector3(0, 4, 0)),
                            shopCounterTexture, Color.White, false
                            );
                        if (Guide.IsTrialMode)
                        {
                            DrawModel(
                                m_TrialBlock,
                                Matrix.CreateScale(0.5f, 0.75f, 1.25f) * Matrix.CreateTranslation(m_TrialBlockPos),
                                m_TrialBlockTexture, Color.White, false
                                );   
                        }
                    }
                    Player.DrawAvatar();
                }
            }
            // Runs the components' drawing, bloom included. The sprites drawn after it therefore
            // lie on top of the bloomed scene.
            base.Draw(gameTime);
            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            {
#region Unlock Notifications
                if (IsNotifyingUnlockables && m_UnlockableNotifications.Count > 0)
                {
                    UnlockableNotification notification = m_UnlockableNotifications[0];
                    Texture2D tex = notification.m_Image;
                    Rectangle rect = new Rectangle(
                        base.GraphicsDevice.Viewport.Bounds.Center.X - (int)(tex.Width * 0.5f),
                        base.GraphicsDevice.Viewport.Bounds.Center.Y - (int)(tex.Height * 0.5f),
                        tex.Width, tex.Height
                        );
                    m_SpriteBatch.Draw(tex, rect, new Color(1.0f, 1.0f, 1.0f, notification.m_CurAlpha));
                }
#endregion
                // Menus take precedence over the credits text, which takes precedence over the
                // gameplay HUD. The HUD is hidden while waiting for Start.
                if (m_MenuState != MenuState.None) //Draw menus
                {
                    DrawMenus();
                }
                else if(IsCredits)
                {
                    m_Credits.Draw(m_SpriteBatch);
                }
                else if (!AwaitingStartPress) //draw hud
                {
                    DrawCoinHUD();



                    Vector2 pos = new Vector2(
                        base.GraphicsDevice.Viewport.TitleSafeArea.Right - 200,
                        base.GraphicsDevice.Viewport.TitleSafeArea.Top);
                    // Owned pendants are drawn left of the star icon, each one purple-pendant
                    // width further left.
                    if (Player.UnlockedItem("Lava Boots"))
                    {
                        m_SpriteBatch.Draw(m_PendantPurpleTexture, pos - new Vector2(m_PendantPurpleTexture.Width, 0), Color.White);
                    }
                    if (Player.UnlockedItem("Eye Suit"))
                    {
                        m_SpriteBatch.Draw(m_PendantYellowTexture, pos - new Vector2(2 * m_PendantPurpleTexture.Width, 0), Color.White);
                    }
                    if (Player.UnlockedItem("Marble Suit"))
                    {
                        m_SpriteBatch.Draw(m_PendantOrangeTexture, pos - new Vector2(3 * m_PendantPurpleTexture.Width, 0), Color.White);
                    }
                    m_SpriteBatch.Draw(m_StarTexture, pos, Color.White);

                    // Each count is drawn twice, black 2 pixels down and right and then white on
                    // top, to give a shadow.
                    DrawStarCount(Color.Black, new Vector2(2, 2));
                    DrawStarCount(Color.White, new Vector2(0, 0));
                    DrawStarInfo();
                    DrawTipString();
                }
                // In play the HUD branch has already drawn and cleared the tip, so this call draws
                // tips set while menus or credits show.
                if(m_MenuState != MenuState.Title)
                {
                    DrawTipString(); //draw tooltips
                }
                // The fade overlay is drawn last so it covers the HUD and menus too.
                if (m_CurFadeAlpha > 0 )
                {
                    m_SpriteBatch.Draw(m_FadeTexture, graphics.GraphicsDevice.Viewport.Bounds,
                        new Color(0.0f, 0.0f, 0.0f, m_CurFadeAlpha));
                }
            }
            m_SpriteBatch.End();
        }

        void DrawCoinHUD()
        {
            Vector2 pos = new Vector2(
                        base.GraphicsDevice.Viewport.TitleSafeArea.Left + 25,
                        base.GraphicsDevice.Viewport.TitleSafeArea.Top);
            m_SpriteBatch.Draw(m_CoinTexture, pos, Color.White);

            DrawCoinCount(Color.Black, new Vector2(2, 2));
            DrawCoinCount(Color.White, new Vector2(0, 0));
        }

        void DrawCoinCount(Color color, Vector2 offset)
        {
            Vector2 pos = new Vector2(
                        base.GraphicsDevice.Viewport.TitleSafeArea.Left + 25,
                        base.GraphicsDevice.Viewport.TitleSafeArea.Top);
            pos += offset;

            m_SpriteBatch.DrawString(m_HudFont, Player.Coins + "",
                pos + new Vector2(50, 16), color);
        }
        void DrawStarCount(Color color, Vector2 offset)
        {
            Vector2 pos = new Vector2(
                        base.GraphicsDevice.Viewport.TitleSafeArea.Right - 200,
                        base.GraphicsDevice.Viewport.TitleSafeArea.Top);
            pos += offset;

            m_SpriteBatch.DrawString(m_HudFont, NumStarsCleared + "/" + TOTAL_STARS,
                pos + new Vector2(48, 16), color);
        }

        /// <summary>
        /// Centres a row of found and not-found star images, 4 pixels apart. Three stars of width w
        /// span 3w + 8. Both counts are zeroed afterward.
        /// </summary>
        void DrawStarInfo()
        {
            if (m_StarInfoNumPossible < 1) { return; }
            Vector2 pos = new Vector2(
                base.GraphicsDevice.Viewport.TitleSafeArea.Center.X - m_ToolTipFrame.Width / 2,
                base.GraphicsDevice.Viewport.TitleSafeArea.Bottom - m_StarInfoFrame.Height - 50);
            m_SpriteBatch.Draw(m_StarInfoFrame, pos, Color.White);

            float stars_size = m_StarInfoNumPossible * m_StarInfoFound.Width + 4 * (m_StarInfoNumPossible - 1);
            pos.X = base.GraphicsDevice.Viewport.TitleSafeArea.Center.X - stars_size * 0.5f;

            for (int i = 0; i < m_StarInfoNumPossible; ++i)
            {
                Texture2D tex = m_StarInfoNumFound > i ? m_StarInfoFound : m_StarInfoNotFound;
                m_SpriteBatch.Draw(tex, pos, Color.White);
                pos.X += m_StarInfoFound.Width;
                if (i != m_StarInfoNumPossible - 1)
                {
                    pos.X += 4;
                }
            }

            m_StarInfoNumPossible = 0;
            m_StarInfoNumFound = 0;
        }

        /// <summary>
        /// Splits the tip on TS_SEP and draws each part left to right. "Press |[A]| to enter shop"
        /// gives "Press ", the A button image and " to enter shop". Text advances about 10 pixels
        /// per character, so leading spaces in tip strings act as padding. The frame behind the tip
        /// is drawn only during play.
        /// </summary>
        void DrawTipString()
        {
            if (TipString.Length < 1) { return; }

            Vector2 pos = new Vector2(base.GraphicsDevice.Viewport.TitleSafeArea.Left + 150, 
                base.GraphicsDevice.Viewport.TitleSafeArea.Bottom - m_ButtonImage_A.Height);
            if (m_MenuState == MenuState.None)
            {
                Vector2 corner = new Vector2(base.GraphicsDevice.Viewport.TitleSafeArea.Center.X - m_ToolTipFrame.Width / 2, pos.Y - 10);
                m_SpriteBatch.Draw(m_ToolTipFrame, corner, Color.White);
            }
            string[] parts = TipString.Split(TS_SEP.ToCharArray(),
                StringSplitOptions.RemoveEmptyEntries);

            foreach (string part in parts)
            {
                if (part == BTN_A)
                {
                    m_SpriteBatch.Draw(m_ButtonImage_A, new Vector2(pos.X, pos.Y - 4), Color.White);
                    pos.X += m_ButtonImage_A.Width;
                }
                else if (part == BTN_B)
                {
                    m_SpriteBatch.Draw(m_ButtonImage_B, new Vector2(pos.X, pos.Y - 4), Color.White);
                    pos.X += m_ButtonImage_B.Width;
                }
                else if (part == BTN_Y)
                {
                    m_SpriteBatch.Draw(m_ButtonImage_Y, new Vector2(pos.X, pos.Y - 4), Color.White);
                    pos.X += m_ButtonImage_Y.Width;
                }
                else if (part == BTN_RSTICK)
                {
                    m_SpriteBatch.Draw(m_ButtonImage_RStick, new Vector2(pos.X, pos.Y - 4), Color.White);
                    pos.X += m_ButtonImage_RStick.Width;
                }
                else
                {
                    m_SpriteBatch.DrawString(m_ShopFont, part, pos, Color.White);
                    pos.X += 10 * part.Length; //rough approx
                }
            }

            TipString = "";
        }

        /// <summary>
        /// Dims the screen to 75% black and draws the active menu. The store is drawn here
        /// directly: coins, a 5-column grid of items with price or check mark and levels, and the
        /// keeper's speech. Other menus get an Accept/Close tip.
        /// </summary>
        void DrawMenus()
        {
            m_SpriteBatch.Draw(m_FadeTexture, graphics.GraphicsDevice.Viewport.Bounds,
                new Color(0.0f, 0.0f, 0.0f, 0.75f));
            if (m_MenuState == MenuState.Store)
            {
                DrawCoinHUD();
                const float spacing = 25;
                float width = 5 * m_ShopItemFrames[0].Width + 4 * spacing;
                float height = 3 * m_ShopItemFrames[0].Height + 2 * spacing;
                float startX = (base.GraphicsDevice.Viewport.Width / 2) - (width / 2);
                float startY = (base.GraphicsDevice.Viewport.Height / 2) - (height / 2) + 25;
                Vector2 pos = new Vector2(startX, startY);
                int itemIndex = 0;


                foreach (ShopItem item in ShopItems)
                {
                    bool unlock =
                        item.m_Name == "Yellow Key" && !m_StyleUnlocked_Neo ||
                        item.m_Name == "Blue Key" && !m_StyleUnlocked_BlackLight;
                    ShopItemState sis = ShopItemState.Regular;
                    if (itemIndex == m_CurItem)
                    {
                        sis = ShopItemState.Active;
                        // The selected item's tool tip becomes this frame's tip, or "?" for a
                        // locked style key.
                        TipString = unlock ? "?" : ShopItems[m_CurItem].m_ToolTip;
                    }
                    Color color = sis == ShopItemState.Active ? Color.White : new Color(0.65f, 0.65f, 0.65f, 0.65f);
                    
                    m_SpriteBatch.Draw(m_ShopItemFrames[(int)sis], pos, color);
                    if (unlock)
                    {
                        m_SpriteBatch.Draw(m_QuestionMark, pos, color);
                    }
                    else
                    {
                        m_SpriteBatch.Draw(item.m_Texture, pos, color);
                        if (item.m_Purchased)
                        {
                            m_SpriteBatch.Draw(m_CheckTexture, pos, Color.White);
                        }
                        else
                        {
                            String priceText = "";
                            // Prices are padded with leading spaces so they line up: 20 becomes "
                            // 20", 350 becomes " 350" and 1200 has no padding.
                            if (item.Price < 100) { priceText = "  "; }
                            else if (item.Price < 1000) { priceText = " "; }
                            m_SpriteBatch.DrawString(m_ShopFont, priceText + item.Price, pos + new Vector2(1,1),
                                new Color(0.0f, 0.0f, 0.0f, color.A));
                            m_SpriteBatch.DrawString(m_ShopFont, priceText + item.Price, pos,
                                new Color(color.R, color.G, 0.0f, color.A));
                            m_SpriteBatch.Draw(m_CoinTextureSmall, pos + new Vector2(16,0), Color.White);
                        }
                        Vector2 txtOffset = new Vector2(46, 78);
                        Vector2 shadowOffset = new Vector2(0 + txtOffset.X + 2, 0 + txtOffset.Y + 2);
                        if (item.m_Name == "Speed Boost")
                        {
                            String text = "Lv." + Math.Min(MAX_ITEM_LEVEL, Player.SpeedBoostLevel);
                            m_SpriteBatch.DrawString(m_ShopFontBig, text, pos + shadowOffset, Color.Black);
                            // At level 10 the level label is drawn at half brightness.
                            m_SpriteBatch.DrawString(m_ShopFontBig, text, pos + txtOffset, Player.SpeedBoostLevel < MAX_ITEM_LEVEL ? color : color * 0.5f);
                        }
                        else if (item.m_Name == "Zoom Out")
                        {
                            String text = "Lv." + Math.Min(MAX_ITEM_LEVEL, ZoomLevel);
                            m_SpriteBatch.DrawString(m_ShopFontBig, text, pos + shadowOffset, Color.Black);
                            m_SpriteBatch.DrawString(m_ShopFontBig, text, pos + txtOffset, ZoomLevel < MAX_ITEM_LEVEL ? color : color * 0.5f);
                        }
                        else if (item.m_Name == "Red Suit")
                        {
                            String text = "Lv." + Math.Min(MAX_ITEM_LEVEL, Player.MagnetLevel);
                            m_SpriteBatch.DrawString(m_ShopFontBig, text, pos + shadowOffset, Color.Black);
                            m_SpriteBatch.DrawString(m_ShopFontBig, text, pos + txtOffset, Player.MagnetLevel < MAX_ITEM_LEVEL ? color : color * 0.5f);
                        }
                    }
                    pos.X += item.m_Texture.Width + spacing;
                    ++itemIndex;
                    
                    // After every fifth item the position moves down one row and back to the left
                    // edge.
                    if (itemIndex % 5 == 0)
                    {
                        pos.Y += item.m_Texture.Height + spacing;
                        pos.X = startX;
                    }
                }
                m_SpriteBatch.DrawString(m_ShopFontBig, "Shop Keep:", new Vector2(base.GraphicsDevice.Viewport.TitleSafeArea.Left + 180,
                base.GraphicsDevice.Viewport.TitleSafeArea.Top + 10), Color.White);
                m_SpriteBatch.DrawString(m_ShopFont, m_ShopSpeech,
                    new Vector2(base.GraphicsDevice.Viewport.TitleSafeArea.Left + 200,
                        base.GraphicsDevice.Viewport.TitleSafeArea.Top + 50),
                        Color.LightBlue);

                return;
            }

            if (m_MenuState == MenuState.Pause)
            {
                m_Menus[MenuState.Pause].m_Entries[2].m_String = CurrentLevel.Name == "Title" ? "Exit Game" : "Exit Level";
            }
            
            if (m_MenuState == MenuState.ExitConfirm)
            {
                Vector2 pos = new Vector2(base.GraphicsDevice.Viewport.TitleSafeArea.Center.X - 425, base.GraphicsDevice.Viewport.TitleSafeArea.Center.Y - 100);
                m_SpriteBatch.DrawString(m_HudFont, "All coins collected since entering this level will be lost.", pos,
                    Color.White);
                pos.X += 175;
                pos.Y += 50;
                m_SpriteBatch.DrawString(m_HudFont, "Are you sure you want to exit?", pos,
                    Color.White);
            }
            m_Menus[m_MenuState].Draw(m_SpriteBatch);

            if (m_MenuState == MenuState.Pause || m_MenuState == MenuState.Store || m_MenuState == MenuState.Settings ||
                m_MenuState == MenuState.ExitConfirm)
            {
                TipString = "                     " + TOKEN_A_BUTTON + " Accept          " + TOKEN_B_BUTTON + " Close Menu";
            }
        }

        /// <summary>
        /// When an effect is given, it is assigned to every mesh part and the mesh is drawn. The
        /// caller must already have set the effect's parameters, as UpdateCredits does for the star
        /// wall; worldMatrix, texture and color are not read in this path.
        /// </summary>
        void DrawModel(Model model, Matrix worldMatrix, Texture2D texture, Color? color, Effect effect, bool useVertColor)
        {
            if (effect == null)
            {
                DrawModel(model, worldMatrix, texture, color, useVertColor);
                return;
            }

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = effect;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Each mesh's effects must be BasicEffect. The world matrix is the bone's absolute
        /// transform times worldMatrix. A colour tints both ambient and diffuse light; null uses
        /// white. A half-strength directional light comes from the level's lightDir.
        /// </summary>
        public void DrawModel(Model model, Matrix worldMatrix, Texture2D texture, Color? color, bool useVertColor)
        {
            if (model == null) { return; }
            Matrix[] modelTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);

            // Draw the model, using BasicEffect.
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect be in mesh.Effects)
                {
                    be.World = modelTransforms[mesh.ParentBone.Index] * worldMatrix;
                    be.View = Camera.View;
                    be.Projection = Camera.Projection;

                    if (texture != null)
                    {
                        be.Texture = texture;
                        be.TextureEnabled = true;
                    }
                    if (useVertColor)
                    {
                        be.TextureEnabled = false;
                        be.VertexColorEnabled = true;
                    }
                    if (color != null)
                    {
                        be.AmbientLightColor = (color.Value).ToVector3();
                        be.DiffuseColor = (color.Value).ToVector3();
                    }
                    else
                    {
                        be.AmbientLightColor = new Vector3(1, 1, 1);
                        be.DiffuseColor = new Vector3(1, 1, 1);
                    }
                    be.LightingEnabled = true;
                    be.DirectionalLight0.Direction = lightDir;
                    be.DirectionalLight0.DiffuseColor = new Vector3(0.5f, 0.5f, 0.5f);
                    be.DirectionalLight0.Enabled = true;
                    
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// One unlock pop-up. It fades in over 0.25 second, then waits for A, B, Start or Back,
        /// then fades out over 0.25 second. finished is true only on the update where the fade-out
        /// reaches zero.
        /// </summary>
        class UnlockableNotification
        {
            const float fadeTime = 0.25F;

            public Texture2D m_Image;

            float m_CurFadeOutTime;
            float m_CurFadeInTime = fadeTime;


            public float m_CurAlpha;

            public UnlockableNotification(Texture2D image, string message)
            {
                m_Image = image;
            }

            public void Update(float deltaTime, out bool finished)
            {
                if (m_CurFadeInTime > 0)
                {
                    m_CurFadeInTime = MathHelper.Max(0.0f, m_CurFadeInTime - deltaTime);
                    m_CurAlpha = 1 - m_CurFadeInTime / fadeTime;
                }
                else if (m_CurFadeOutTime > 0)
                {
                    m_CurFadeOutTime = MathHelper.Max(0, m_CurFadeOutTime - deltaTime);
                    m_CurAlpha = m_CurFadeOutTime / fadeTime;
                    if (m_CurFadeOutTime == 0) { finished = true; return; }
                }
                else if (m_Controller.A.IsDown() || m_Controller.B.IsDown()
                    || m_Controller.Start.IsDown() || m_Controller.Back.IsDown())
                {
                    m_CurFadeOutTime = fadeTime;
                }
                finished = false;
            }
        }

        #region Unlockables checks
        /// <summary>
        /// Finishing the game once unlocks the Neo style. Having all 60 stars unlocks the
        /// BlackLight style. Each new unlock queues a pop-up, and the flags are saved.
        /// </summary>
        void UnlockUnlockables()
        {
            if (!m_StyleUnlocked_Neo)
            {
                m_StyleUnlocked_Neo = true;
                m_UnlockableNotifications.Add(
                    new UnlockableNotification(
                    Content.Load<Texture2D>("Textures/NeoUnlocked"),
                    @"Visual style ""Simple"" is now available for purchase in the items shop!"
                    )
                );
            }
            if(!m_StyleUnlocked_BlackLight && NumStarsCleared == TOTAL_STARS)
            {
                m_StyleUnlocked_BlackLight = true;
                m_UnlockableNotifications.Add(
                    new UnlockableNotification(
                    Content.Load<Texture2D>("Textures/BlackLightUnlocked"),
                    @"Visual style ""Carpet"" is now available for purchase in the items shop!"
                    )
                );
            }
            SaveGame();
        }
        #endregion
        /// <summary>
        /// Starts showing the queued pop-ups. Update returns to the start screen once the queue is
        /// empty.
        /// </summary>
        public void ReturnFromCredits()
        {
            IsNotifyingUnlockables = true;
        }

        #region Handlers
        /// <summary>
        /// Resets to a new game before starting, so an existing save is overwritten the next time
        /// the game saves.
        /// </summary>
        void OnNewGame()
        {
            InitializeSaveData();
            BeginGame();
        }

        void OnContinue()
        {
            if (m_SaveDataExists)
            {
                BeginGame();
            }
        }

        void OnOptions()
        {
            m_MenuState = MenuState.Settings;
        }

        /// <summary>
        /// On the title map, Exit returns straight to the start screen. Inside a level it opens the
        /// confirmation with the cursor on Cancel.
        /// </summary>
        void OnExitLevel()
        {
            if (CurrentLevel.Name == "Title")
            {
                OnExitToTitleMenu();
                CloseMenu();
            }
            else
            {
                CloseMenu();
                m_MenuState = MenuState.ExitConfirm;
                m_Menus[m_MenuState].m_CurActive = 1; // no
            }
        }

        void OnExitToTitleMenu()
        {
            QuitToTitle();
        }

        /// <summary>
        /// Fades out toward the title map without going through RequestLevelLoad. Update's
        /// title-close branch then runs ActuallyBeginGame when the fade ends.
        /// </summary>
        void BeginGame()
        {
            m_CurFadeTime = SPLASH_FADE_TIME;
            m_FadeIn = false;
            m_RequestedLevel = "Title";
        }

        void ConfirmExit()
        {
            RequestLevelLoad("Title");
            CloseMenu();
        }

        /// <summary>
        /// Returns to the pause menu with the cursor back on the Exit entry.
        /// </summary>
        void CancelExit()
        {
            CloseMenu();
            m_MenuState = MenuState.Pause;
            m_Menus[m_MenuState].m_CurActive = 2; // exit
        }

        /// <summary>
        /// Resets the cursor of the menu being closed: the store cursor goes back to the first
        /// item, and any other menu goes back to its first entry.
        /// </summary>
        public void CloseMenu()
        {
            if (m_MenuState == MenuState.Store)
            {
                m_CurItem = 0;
            }
            else if (m_MenuState != MenuState.None)
            {
                m_Menus[m_MenuState].m_CurActive = 0;
            }
            m_MenuState = MenuState.None;
        }
        void QuitToTitle()
        {
            RequestLevelLoad("StartScreen");
        }
        /// <summary>
        /// Fades to black over 1 second, alpha rising from 0 to 1, and then starts the game.
        /// </summary>
        void UpdateTitleScreenClose(float deltaTime)
        {
            m_CurFadeTime -= deltaTime;
            m_CurFadeAlpha = 1.0f - m_CurFadeTime / SPLASH_FADE_TIME;
            if (m_CurFadeTime <= 0)
            {
                ActuallyBeginGame();
            }
        }

        public void OnOptionsReturn()
        {
            SaveGame();
            CloseMenu();
            m_MenuState = MenuState.Pause;
        }


        void ActuallyBeginGame()
        {
            // The camera glides from the title spot and zoom to the avatar and its saved zoom.
            m_CurCamTransTime = m_CamTransTime;
            ActuallyLoadLevel();
            CloseMenu();

            PlayerIndex player = LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One);

            // Create our player avatar - as a local player, use the player number
            // from the logged in gamer's signed in PlayerIndex
            this.Player.LoadAvatar(Gamer.SignedInGamers[player], this.Content);
        }
        #region Live/Purchase stuff
        /// <summary>
        /// Does nothing while the guide is already showing. A signed-in player allowed to purchase
        /// gets the marketplace. Others get a message asking for a profile that can purchase.
        /// Exceptions from the guide are swallowed.
        /// </summary>
        void ShowPurchaseScreen()
        {
            try
            {
                if (!Guide.IsVisible)
                {
                    // Get logged in player
                    PlayerIndex player = LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One);
                    // Check to see if this player is signed into Live
                    if (Gamer.SignedInGamers[player] != null && Gamer.SignedInGamers[player].IsSignedInToLive)
                    {
                        if (Gamer.SignedInGamers[player].Privileges.AllowPurchaseContent)
                        {
                            Guide.ShowMarketplace(player);

                        }
                        else
                        { // player does not have access to purchase the game
                            List<string> buttons = new List<string>();
                            buttons.Add("OK");

                            String text = "Thank you so much for trying out our game! " +
                                "If you would like to purchase the full version, please log in with an Xbox Live profile that is allowed to purchase content.";
                            Guide.BeginShowMessageBox("Trial Mode", text, buttons, 0, MessageBoxIcon.Alert, null, null);

                        }
                    }
                    else
                    { // player is not signed in
                        List<string> buttons = new List<string>();
                        buttons.Add("OK");

                        String text = "Thank you so much for trying out our game! " +
                            "If you would like to purchase the full version, please log in with an Xbox Live enabled profile.";
                        Guide.BeginShowMessageBox("Trial Mode", text, buttons, 0, MessageBoxIcon.Alert, null, null);

                    }
                }

            }
            catch
            {
            }
        }
        #endregion Live/Purchase stuff

        /// <summary>
        /// Saves before quitting only when a save was loaded.
        /// </summary>
        void OnExitGame()
        {
            if (m_SaveDataExists)
            {
                SaveGame();
            }
            this.Exit();
        }

        void OnSoundOption()
        {
        }

        void OnMusicOption()
        {
        }
        #endregion
        #region Exit Level Input Handling
        /// <summary>
        /// Uses the signed-in player's own storage, or shared storage for a guest or an unknown
        /// player. Cancelling the selector or losing the device is answered with Force instead of
        /// letting play go on without storage. Once the player picks a device, it is stored in
        /// Global.SaveDevice, which Update polls.
        /// </summary>
        void PromptMe()
        {
            EasyStorageSettings.SetSupportedLanguages(Language.English);
            SaveDevice device;
            if (Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)] != null &&
                !Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)].IsGuest)
            {
                device = new PlayerSaveDevice(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
            }
            else
            {
                device = new SharedSaveDevice();
            }
            // The device asked for before, if any, is replaced rather than left running beside it.
            for (int i = this.Components.Count - 1; i >= 0; --i)
            {
                if (this.Components[i] is SaveDevice) { this.Components.RemoveAt(i); }
            }
            this.Components.Add(device);

            this.m_SaveDevice = device;
            device.DeviceSelectorCanceled += delegate(object s, SaveDeviceEventArgs e)
            {
                e.Response = SaveDeviceEventResponse.Force;
            };
            device.DeviceDisconnected += delegate(object s, SaveDeviceEventArgs e)
            {
                e.Response = SaveDeviceEventResponse.Force;
            };

            device.PromptForDevice();

            device.DeviceSelected += delegate(object s, EventArgs e)
            {
                Global.SaveDevice = (SaveDevice)s;
            };

        }

        /// <summary>
        /// Avatar input is ignored while any fade overlay is visible or a menu is open.
        /// </summary>
        void HandleInput(GameTime gameTime)
        {
            if (m_CurFadeAlpha > 0) { return; }
            if (m_MenuState != MenuState.None) { return; }

            player.HandleInput(heightMapInfo, gameTime);           
        }
        #endregion
    }
}
