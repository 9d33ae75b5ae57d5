using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
    /// <summary>
    /// Scenery scaled on the ground like Deco, and like it never picked up.
    /// </summary>
    class Water : Deco
    {
        public Water(AvatarMazeGame game, Vector3 position, Model model, Texture2D texture, float scaleX, float scaleZ)
            : base(game, position, model, texture, scaleX, scaleZ)
        {
        }
    }
}
