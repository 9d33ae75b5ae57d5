/*
 * A single coin worth one point. It spins and homes in on the player the same way the larger coin
 * does. Its pickup sound is throttled through static fields shared by all coins: after a sound
 * plays, further coin sounds are skipped for 0.05 seconds, and each sound that does play is panned
 * to the opposite side from the last one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
	class Coin : MazeObject
	{
		private const float m_TotalDuckTime = 2f;
		private const float m_TotalSoundDelayTime = 0.05f;
		/// <summary>
		/// Static, so the duck and delay timers below are shared by every coin.
		/// </summary>
		private static float m_CoinDuckTime = 0;
		private static float m_CoinSoundDelayTime = 0;
		private static bool m_PlayLeft = false;
		/// <summary>
		/// The game time when the shared delay was last lowered; used to lower it only once per
		/// frame.
		/// </summary>
		private static System.TimeSpan m_SoundDelayUpdatedAt;

		private float m_RadsPerSecond = 2.0f;
		private float m_SuckSpeed = 16f;
		private bool m_IsSucking = false;

		private SoundEffect m_Sound;

		public Coin(AvatarMazeGame game, string tag, Vector3 position, Model model, Texture2D texture) :
			base(game, tag, position, model, texture)
		{
			m_Sound = game.Content.Load<SoundEffect>("Audio/Coin");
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
				Position += ((vectorToCollector.LengthSquared() < candidateMove.LengthSquared()) ? vectorToCollector : candidateMove);

				if (vectorToCollector.Length() <= m_Game.Player.Radius)
				{
					Collect();
				}
				else
				{
					m_SuckSpeed *= 1.25f;
				}
			}
			else
			{
				RotateY(m_RadsPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds);
				base.Update(gameTime);
			}

			// Reduce ducking
			if (m_CoinDuckTime > 0)
			{
				float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
				m_CoinDuckTime -= elapsedSeconds;

				if (m_CoinDuckTime < 0)
				{
					m_CoinDuckTime = 0;
				}
			}

			// The shared delay drops once per frame, however many coins are updated in it.
			if (m_CoinSoundDelayTime > 0 && gameTime.TotalGameTime != m_SoundDelayUpdatedAt)
			{
				m_SoundDelayUpdatedAt = gameTime.TotalGameTime;
				float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
				m_CoinSoundDelayTime -= elapsedSeconds;				
			}
		}



		public override void OnTrigger()
		{
			m_IsSucking = true;
			
		}

		private void Collect()
		{
			// The point is added even when the sound is skipped.
			m_Game.Player.AddCoin(1);

			// Allow coin sound to play
			if (m_CoinSoundDelayTime <= 0)
			{
				// Ducking lowers volume by up to half: with 1 second of duck left, amount = 1/2 ×
				// 0.5 = 0.25, so the volume is 0.75.
				float amount = (m_CoinDuckTime / m_TotalDuckTime) * 0.5f;
				// Pans fully left (-1) or fully right (+1), alternating on each coin sound that
				// plays.
				m_Sound.Play(1 - amount, 0, m_PlayLeft ? -1 : 1);

				m_PlayLeft = !m_PlayLeft;

				m_CoinSoundDelayTime = m_TotalSoundDelayTime;
			}

			Destroy();
		}
	}
}
