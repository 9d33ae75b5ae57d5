/*
 * Static scenery that keeps its own X and Z scale and skips the base distance check, so it never
 * triggers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
    class Deco : MazeObject
    {
        public Deco(AvatarMazeGame game, Vector3 position, Model model, Texture2D texture, float scaleX, float scaleZ)
            : base(game, "Deco", position, model, texture)
        {
            // Scale.Y feeds the world matrix's Z axis; height comes from YScale.
            Scale = new Vector2(scaleX, scaleZ);
        }

        public override void Update(GameTime gameTime)
        {
            
        }
        public override void PreDraw(GameTime gameTime)
        {
            base.PreDraw(gameTime);
        }
    }
}
