using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
    /// <summary>
    /// Scenery scaled on the ground like Deco. It is never picked up.
    /// </summary>
    class Water : MazeObject
    {
        public Water(AvatarMazeGame game, Vector3 position, Model model, Texture2D texture, float scaleX, float scaleZ)
            : base(game, "Water", position, model, texture)
        {
            Scale = new Vector2(scaleX, scaleZ);
        }

        public override void Update(GameTime gameTime)
        {

        }
    }
}
