// Part of the launcher's gamepad stand-in: presses the virtual pad's Start button while the
// keyboard's Q key is down, and releases it otherwise, once every frame.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AMG.Stubs;

namespace AMG.Launcher
{
    public class StartFollowsKeyQ : GameComponent
    {
        readonly VirtualGamePad m_Pad;

        public StartFollowsKeyQ(Game game, VirtualGamePad pad)
            : base(game)
        {
            m_Pad = pad;
        }

        public override void Update(GameTime gameTime)
        {
            m_Pad.SetButton(Buttons.Start, Keyboard.GetState().IsKeyDown(Keys.Q));
            base.Update(gameTime);
        }
    }
}
