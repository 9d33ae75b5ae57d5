/*
 * A key the player picks up and carries as HeldItem. If the player has unlocked "White Suit", the
 * key is drawn white and at double size while it lies on the ground. Otherwise it is tinted light
 * grey. The scale change is undone in PostDraw, so it only affects drawing. Dropping the key makes
 * it collectable again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
	class DoorKey : MazeObject
	{
		private bool m_PickedUp;
		private bool m_CarrotPurchased;

		private SoundEffect m_PickUpSound;

		public DoorKey(AvatarMazeGame game, string tag, Vector3 position, Model model, Texture2D texture)
			: base(game, tag, position, model, texture)
		{
			m_TriggerRadius = 40;
			m_PickUpSound = game.Content.Load<SoundEffect>("Audio/Key");
			// Checks for a null player so the key can be built before a player exists.
			m_CarrotPurchased = m_Game.Player != null && m_Game.Player.UnlockedItem("White Suit");
			
			this.Color = m_CarrotPurchased ? Color.White : Color.LightGray;
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			if (!IsAlive)
			{
				return;
			}

			if (m_PickedUp)
			{
				// A carried key skips the base update.
				return;
			}

			base.Update(gameTime);
		}

		public override void OnTrigger()
		{
			if (!m_PickedUp)
			{
				m_Game.Player.HeldItem = this;
				m_PickedUp = true;

				m_PickUpSound.Play();
			}

			// Runs even when the key is already held.
			base.OnTrigger();
		}

		public override void PreDraw(Microsoft.Xna.Framework.GameTime gameTime)
		{
			// Double size applies only while the key is on the ground and the suit is unlocked.
			this.Scale = (m_CarrotPurchased && !m_PickedUp) ? (Vector2.One * 2) : Vector2.One;

			base.PreDraw(gameTime);
		}

		public override void PostDraw(Microsoft.Xna.Framework.GameTime gameTime)
		{
			this.Scale = Vector2.One;

			base.PostDraw(gameTime);
		}

		public override void NotifyBeingDropped()
		{
			m_PickedUp = false;

			base.NotifyBeingDropped();
		}
	}
}
