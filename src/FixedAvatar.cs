/*
 * A maze object whose constructor hands the game's LockAvatar a point offset from its own
 * position; its Update and PreDraw do nothing.
 */
using Microsoft.Xna.Framework;

namespace AMG {
    class FixedAvatar : MazeObject
    {
        public FixedAvatar(AvatarMazeGame game, string tag, Vector3 position)
            : base(game, tag, position, null, null)
        {
            // For example, a position of (10, 0, 0) passes (10, -40, 80).
            game.LockAvatar(position + new Vector3(0, -40, 80));
        }

        public override void Update(GameTime gameTime)
        {
            
        }
	
        public override void PreDraw(GameTime gameTime)
        {
        }
    }
}
