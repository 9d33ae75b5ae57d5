/*
 * Runs a fireworks display. At random intervals it launches a new firework from a random X inside
 * the launch zone, at a fixed Y and Z, with a randomly chosen whistle and explosion sound. No more
 * than six fireworks are active at once. Each frame every firework is updated. Any firework that
 * reports it is finished is destroyed and then removed in a second pass, which keeps the list
 * stable while it is being walked.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace AMG
{
	public class FireworkManager
	{
		static System.Random random = new System.Random();

		private const int MaxActive = 6;
		private const int MaxDelay = 400;
		private const int MinDelay = 25;
		private AvatarMazeGame m_Game;
		/// <summary>
		/// The first launch comes half a second after creation.
		/// </summary>
		private float m_CurDelay = 0.5f;
		private List<Firework> m_ActiveFireworks = new List<Firework>();
		private List<int> m_ToRemove = new List<int>();
		private List<SoundEffect> m_WhistleSounds = new List<SoundEffect>();
		private List<SoundEffect> m_ExplodeSounds = new List<SoundEffect>();


		public int LaunchZone_X_Min;
		public int LaunchZone_X_Max = 10;
		public int LaunchPos_Z = 50;
		public int LaunchPos_Y = 10;
		public float GroundHeight;

		public FireworkManager(AvatarMazeGame game, int launchPosY, int launchPosZ)
		{
			m_Game = game;

			LaunchPos_Y = launchPosY;
			LaunchPos_Z = launchPosZ;

			m_WhistleSounds.Add(game.Content.Load<SoundEffect>("Audio/Firework_Whistle_1"));
			m_WhistleSounds.Add(game.Content.Load<SoundEffect>("Audio/Firework_Whistle_2"));

			m_ExplodeSounds.Add(game.Content.Load<SoundEffect>("Audio/Firework_Explode_1"));
			m_ExplodeSounds.Add(game.Content.Load<SoundEffect>("Audio/Firework_Explode_2"));
			m_ExplodeSounds.Add(game.Content.Load<SoundEffect>("Audio/Firework_Explode_3"));
		}


		public void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			m_CurDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;

			// While six fireworks are active the delay keeps falling below zero, so a new launch
			// happens on the first frame a slot frees.
			if (m_CurDelay <= 0 && m_ActiveFireworks.Count < MaxActive)
			{
				int range = LaunchZone_X_Max - LaunchZone_X_Min;
				// random.Next excludes its bound, so X ranges from LaunchZone_X_Min up to
				// LaunchZone_X_Max - 1. A range of zero always gives LaunchZone_X_Min.
				int launchPosX = LaunchZone_X_Min + random.Next(range);

				Firework fw = new Firework(m_Game, new Microsoft.Xna.Framework.Vector3(launchPosX, LaunchPos_Y, LaunchPos_Z), random, GetRandomWhistle(), GetRandomExplodeSound());
				m_ActiveFireworks.Add(fw);

				// Gives the next gap in hundredths of a second: 0.25 to 3.99 seconds.
				m_CurDelay = random.Next(MinDelay, MaxDelay) / 100f;
			}

			// Update existing fireworks
			for (int i = 0; i < m_ActiveFireworks.Count; ++i)
			{
				Firework fw = m_ActiveFireworks[i];
				bool shouldRemove = false;
				fw.Update(gameTime, out shouldRemove);

				if (shouldRemove)
				{
					fw.Destroy();
					// Indices are recorded in ascending order.
					m_ToRemove.Add(i);
				}
			}

			// Remove requested ones
			for (int i = m_ToRemove.Count - 1; i >= 0; --i)
			{
				// Removing from the highest index down keeps the lower recorded indices valid.
				m_ActiveFireworks.RemoveAt(m_ToRemove[i]);
			}
			m_ToRemove.Clear();
		}

		public void Draw()
		{
			foreach (Firework fw in m_ActiveFireworks)
			{
				fw.Draw();
			}
		}

		public void Destroy()
		{
			foreach (Firework fw in m_ActiveFireworks)
			{
				fw.Destroy();
			}
		}

		private SoundEffect GetRandomWhistle()
		{
			int index = random.Next(m_WhistleSounds.Count);
			return m_WhistleSounds[index];
		}

		private SoundEffect GetRandomExplodeSound()
		{
			int index = random.Next(m_ExplodeSounds.Count);
			return m_ExplodeSounds[index];
		}
	}
}
