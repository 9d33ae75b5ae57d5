using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
	/// <summary>
	/// Scrolls the credits up the screen in the HUD font. Once the last line has left the top of
	/// the screen, the game is told once that the credits are over.
	/// </summary>
	public class MazeCredits
	{
		private const float ScrollSpeed = 60.0f;
		private const float LineSpacing = 1.5f;

		private static readonly string[] m_Lines =
		{
			"Avatar Maze Game",
			"",
			"You found your way through every maze",
			"and brought the princess home.",
			"",
			"Thank you for playing!",
			"",
			"The End"
		};

		private AvatarMazeGame m_Game;
		private SpriteFont m_Font;
		private float m_Offset;
		private bool m_Finished;

		public MazeCredits(AvatarMazeGame game, SpriteFont font)
		{
			m_Game = game;
			m_Font = font;
		}

		public void Update(GameTime gameTime)
		{
			if (m_Finished)
			{
				return;
			}

			m_Offset += ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

			// The last line has passed once the whole block has scrolled from below the bottom
			// edge to above the top edge.
			float height = m_Lines.Length * m_Font.LineSpacing * LineSpacing;
			if (m_Offset > m_Game.GraphicsDevice.Viewport.Height + height)
			{
				m_Finished = true;
				m_Game.ReturnFromCredits();
			}
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			Viewport viewport = m_Game.GraphicsDevice.Viewport;
			float y = viewport.Height - m_Offset;

			foreach (string line in m_Lines)
			{
				float x = (viewport.Width - m_Font.MeasureString(line).X) * 0.5f;
				spriteBatch.DrawString(m_Font, line, new Vector2(x + 2, y + 2), Color.Black);
				spriteBatch.DrawString(m_Font, line, new Vector2(x, y), Color.White);
				y += m_Font.LineSpacing * LineSpacing;
			}
		}
	}
}
