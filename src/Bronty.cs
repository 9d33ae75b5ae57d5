/*
 * A boss object that blocks the player inside a fixed box around its spawn point and is defeated
 * when the player reaches it carrying an item whose tag matches its own. Each frame Update tests
 * the player's next position against that box and calls OnTrigger. Without a match, the player
 * bounces back. With a match, a shatter starts: a two-second countdown that holds the player still
 * and drives a custom shader through SetupEffect. At its end the object destroys itself and starts
 * the game's ending sequence. Between these events it growls at random intervals.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
	class Bronty : MazeObject
	{
		/// <summary>
		/// Trigger box corners on the ground plane; Y holds world Z.
		/// </summary>
		private Vector2 areaMin = new Vector2();
		private Vector2 areaMax = new Vector2();
		private SoundEffect m_ShatterSound;
		private SoundEffect m_BounceSound;
		/// <summary>
		/// Counts down the time left before the bounce sound may play again.
		/// </summary>
		private float m_CurBounceSoundTimer = 0f;

		/// <summary>
		/// Seconds elapsed in the shatter, from 0 up to shatterDuration; it also scales the
		/// shader's break-apart values.
		/// </summary>
		private float m_CurShatterAmount = 0f;
		private bool m_IsShattering = false;

		private SoundEffect[] m_GrowlSound = new SoundEffect[2];
		private float m_CurGrowlTimer = 0;

		static Random random = new Random();

		private const float translationRate = 10.0f;
		/// <summary>
		/// At the full 2 seconds of shatter this gives 6π radians, which is three turns.
		/// </summary>
		private const float rotationRate = MathHelper.Pi * 3; // 3 revs
		private const float duration = 2f;

		private const float shatterDuration = 2f;
		private const int growlTimeMin = 8;
		private const int growlTimeMax = 35;

		public Bronty(AvatarMazeGame game, string tag, Vector3 position, Model model, Texture2D texture)
			: base(game, tag, position, model, texture)
		{
			//Set up trigger area
			areaMin.X = position.X - 200;
			// The box is 400 units wide in X and 150 deep in Z, centred on the spawn position. It
			// stays fixed even though Position.X later follows the player.
			areaMin.Y = position.Z - 75;

			areaMax.X = position.X + 200;
			areaMax.Y = position.Z + 75;

			// Flip to face player
			Rotation = new Vector2(Rotation.X, MathHelper.Pi);

			CustomDrawOnly = true;

			m_ShatterSound = game.Content.Load<SoundEffect>("Audio/Shatter");
			m_GrowlSound[0] = game.Content.Load<SoundEffect>("Audio/BrontyGrowl1");
			m_GrowlSound[1] = game.Content.Load<SoundEffect>("Audio/BrontyGrowl2");

			m_BounceSound = game.Content.Load<SoundEffect>("Audio/Bounce");

			// random.Next excludes its upper bound, so each growl gap is a whole number of seconds
			// from 8 to 34.
			m_CurGrowlTimer = random.Next(growlTimeMin, growlTimeMax);
		}



		public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			if (!IsAlive)
			{
				return;
			}

			float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

			if (m_CurBounceSoundTimer > 0)
			{
				m_CurBounceSoundTimer -= elapsedSeconds;
			}

			if (m_IsShattering)
			{
				// Stopping the player on every frame of the shatter keeps them in place while the
				// break-apart plays.
				m_Game.Player.Stop();

				// Math.Min caps the value at exactly shatterDuration, so the equality test below
				// is reliable even with floating-point frame times.
				m_CurShatterAmount = Math.Min(shatterDuration, m_CurShatterAmount + elapsedSeconds);

				if (m_CurShatterAmount == shatterDuration)
				{
					// Return at once so the dead object does no further movement or trigger checks
					// this frame.
					Destroy();
					m_Game.BeginEndingSequence();
					return;
				}
			}
			else
			{
				m_CurGrowlTimer -= elapsedSeconds;

				if (m_CurGrowlTimer < 0)
				{
					// Time to growl!
					int soundVal = random.Next(0, 10);
					// Values 0 to 6 pick the first growl, so it plays 7 times in 10.
					if (soundVal < 7)
					{
						m_GrowlSound[0].Play();
					}
					else
					{
						m_GrowlSound[1].Play();
					}

					m_CurGrowlTimer = random.Next(growlTimeMin, growlTimeMax);
				}
			}

			// Slides sideways to track the player's X, kept within -120 to 100, so it stays in
			// front of the player across the corridor.
			Position = new Vector3(MathHelper.Clamp(m_Game.Player.Position.X, -120, 100),
				Position.Y, Position.Z);


			Vector3 nextPosition = m_Game.Player.NextPosition;
			// Uses the player's upcoming position, so the bounce can happen before the player
			// enters the box.
			bool isAlreadyInZone = nextPosition.X > areaMin.X && nextPosition.X < areaMax.X && nextPosition.Z > areaMin.Y && nextPosition.Z < areaMax.Y;

			if (isAlreadyInZone)
			{
				// This runs on every frame the player stays in the box, so OnTrigger can fire many
				// times in a row.
				OnTrigger();
			}

		}

		public override void PreDraw(Microsoft.Xna.Framework.GameTime gameTime)
		{
			// Custom draw the Bronty
			base.PreDraw(gameTime);



			// Draw the model. A model can have multiple meshes, so loop.
			Matrix[] transforms = new Matrix[Model.Bones.Count];
			// Each mesh needs its bone's absolute transform.
			Model.CopyAbsoluteBoneTransformsTo(transforms);

			foreach (ModelMesh mesh in Model.Meshes)
			{
				// This is where the mesh orientation is set, as well 
				// as our camera and projection.
				foreach (ModelMeshPart part in mesh.MeshParts)
				{
					// Sets the shader values on each part before the mesh is drawn.
					SetupEffect(transforms, mesh, part);
				}
				// Draw the mesh, using the effects set above.
				mesh.Draw();
			}
		}

		public override void OnTrigger()
		{
			// A match needs the held item's tag to equal this object's tag. Clearing HeldItem
			// afterwards means the match path runs only once.
			if (m_Game.Player.HeldItem != null && m_Game.Player.HeldItem.Tag == Tag)
			{
				m_Game.FadeMusic(0);
				m_Game.Player.HeldItem.Destroy();
				m_Game.Player.HeldItem = null;

				BeginShatter();
			}
			else
			{
				if (!m_IsShattering)
				{
					// The push scales with the player's speed boost, so faster players are thrown
					// back harder.
					m_Game.Player.Bounce(8 * m_Game.Player.SpeedBoost);
					if (m_CurBounceSoundTimer <= 0)
					{
						m_BounceSound.Play();
						// The sound is blocked for 85% of its length, so repeated bounces on
						// consecutive frames do not restart it each time.
						m_CurBounceSoundTimer = (float)m_BounceSound.Duration.TotalSeconds * 0.85f;
					}						
				}
			}
		}

		void BeginShatter()
		{
			m_ShatterSound.Play();
			m_IsShattering = true;
		}

		void SetupEffect(Matrix[] transforms, ModelMesh mesh, ModelMeshPart part)
		{
			// The matrix built from this object's position, rotation and scale.
			Matrix world = Matrix;

			Effect effect = part.Effect;


			effect.Parameters["modelTexture"].SetValue(Texture);// If mapped manually use this.

			// Over the 2-second shatter this grows from 0 to 20.
			effect.Parameters["TranslationAmount"].SetValue(translationRate * m_CurShatterAmount);

			effect.Parameters["RotationAmount"].SetValue(rotationRate * m_CurShatterAmount);

			effect.Parameters["time"].SetValue(m_CurShatterAmount);


			effect.Parameters["WorldViewProjection"].SetValue(world * AvatarMazeGame.Camera.View * AvatarMazeGame.Camera.Projection);
			effect.Parameters["World"].SetValue(world);

			effect.Parameters["eyePosition"].SetValue(AvatarMazeGame.Camera.Position);
			// The light sits at the camera, so lit faces are the ones facing the viewer.
			effect.Parameters["lightPosition"].SetValue(AvatarMazeGame.Camera.Position);

			effect.Parameters["ambientColor"].SetValue(Color.DarkGray.ToVector4());
			effect.Parameters["diffuseColor"].SetValue(Color.White.ToVector4());
			effect.Parameters["specularColor"].SetValue(Color.White.ToVector4());
			effect.Parameters["specularPower"].SetValue(50);
		}
	}
}
