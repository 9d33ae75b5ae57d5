/*
 * A lava patch that bounces the player back unless the player has unlocked the item matching its
 * tag. In that case the lava is destroyed with a sound. Each frame Update tests the player's next
 * position against a square area around the patch and calls OnTrigger while the player is inside.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
	class Lava : MazeObject
	{
		private Vector2 areaMin = new Vector2();
		private Vector2 areaMax = new Vector2();
		private SoundEffect m_DestroySound;

		public Lava(AvatarMazeGame game, string tag, Vector3 position, Model model, Texture2D texture, float scaleX, float scaleZ, SoundEffect destroySound)
			: base(game, tag, position, model, texture)
		{
			m_TriggerRadius = 80;
			
			// Use the highest to scale all
			float maxScale = System.Math.Max(scaleX, scaleZ);
			// Uniform scaling keeps the model from stretching: scaleX 3 and scaleZ 5 give 5 on
			// every axis.
			Scale = new Vector2(maxScale, maxScale);
			YScale = maxScale;

			//Set up trigger area
            BoundingSphere bs = Model.Meshes[0].BoundingSphere;

			// Scale.X and Scale.Y are equal here, so the trigger area is a square.
			float halfX = Scale.X * 0.5f;
			float halfY = Scale.Y * 0.5f;

			// Half-width is the mesh radius × scale × 0.5. For example, radius 10 with scale 4
			// gives 20, so the area spans 40 units.
			areaMin.X = position.X - (bs.Radius * halfX);
            areaMin.Y = position.Z - (bs.Radius * halfY);

            areaMax.X = position.X + (bs.Radius * halfX);
            areaMax.Y = position.Z + (bs.Radius * halfY);

			m_DestroySound = destroySound;
		}

		public override void OnTrigger()
		{
			// Each colour is cleared by one unlock: purple by "Lava Boots", yellow by "Eye Suit",
			// orange by "Marble Suit". Any other tag always bounces.
			if (Tag == "purple" && m_Game.Player.UnlockedItem("Lava Boots"))
			{
				Destroy();
				return;
			}

			if (Tag == "yellow" && m_Game.Player.UnlockedItem("Eye Suit"))
			{
				Destroy();
				return;
			}

			if (Tag == "orange" && m_Game.Player.UnlockedItem("Marble Suit"))
			{
				Destroy();
				return;
			}


			m_Game.Player.Bounce();
		}

		public override void Destroy()
		{
			// Plays the sound on every Destroy call, including the tag-based ones above.
			m_DestroySound.Play();

			base.Destroy();
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			if (!IsAlive)
			{
				return;
			}

			Vector3 nextPosition = m_Game.Player.NextPosition;
			// Tests the player's upcoming position so the bounce happens before the player steps
			// onto the lava.
			bool isAlreadyInZone = nextPosition.X > areaMin.X && nextPosition.X < areaMax.X && nextPosition.Z > areaMin.Y && nextPosition.Z < areaMax.Y;

			if (isAlreadyInZone)
			{
				OnTrigger();
			}
		}

		/// <summary>
		/// The empty override replaces the base PreDraw, so none of its work runs for lava.
		/// </summary>
		public override void PreDraw(Microsoft.Xna.Framework.GameTime gameTime)
		{

		}
	}
}
