using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
    class CreditsGround : MazeObject
    {
        /// <summary>Distance from the avatar that the texture will scroll towards</summary>
        private Vector3 m_OffsetFromAvatar = new Vector3(0, -12.8f, -35);

        /// <summary>How fast the scroll will happen</summary>
        private float m_Speed = 0.4f;

        public CreditsGround(AvatarMazeGame game, string tag, Model model, Texture2D texture)
            : base(game, tag, Vector3.Zero, model, texture)
        { }

        public override void Update(GameTime gameTime)
        {
            // The ground follows the avatar at a fixed offset each frame.
            Position = m_Game.Player.Position + m_OffsetFromAvatar;
            // The X rotation falls by 0.4 rad per second without wrapping. At 60 fps that is about
            // 0.0067 rad per frame.
            Rotation -= new Vector2((float)gameTime.ElapsedGameTime.TotalSeconds * m_Speed, 0);
        }
    }
}
