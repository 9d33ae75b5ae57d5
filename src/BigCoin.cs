/*
 * A collectible worth three coins spins in place until its trigger fires, then homes in on the
 * player each frame and pays out once it is close enough. The trigger radius is copied from the
 * player's MagnetRadius when the coin is built, so later changes to the magnet do not reach
 * existing coins.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
	class BigCoin : MazeObject
	{
		private float m_RadsPerSecond = 2.0f;
		private float m_SuckSpeed = 16f;
		private bool m_IsSucking = false;

		private SoundEffect m_Sound;

		public BigCoin(AvatarMazeGame game, Vector3 position, Model model, Texture2D texture) :
			base(game, "", position, model, texture)
		{
			m_Sound = game.Content.Load<SoundEffect>("Audio/Coin");
			// Read once here, so the player must exist before any coin is created.
			m_TriggerRadius = game.Player.MagnetRadius;
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			if (!IsAlive)
			{
				return;
			}

			if (m_IsSucking)
			{
				float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

				// Push towards player until within a small radius
				Vector3 vectorToCollector = m_Game.Player.Position - this.Position;
				Vector3 candidateMove = Vector3.Normalize(vectorToCollector) * (m_SuckSpeed * elapsedSeconds);
				// Moves by the full remaining gap when that is shorter than one step, so the coin
				// lands on the player instead of overshooting.
				Position += ((vectorToCollector.LengthSquared() < candidateMove.LengthSquared()) ? vectorToCollector : candidateMove);

				// Uses the distance measured before this frame's move.
				if (vectorToCollector.Length() <= m_Game.Player.Radius)
				{
					Collect();
				}
				else
				{
					// The pull speeds up on each frame the coin is not yet collected: 16, 20, 25,
					// 31.25 and so on.
					m_SuckSpeed *= 1.25f;
				}
			}
			else
			{
				RotateY(m_RadsPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds);
				base.Update(gameTime);
			}		
		}


		public override void OnTrigger()
		{
			m_IsSucking = true;

		}

		private void Collect()
		{
			m_Game.Player.AddCoin(3);
			m_Sound.Play();

			Destroy();
		}
	}
}
