/*
 * Reads the first gamepad and the keyboard once per Update and turns the change from the previous
 * frame into a Down, Held, Up or NotHeld state for each button. Sticks and triggers also keep
 * their analog values. Pad values are set first, and pressed keyboard keys then overwrite the
 * matching buttons and stick values. Callers read the public fields after Update, and a state
 * lasts until the next Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using AMG;
using EldaZa;

namespace EldaZa
{
    public class Controller
    {
        /// <summary>
        /// Down and Up mark the single frame of a press or release; Held and NotHeld hold between
        /// them.
        /// </summary>
        public enum eState { Up, Down, Held, NotHeld }
        public class Button
        {
            eState m_State;
            public bool IsUp() { return m_State == eState.Up; }
            public bool IsDown() { return m_State == eState.Down; }
            /// <summary>
            /// This is also true on the Down frame, so a single check covers the whole press.
            /// </summary>
            public bool IsHeld() { return (m_State == eState.Held || m_State == eState.Down); }
            public void SetState(eState InState) { m_State = InState; }
        }

        public class Stick : Button
        {
            Vector2 m_vVal;
            public bool HasValue { get { return (m_vVal.X != 0 || m_vVal.Y != 0); } }
            public float X { get { return m_vVal.X; } }
            public float Y { get { return m_vVal.Y; } }
            public void SetVal(Vector2 InVal)
            {
                // Each axis gets its own dead zone, so (0.2, 0.8) becomes (0, 0.8).
                if (InVal.X < .25f && InVal.X > -.25f)
                    InVal.X = 0f;
                if (InVal.Y < .25f && InVal.Y > -.25f)
                    InVal.Y = 0f;

                // The last stored value becomes the previous direction before it is overwritten.
                // Update can call SetVal twice in one frame (pad, then key), and then the previous
                // direction is the pad value from that same frame.
                _normPrevDir = HasValue ? Vector2.Normalize(m_vVal) : Vector2.Zero;
                m_vVal = InVal;
            }

            Vector2 _normPrevDir = Vector2.Zero;

            public bool ChangedDir
            {
                get
                {
                    if (m_vVal.Length() < .01f && m_vVal.Length() > -.01f)
                        return false;
                    Vector2 _normCurDir = Vector2.Normalize(m_vVal);

                    float dot = Vector2.Dot(_normPrevDir, _normCurDir);
                    // A dot product under 0.95 is a turn of more than about 18 degrees. A stick
                    // moving from rest also counts, because the previous direction is zero and the
                    // dot is 0.
                    if (dot < .95)
                        return true;

                    return false;
                }
            }
        }
        public class Trigger : Button
        {
            float m_fVal;
            public float Value() { return m_fVal; }
            public void SetVal(float InVal) { m_fVal = InVal; }
        }

        #region Variables

        public Button B = new Button();
        public Button A = new Button();
        public Button X = new Button();
        public Button Y = new Button();
        public Button Back = new Button();
        public Button Start = new Button();
        public Button Up = new Button();
        public Button Down = new Button();
        public Button Left = new Button();
        public Button Right = new Button();
        public Button LB = new Button();
        public Button RB = new Button();
        public Stick LStick = new Stick();
        public Stick RStick = new Stick();
        public Trigger RT = new Trigger();
        public Trigger LT = new Trigger();

        #endregion

        /// <summary>
        /// The constructor takes the starting pad state from PlayerIndex.One. Update reads the
        /// player mapped to LogicalGamerIndex.One.
        /// </summary>
        GamePadState previousGamePadState = GamePad.GetState(PlayerIndex.One);
        KeyboardState previousKeyboardState;

        public Controller()
        {

        }

        public void Update(GameTime InGameTime)
        {
            // Read once so every button in this frame comes from the same snapshot.
            GamePadState curGameState = GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
            KeyboardState ks = Keyboard.GetState();

            A.SetState(FigureState(previousGamePadState.Buttons.A, curGameState.Buttons.A));
            B.SetState(FigureState(previousGamePadState.Buttons.B, curGameState.Buttons.B));
            X.SetState(FigureState(previousGamePadState.Buttons.X, curGameState.Buttons.X));
            Y.SetState(FigureState(previousGamePadState.Buttons.Y, curGameState.Buttons.Y));
            Back.SetState(FigureState(previousGamePadState.Buttons.Back, curGameState.Buttons.Back));
            Start.SetState(FigureState(previousGamePadState.Buttons.Start, curGameState.Buttons.Start));
            LB.SetState(FigureState(previousGamePadState.Buttons.LeftShoulder, curGameState.Buttons.LeftShoulder));
            RB.SetState(FigureState(previousGamePadState.Buttons.RightShoulder, curGameState.Buttons.RightShoulder));
            // Each direction is on if either the D-pad or the left stick past 0.25 on that axis is
            // on.
            Up.SetState(FigureDirectionalState(previousGamePadState.DPad.Up, curGameState.DPad.Up,
                (previousGamePadState.ThumbSticks.Left.Y > 0.25f),
                (curGameState.ThumbSticks.Left.Y > 0.25f)));
            Down.SetState(FigureDirectionalState(previousGamePadState.DPad.Down, curGameState.DPad.Down,
                (previousGamePadState.ThumbSticks.Left.Y < -0.25f),
                (curGameState.ThumbSticks.Left.Y < -0.25f)));
            Left.SetState(FigureDirectionalState(previousGamePadState.DPad.Left, curGameState.DPad.Left,
                (previousGamePadState.ThumbSticks.Left.X < -0.25f),
                (curGameState.ThumbSticks.Left.X < -0.25f)));
            Right.SetState(FigureDirectionalState(previousGamePadState.DPad.Right, curGameState.DPad.Right,
                (previousGamePadState.ThumbSticks.Left.X > 0.25f),
                (curGameState.ThumbSticks.Left.X > 0.25f)));
            LStick.SetState(FigureState(previousGamePadState.Buttons.LeftStick, curGameState.Buttons.LeftStick));
            LStick.SetVal(curGameState.ThumbSticks.Left);
            RStick.SetState(FigureState(previousGamePadState.Buttons.RightStick, curGameState.Buttons.RightStick));
            RStick.SetVal(curGameState.ThumbSticks.Right);
            // The triggers are analog, so any nonzero pull counts as pressed.
            LT.SetState(FigureState(previousGamePadState.Triggers.Left, curGameState.Triggers.Left));
            LT.SetVal(curGameState.Triggers.Left);
            RT.SetState(FigureState(previousGamePadState.Triggers.Right, curGameState.Triggers.Right));
            RT.SetVal(curGameState.Triggers.Right);

            //keyboard mapping
            if (ks.IsKeyDown(Keys.LeftControl))
                X.SetState(FigureState(previousGamePadState.Buttons.X, Keys.LeftControl));
            // A held key reports Down on its first frame and Held after that, or Held at once if
            // the pad button was already pressed.
            if (ks.IsKeyDown(Keys.LeftShift))
                Y.SetState(FigureState(previousGamePadState.Buttons.Y, Keys.LeftShift));
            if (ks.IsKeyDown(Keys.LeftAlt))
                B.SetState(FigureState(previousGamePadState.Buttons.B, Keys.LeftAlt));
            if (ks.IsKeyDown(Keys.Space))
                A.SetState(FigureState(previousGamePadState.Buttons.A, Keys.Space));
            if (ks.IsKeyDown(Keys.Escape))
                Back.SetState(FigureState(previousGamePadState.Buttons.Back, Keys.Escape));
            if (ks.IsKeyDown(Keys.Q))
                Start.SetState(FigureState(previousGamePadState.Buttons.Start, Keys.Q));
            // The arrow keys set these direction buttons here and also push LStick below.
            if (ks.IsKeyDown(Keys.Left))
                Left.SetState(FigureState(previousGamePadState.DPad.Left, Keys.Left));
            if (ks.IsKeyDown(Keys.Right))
                Right.SetState(FigureState(previousGamePadState.DPad.Right, Keys.Right));
            if (ks.IsKeyDown(Keys.Up))
                Up.SetState(FigureState(previousGamePadState.DPad.Up, Keys.Up));
            if (ks.IsKeyDown(Keys.Down))
                Down.SetState(FigureState(previousGamePadState.DPad.Down, Keys.Down));

            // A later check overwrites an earlier one. Holding W and D gives (1, 0), and no
            // diagonal is produced. If no key is down, the pad value stays.
            if (ks.IsKeyDown(Keys.W) || ks.IsKeyDown(Keys.Up))
                LStick.SetVal(new Vector2(0, 1));
            if (ks.IsKeyDown(Keys.A) || ks.IsKeyDown(Keys.Left))
                LStick.SetVal(new Vector2(-1, 0));
            if (ks.IsKeyDown(Keys.S) || ks.IsKeyDown(Keys.Down))
                LStick.SetVal(new Vector2(0, -1));
            if (ks.IsKeyDown(Keys.D) || ks.IsKeyDown(Keys.Right))
                LStick.SetVal(new Vector2(1, 0));

            // The diagonals use 0.5 on each axis, which is above the 0.25 dead zone, so they
            // survive SetVal.
            if (ks.IsKeyDown(Keys.U))
                RStick.SetVal(new Vector2(-.5f, .5f));
            if (ks.IsKeyDown(Keys.I))
                RStick.SetVal(new Vector2(0, 1));
            if (ks.IsKeyDown(Keys.O))
                RStick.SetVal(new Vector2(.5f, .5f));
            if (ks.IsKeyDown(Keys.J))
                RStick.SetVal(new Vector2(-1, 0));
            if (ks.IsKeyDown(Keys.L))
                RStick.SetVal(new Vector2(1, 0));
            if (ks.IsKeyDown(Keys.M))
                RStick.SetVal(new Vector2(-.5f, -.5f));
            if (ks.IsKeyDown(Keys.OemComma))
                RStick.SetVal(new Vector2(0, -1));
            if (ks.IsKeyDown(Keys.OemPeriod))
                RStick.SetVal(new Vector2(.5f, -.5f));

            // This is stored after the keyboard overrides but holds only pad data. Key history
            // lives separately in previousKeyboardState.
            previousGamePadState = curGameState;
            previousKeyboardState = ks;
        }

        /// <summary>
        /// The result compares pad states across two frames: Released then Pressed gives Down,
        /// Pressed then Released gives Up, and Pressed both times gives Held.
        /// </summary>
        eState FigureState(ButtonState Prev, ButtonState Cur)
        {
            //if was down and isnt down now, set up
            if (Prev.Equals(ButtonState.Released) && Cur.Equals(ButtonState.Pressed))
                return eState.Down;
            else if (Prev.Equals(ButtonState.Pressed) && Cur.Equals(ButtonState.Released))
                return eState.Up;
            else if (Prev.Equals(ButtonState.Pressed) && Cur.Equals(ButtonState.Pressed))
                return eState.Held;
            // Reached only when the button is released in both frames.
            return eState.NotHeld;
        }
        /// <summary>
        /// The D-pad result wins, and the stick flags count only when the D-pad was released in
        /// both frames. With the stick at 0.1 and then 0.6 upward, Up becomes Down, and the next
        /// frame at 0.6 makes it Held.
        /// </summary>
        eState FigureDirectionalState(ButtonState Prev, ButtonState Cur, bool PrevAn, bool CurAn)
        {
            eState _ret = FigureState(Prev, Cur);
            if (_ret.Equals(eState.NotHeld))
            {
                if (CurAn)
                    _ret = (PrevAn) ? eState.Held : eState.Down;
                else if (PrevAn)
                    _ret = eState.Up;
            }
            return _ret;
        }
        /// <summary>
        /// Used for a keyboard key that is down now. The result depends on last frame's pad
        /// button and key.
        /// </summary>
        eState FigureState(ButtonState Prev, Keys Key)
        {
            // The state is Down only if neither last frame's pad button nor this key was down.
            if (Prev.Equals(ButtonState.Released) && !previousKeyboardState.IsKeyDown(Key))
                return eState.Down;
            else if (Prev.Equals(ButtonState.Pressed) || previousKeyboardState.IsKeyDown(Key))
                return eState.Held;
            return eState.NotHeld;
        }
        /// <summary>
        /// The rules match the button version, using zero and nonzero in place of Released and
        /// Pressed.
        /// </summary>
        eState FigureState(float Prev, float Cur)
        {
            if (Prev == 0f && Cur != 0f)
                return eState.Down;
            else if (Prev != 0f && Cur == 0f)
                return eState.Up;
            else if (Prev != 0f && Cur != 0f)
                return eState.Held;
            return eState.NotHeld;
        }
    }
}
