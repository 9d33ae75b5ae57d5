/*
 * A hammer the player can pick up and carry as HeldItem. It lies on the ground at double size,
 * turned a quarter turn about Y. While held, it is drawn at normal size and skips the base update.
 * Dropping it makes it collectable again.
 */
using Microsoft.Xna.Framework;

namespace AMG
{
	class Hammer : MazeObject
	{
		/// <summary>
		/// About π/180, for converting the degree limits below to radians.
		/// </summary>
		private const float Deg2Rad = 0.0174533f;

		private const float m_MinRot = 65.0f * Deg2Rad;
		private const float m_MaxRot = -45.0f * Deg2Rad;

		private bool m_PickedUp;
		private const float m_TotalDownwardTime = 0.25f;
		private const float m_TotalUpwardTime = 0.35f;
		private float m_CurDownwardTimer;
		private float m_CurUpwardTimer;

		public Hammer(AvatarMazeGame game, string tag, Vector3 position, Microsoft.Xna.Framework.Graphics.Model model, Microsoft.Xna.Framework.Graphics.Texture2D texture) :
			base(game, tag, position, model, texture)
		{
			m_TriggerRadius = 40;
			// Turns a quarter turn (π/2) about Y and keeps the existing X rotation.
			Rotation = new Vector2(Rotation.X, MathHelper.PiOver2);
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			if (!IsAlive)
			{
				return;
			}

			if (m_PickedUp)
			{
				// Held hammers are reset to normal size every frame, undoing the doubled ground
				// size.
				Scale = Vector2.One;
				return;
			}

			Scale = new Vector2(2, 2);

			base.Update(gameTime);
		}

		public override void OnTrigger()
		{
			if (!m_PickedUp)
			{
				m_Game.Player.HeldItem = this;
				m_PickedUp = true;

				// Ignore and prepare to plant
				m_CurUpwardTimer = m_TotalUpwardTime;
				// Marks the hammer as carried.
				IsHeld = true;
			}
		}

		public override void NotifyBeingDropped()
		{
			m_PickedUp = false;

			base.NotifyBeingDropped();
		}
	}
}
