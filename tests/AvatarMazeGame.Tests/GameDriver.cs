using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using AMG.Stubs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AMG.Tests
{
    /// <summary>
    /// Starts the game the way Program.Main does, with the virtual gamepad plugged in, and steps
    /// it frame by frame: SDL's events (pad and keyboard) are pumped, then the game's own Update
    /// runs with a fixed 1/60 s frame. Each driver saves into its own folder.
    /// </summary>
    sealed class GameDriver : IDisposable
    {
        public static readonly TimeSpan Frame = TimeSpan.FromSeconds(1 / 60.0);
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public readonly AvatarMazeGame Game;
        public readonly VirtualGamePad Pad;
        public readonly string SaveDir;

        readonly object m_Platform;
        readonly MethodInfo m_Pump;
        TimeSpan m_Total;

        public GameDriver(string saveDir = null)
        {
            SaveDir = saveDir ?? Directory.CreateTempSubdirectory("amg-test-").FullName;
            Environment.SetEnvironmentVariable("AMG_SAVE_DIR", SaveDir);
            // Sign-in and trial state live for the whole process; every game starts from none.
            SignedInGamer.SignOut(PlayerIndex.One);
            Guide.SetTrialModeForTests(true);
            AvatarMazeGame.CurrentVisualStyle = AvatarMazeGame.VisualStyle.Normal;

            Game = new AvatarMazeGame();
            Pad = VirtualGamePad.Attach();
            Game.RunOneFrame();

            m_Platform = typeof(Game).GetField("Platform", Any).GetValue(Game);
            m_Pump = m_Platform.GetType().GetMethod("SdlRunLoop", Any);
        }

        public string SaveFile
        {
            get { return Path.Combine(SaveDir, "Player1", Global.containerName, Global.fileName_options); }
        }

        /// <summary>
        /// Reads SDL's queued events into MonoGame's keyboard and gamepad state.
        /// </summary>
        public void Pump()
        {
            m_Pump.Invoke(m_Platform, null);
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Pump();
                Call("Update", new GameTime(m_Total, Frame));
                m_Total += Frame;
            }
        }

        public void Seconds(float seconds)
        {
            Step((int)Math.Ceiling(seconds * 60));
        }

        public void Draw()
        {
            Call("Draw", new GameTime(m_Total, Frame));
        }

        /// <summary>
        /// Steps until the condition holds, failing after the given number of seconds.
        /// </summary>
        public void Until(Func<bool> condition, float seconds = 20)
        {
            for (int i = 0; i < seconds * 60; i++)
            {
                if (condition())
                    return;
                Step();
            }
            Assert.Fail("timed out");
        }

        /// <summary>
        /// Presses a pad button for one frame and releases it on the next.
        /// </summary>
        public void Press(Buttons button)
        {
            Pad.SetButton(button, true);
            Step();
            Pad.SetButton(button, false);
            Step();
        }

        /// <summary>
        /// Holds the left stick (Y up is -Z in the world) for the given time, then lets go.
        /// </summary>
        public void Walk(float x, float y, float seconds)
        {
            Pad.SetAxis(VirtualGamePad.Axis.LeftStickX, x);
            Pad.SetAxis(VirtualGamePad.Axis.LeftStickY, y);
            Seconds(seconds);
            Pad.SetAxis(VirtualGamePad.Axis.LeftStickX, 0);
            Pad.SetAxis(VirtualGamePad.Axis.LeftStickY, 0);
            Step(2);
        }

        /// <summary>
        /// Captures what the message-box stand-in prints while the action runs.
        /// </summary>
        public static string Printed(Action action)
        {
            TextWriter original = System.Console.Out;
            StringWriter output = new StringWriter();
            System.Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetOut(original);
            }
            return output.ToString();
        }

        #region Keyboard through SDL's event queue
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_PushEvent(byte[] sdlEvent);

        /// <summary>
        /// Queues an SDL key event, as a key pressed on the game window would.
        /// </summary>
        public void Key(int sdlKeycode, bool down)
        {
            byte[] ev = new byte[56];
            BitConverter.GetBytes(down ? 0x300 : 0x301).CopyTo(ev, 0);
            ev[12] = (byte)(down ? 1 : 0);
            BitConverter.GetBytes(sdlKeycode).CopyTo(ev, 20);
            SDL_PushEvent(ev);
        }
        #endregion

        #region The game's private state
        public T Get<T>(string field)
        {
            return (T)typeof(AvatarMazeGame).GetField(field, Any).GetValue(Game);
        }

        public void Set(string field, object value)
        {
            typeof(AvatarMazeGame).GetField(field, Any).SetValue(Game, value);
        }

        public object Call(string method, params object[] args)
        {
            return typeof(AvatarMazeGame).GetMethods(Any)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length)
                .Invoke(Game, args);
        }

        public Menu Menu(AvatarMazeGame.MenuState state)
        {
            return Get<System.Collections.Generic.Dictionary<AvatarMazeGame.MenuState, Menu>>("m_Menus")[state];
        }
        #endregion

        #region The way through the game
        /// <summary>
        /// From the start: Start signs in, Start again picks the storage device, and the title
        /// menu opens.
        /// </summary>
        public void ToTitleMenu()
        {
            Until(() => Get<float>("m_SplashTime") <= 0 && Get<float>("m_TimedPause") <= 0 && Get<float>("m_CurFadeTime") <= 0);
            for (int i = 0; i < 2 && !Get<bool>("m_AwaitingStorageDevice"); i++)
                Press(Buttons.Start);
            Until(() => !Game.AwaitingStartPress && Game.m_MenuState == AvatarMazeGame.MenuState.Title);
            // The controller reads its edges only while input is taken; one frame lets it see the
            // buttons as they are now.
            Step();
        }

        /// <summary>
        /// Chooses a title menu entry and waits until the hub is playable.
        /// </summary>
        public void ChooseFromTitle(int entry)
        {
            Menu(AvatarMazeGame.MenuState.Title).m_CurActive = entry;
            Press(Buttons.A);
            UntilPlayable("Title");
        }

        public void NewGame()
        {
            ToTitleMenu();
            ChooseFromTitle(0);
        }

        public void UntilPlayable(string level)
        {
            Until(() => Game.CurrentLevel.Name == level && Game.m_MenuState == AvatarMazeGame.MenuState.None &&
                !Game.AwaitingLevelExit && Get<float>("m_CurFadeTime") <= 0 && Get<float>("m_TimedPause") <= 0 &&
                Get<float>("m_CurCamTransTime") <= 0 && Get<float>("m_CurFadeAlpha") <= 0);
        }

        public void LoadLevel(string level)
        {
            Game.RequestLevelLoad(level);
            UntilPlayable(level);
        }

        public void OpenPause(int entry)
        {
            Press(Buttons.Start);
            Assert.Equal(AvatarMazeGame.MenuState.Pause, Game.m_MenuState);
            Menu(AvatarMazeGame.MenuState.Pause).m_CurActive = entry;
            Press(Buttons.A);
        }

        /// <summary>
        /// Walks into the shop at its counter with the given coins and waits on the given item.
        /// </summary>
        public void EnterShop(int coins, int item)
        {
            Game.Player.Coins = coins;
            Teleport(Get<Vector3>("m_ShopPos") + Get<Vector3>("m_ShopOffset"));
            Step();
            Press(Buttons.A);
            Assert.Equal(AvatarMazeGame.MenuState.Store, Game.m_MenuState);
            Set("m_CurItem", item);
        }

        public string[] SaveLines()
        {
            Global.SaveDevice.FileExists(Global.containerName, Global.fileName_options);
            return File.ReadAllLines(SaveFile);
        }

        public void Teleport(Vector3 position)
        {
            Game.Player.Position = position;
            Game.Player.NextPosition = position;
        }

        public T Find<T>(Func<T, bool> where = null) where T : MazeObject
        {
            return Game.CurrentLevel.m_Objects.OfType<T>().First(o => where == null || where(o));
        }
        #endregion

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
