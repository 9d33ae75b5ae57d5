/*
 * A door blocks the player inside a rectangle around it until they arrive holding an item whose
 * Tag matches. Update tests the player's next position each frame, and OnTrigger either opens the
 * door or bounces the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace AMG
{
    class Door : MazeObject
    {
        SoundEffect unlockSound;
        Vector2 areaMin = new Vector2();
        Vector2 areaMax = new Vector2();

        public Door(AvatarMazeGame game, string tag, Vector3 position, Model model, Texture2D texture)
            : base(game, tag, position, model, texture)
        {
            // The rectangle reaches 70 either side in X and 20 in Z, and the .Y fields hold Z. A
            // door at (100, 0, 50) covers X 30..170 and Z 30..70.
            areaMin.X = position.X - 70;
            areaMin.Y = position.Z - 20;
            areaMax.X = position.X + 70;
            areaMax.Y = position.Z + 20;

            unlockSound = game.Content.Load<SoundEffect>("Audio/Unlock");
        }

        public override void Update(GameTime gameTime)
        {
            if (!IsAlive)
                return;

            //Test Ground Collision
            Vector3 newPosition = m_Game.Player.NextPosition;
            // The bounds are strict, so a position exactly on an edge is outside.
            bool isInArea = (newPosition.X > areaMin.X && newPosition.X < areaMax.X && newPosition.Z > areaMin.Y && newPosition.Z < areaMax.Y);
            if (isInArea)
            {
                OnTrigger();
            }
        }

        public override void OnTrigger()
        {
            if (m_Game.Player.HeldItem != null && m_Game.Player.HeldItem.Tag == this.Tag)
            {
                m_Game.Player.HeldItem.Destroy();
                m_Game.Player.HeldItem = null;
                unlockSound.Play();
                // Once IsAlive is false, Update returns early and the door stops blocking.
                Destroy();
            }
            else
            {
                // This runs on every frame the player's next position is inside, not only on
                // entry.
                m_Game.Player.Bounce();
            }
        }
    }
}
