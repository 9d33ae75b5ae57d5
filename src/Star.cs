using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
	/// <summary>
	/// Turns in place like a coin. Picking it up clears its star for good, which saves, and holds
	/// the music and the avatar for the length of its sound.
	/// </summary>
	public class Star : MazeObject
	{
		private float m_RadsPerSecond = 2.0f;
		private int m_Index;
		private SoundEffect m_Sound;

		public Star(AvatarMazeGame game, int index, Vector3 position, Model model, Texture2D texture)
			: base(game, "star", position, model, texture)
		{
			m_Index = index;
			m_Sound = game.Content.Load<SoundEffect>("Audio/Star");
		}

		public override void Update(GameTime gameTime)
		{
			if (!IsAlive)
			{
				return;
			}

			RotateY(m_RadsPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds);
			base.Update(gameTime);
		}

		public override void OnTrigger()
		{
			m_Game.ClearStar(m_Index);

			float duration = (float)m_Sound.Duration.TotalSeconds;
			m_Sound.Play();
			m_Game.DuckMusic(duration);
			m_Game.PauseMovement(duration);

			Destroy();
		}
	}
}
