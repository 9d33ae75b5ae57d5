/*
 * The level exit. It spins in place. When triggered, it fades the music, plays the exit sound,
 * records the coin count and starts the player's victory animation. Halfway through the sound, it
 * marks the level cleared and requests the level held by the base Portal, which here is "Title".
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
	public class Goal : Portal
	{
		private float m_ExitDelay;
		private float m_RadsPerSecond = 2.0f;
		private SoundEffect m_Sound;

		public Goal(AvatarMazeGame game, Vector3 position, Model model, Texture2D texture)
			: base (game, position, "Title", model, texture)
		{
			m_Sound = game.Content.Load<SoundEffect>("Audio/ExitReached");

			// Don't use sinewave shader for this so its visible
			CustomEffect = null;
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			if (!IsAlive)
			{
				return;
			}

			float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

			// m_ExitDelay starts at zero, so nothing happens until OnTrigger sets it.
			if (m_ExitDelay > 0)
			{
				m_ExitDelay -= elapsedSeconds;

				// Runs only on the frame the countdown crosses zero, so the level load is
				// requested once.
				if (m_ExitDelay <= 0)
				{
					m_Game.SetCurrentLevelAsCleared();
					m_Game.RequestLevelLoad(m_TargetLevel);
				}
			}

			RotateY(m_RadsPerSecond * elapsedSeconds);
			base.Update(gameTime);
		}

		public override void OnTrigger()
		{
			m_Game.FadeMusic(0);
			m_Game.AwaitingLevelExit = true;
			// Half the sound's length: a 3-second sound gives a 1.5-second wait before the level
			// changes.
			m_ExitDelay = ((float)m_Sound.Duration.TotalSeconds) * 0.5f;
			m_Sound.Play();
			m_Game.m_LastCoinCount = m_Game.Player.Coins;
			m_Game.Player.PlayVictoryAnimX();
		}
	}
}
