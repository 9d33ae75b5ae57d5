/*
 * Models one firework in two phases, both driven by Update. First a shell climbs straight up until
 * its random rise time runs out. Then it bursts into sparks that spread from the burst point and
 * fall under gravity. Draw renders either the shell or the sparks with the sphere model. Update's
 * out flag tells the caller when the sparks have lived SparkLife seconds. Destroy stops and
 * disposes the whistle instance, so the owner should call it when it removes the firework.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
	/// <summary>
	/// Rises from its launch position with a whistle, then bursts with a bang into sparks that
	/// fall and fade. Once the sparks are gone it asks its manager to remove it.
	/// </summary>
	public class Firework
	{
		private const int SparkCount = 24;
		private const float RiseSpeed = 250.0f;
		private const float SparkSpeed = 120.0f;
		private const float Gravity = 150.0f;
		private const float SparkLife = 1.5f;

		private AvatarMazeGame m_Game;
		private Model m_Model;
		private SoundEffectInstance m_Whistle;
		private SoundEffect m_ExplodeSound;

		private Vector3 m_Position;
		private float m_RiseTime;
		private bool m_HasBurst;
		private float m_SparkAge;
		private Vector3[] m_SparkPositions = new Vector3[SparkCount];
		private Vector3[] m_SparkVelocities = new Vector3[SparkCount];
		private Color m_Color;

		public Firework(AvatarMazeGame game, Vector3 position, Random random, SoundEffect whistleSound, SoundEffect explodeSound)
		{
			m_Game = game;
			m_Model = game.Content.Load<Model>("sphere");
			m_Position = position;
			m_ExplodeSound = explodeSound;

			// Each firework climbs for 1 to 2 seconds and gets its own bright colour.
			m_RiseTime = 1.0f + (float)random.NextDouble();
			m_Color = new Color(0.5f + 0.5f * (float)random.NextDouble(),
				0.5f + 0.5f * (float)random.NextDouble(),
				0.5f + 0.5f * (float)random.NextDouble());

			for (int i = 0; i < SparkCount; i++)
			{
				Vector3 direction = new Vector3((float)random.NextDouble() - 0.5f,
					(float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f);
				// Normalizing a zero vector would give NaN, so the rare case of all three draws
				// being 0.5 falls back to straight up.
				if (direction == Vector3.Zero)
					direction = Vector3.Up;
				// Each component lies in [-0.5, 0.5), so normalizing gives every spark the same
				// speed of 120 in a random direction.
				m_SparkVelocities[i] = Vector3.Normalize(direction) * SparkSpeed;
			}

			m_Whistle = whistleSound.CreateInstance();
			m_Whistle.Play();
		}

		public void Update(GameTime gameTime, out bool remove)
		{
			float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
			remove = false;

			if (!m_HasBurst)
			{
				m_Position.Y += RiseSpeed * elapsed;
				m_RiseTime -= elapsed;
				if (m_RiseTime <= 0)
				{
					Burst();
				}
				// The sparks do not move in the frame of the burst; they start moving on the next
				// Update.
				return;
			}

			m_SparkAge += elapsed;
			for (int i = 0; i < SparkCount; i++)
			{
				m_SparkVelocities[i].Y -= Gravity * elapsed;
				m_SparkPositions[i] += m_SparkVelocities[i] * elapsed;
			}

			// At 60 updates per second, the sparks last about 90 frames before remove becomes
			// true.
			remove = m_SparkAge >= SparkLife;
		}

		private void Burst()
		{
			m_HasBurst = true;
			m_Whistle.Stop();
			m_ExplodeSound.Play();

			for (int i = 0; i < SparkCount; i++)
			{
				// All sparks start at the shell's last position; until this runs they hold zero
				// vectors and are not drawn.
				m_SparkPositions[i] = m_Position;
			}
		}

		public void Draw()
		{
			if (!m_HasBurst)
			{
				m_Game.DrawModel(m_Model, Matrix.CreateScale(0.4f) * Matrix.CreateTranslation(m_Position), null, m_Color, false);
				return;
			}

			// The sparks darken toward black as they age.
			Color color = m_Color * (1.0f - MathHelper.Clamp(m_SparkAge / SparkLife, 0, 1));
			for (int i = 0; i < SparkCount; i++)
			{
				m_Game.DrawModel(m_Model, Matrix.CreateScale(0.25f) * Matrix.CreateTranslation(m_SparkPositions[i]), null, color, false);
			}
		}

		public void Destroy()
		{
			m_Whistle.Stop();
			m_Whistle.Dispose();
		}
	}
}
