using System.IO;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace AMG.Pipeline
{
    /// <summary>
    /// Reads a .glfx file (the format is described in GlslEffectProcessor) as plain text.
    /// </summary>
    [ContentImporter(".glfx", DisplayName = "GLSL Effect - AvatarMazeGame", DefaultProcessor = "GlslEffectProcessor")]
    public class GlslEffectImporter : ContentImporter<EffectContent>
    {
        public override EffectContent Import(string filename, ContentImporterContext context)
        {
            EffectContent effect = new EffectContent();
            effect.Identity = new ContentIdentity(filename);
            effect.EffectCode = File.ReadAllText(filename);
            return effect;
        }
    }
}
