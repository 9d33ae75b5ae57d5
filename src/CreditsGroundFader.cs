/*
 * A ground piece for the credits that stays fixed relative to the player every frame, 14.8 units
 * below and 35 units back along Z.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
	class CreditsGroundFader : MazeObject
	{
		private Vector3 m_OffsetFromAvatar = new Vector3(0, -14.8f, -35);

		public CreditsGroundFader(AvatarMazeGame game, string tag, Model model, Texture2D texture)
			: base(game, tag, Vector3.Zero, model, texture)
		{
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			// The base Update is not called, so only this repositioning happens.
			Position = m_Game.Player.Position + m_OffsetFromAvatar;
		}
	}
}
