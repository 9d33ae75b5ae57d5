// Stands in for a real gamepad, which this machine lacks: an SDL virtual game controller made
// inside the game's process. MonoGame reads it like any pad through GamePad.GetState (the first
// one attached is PlayerIndex.One). Attach it after the Game has been constructed, since
// MonoGame starts SDL then. A button or axis set during one Update reads back on the next.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace AMG.Stubs
{
    public class VirtualGamePad
    {
        public enum Axis
        {
            LeftStickX = 0,
            LeftStickY = 1,
            RightStickX = 2,
            RightStickY = 3,
            LeftTrigger = 4,
            RightTrigger = 5
        }

        const string SdlLibrary = "libSDL2-2.0.so.0";
        const int JoystickTypeGameController = 1;
        const int AxisCount = 6;
        const int ButtonCount = 15;

        [DllImport(SdlLibrary)]
        static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport(SdlLibrary)]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(SdlLibrary)]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        [DllImport(SdlLibrary)]
        static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [DllImport(SdlLibrary)]
        static extern IntPtr SDL_GetError();

        readonly IntPtr m_Joystick;

        VirtualGamePad(IntPtr joystick)
        {
            m_Joystick = joystick;
        }

        /// <summary>
        /// Plugs in a new virtual pad; each call adds one more.
        /// </summary>
        public static VirtualGamePad Attach()
        {
            int index = SDL_JoystickAttachVirtual(JoystickTypeGameController, AxisCount, ButtonCount, 0);
            if (index < 0)
                throw new InvalidOperationException("SDL could not attach a virtual gamepad: " + GetError());

            IntPtr joystick = SDL_JoystickOpen(index);
            if (joystick == IntPtr.Zero)
                throw new InvalidOperationException("SDL could not open the virtual gamepad: " + GetError());

            return new VirtualGamePad(joystick);
        }

        /// <summary>
        /// Presses or releases one button: A, B, X, Y, Back, BigButton (the guide button),
        /// Start, LeftStick, RightStick, LeftShoulder, RightShoulder or a DPad direction.
        /// </summary>
        public void SetButton(Buttons button, bool pressed)
        {
            Check(SDL_JoystickSetVirtualButton(m_Joystick, GetSdlButton(button), (byte)(pressed ? 1 : 0)));
        }

        /// <summary>
        /// Moves a stick axis (-1 to 1) or a trigger (0 to 1), as GamePad.GetState reports them:
        /// a stick's Y is positive upwards. GetState applies its dead zone on top.
        /// </summary>
        public void SetAxis(Axis axis, float value)
        {
            short raw;
            if (axis == Axis.LeftTrigger || axis == Axis.RightTrigger)
            {
                // SDL spreads a trigger over the whole axis: released is the lowest value.
                value = Clamp(value, 0, 1);
                raw = (short)Math.Round(short.MinValue + value * (short.MaxValue - short.MinValue));
            }
            else
            {
                value = Clamp(value, -1, 1);
                // SDL's stick Y axes point down; MonoGame turns them round.
                if (axis == Axis.LeftStickY || axis == Axis.RightStickY)
                    value = -value;
                raw = (short)Math.Round(value * short.MaxValue);
            }

            Check(SDL_JoystickSetVirtualAxis(m_Joystick, (int)axis, raw));
        }

        // SDL's game controller button numbers.
        static int GetSdlButton(Buttons button)
        {
            switch (button)
            {
                case Buttons.A:             return 0;
                case Buttons.B:             return 1;
                case Buttons.X:             return 2;
                case Buttons.Y:             return 3;
                case Buttons.Back:          return 4;
                case Buttons.BigButton:     return 5;
                case Buttons.Start:         return 6;
                case Buttons.LeftStick:     return 7;
                case Buttons.RightStick:    return 8;
                case Buttons.LeftShoulder:  return 9;
                case Buttons.RightShoulder: return 10;
                case Buttons.DPadUp:        return 11;
                case Buttons.DPadDown:      return 12;
                case Buttons.DPadLeft:      return 13;
                case Buttons.DPadRight:     return 14;
                default: throw new ArgumentException(button + " is not a single button of the pad.", "button");
            }
        }

        static float Clamp(float value, float min, float max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        static void Check(int result)
        {
            if (result < 0)
                throw new InvalidOperationException("SDL refused the virtual gamepad input: " + GetError());
        }

        static string GetError()
        {
            return Marshal.PtrToStringUTF8(SDL_GetError());
        }
    }
}
