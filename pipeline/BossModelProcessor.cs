/*
 * Replaces every material of a model with an effect material whose compiled effect is built from
 * the .glfx file named by EffectFile, using the GLSL effect importer and processor. Process stores
 * the model's identity before the base processor runs, because ConvertMaterial is called during
 * that run and resolves the effect path relative to the model file.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace AMG.Pipeline
{
    /// <summary>
    /// A ModelProcessor whose mesh parts all get the boss effect (a .glfx built with
    /// GlslEffectProcessor) instead of BasicEffect, so Bronty can set its parameters.
    /// </summary>
    [ContentProcessor(DisplayName = "Boss Model - AvatarMazeGame")]
    public class BossModelProcessor : ModelProcessor
    {
        private ContentIdentity modelIdentity;

        [DefaultValue("../Shaders/Bronty.glfx")]
        [Description("The boss effect, relative to the model file.")]
        public string EffectFile { get; set; } = "../Shaders/Bronty.glfx";

        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            modelIdentity = input.Identity;
            return base.Process(input, context);
        }

        protected override MaterialContent ConvertMaterial(MaterialContent material, ContentProcessorContext context)
        {
            // Only the source material's name carries over; none of its other properties are
            // copied to the new material.
            EffectMaterialContent effectMaterial = new EffectMaterialContent();
            effectMaterial.Name = material.Name;
            effectMaterial.CompiledEffect = context.BuildAsset<EffectContent, CompiledEffectContent>(
                new ExternalReference<EffectContent>(EffectFile, modelIdentity),
                "GlslEffectProcessor", null, "GlslEffectImporter", null);
            return base.ConvertMaterial(effectMaterial, context);
        }
    }
}
