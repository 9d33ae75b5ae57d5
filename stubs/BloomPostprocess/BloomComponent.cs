// Stands in for BloomComponent of the XNA Bloom Postprocess sample, which cannot be had and
// whose HLSL effects cannot be compiled here. It applies no post-process effect: BeginDraw
// leaves drawing to the back buffer, and the component draws nothing of its own.
using System;
using Microsoft.Xna.Framework;

namespace BloomPostprocess
{
    public class BloomComponent : DrawableGameComponent
    {
        BloomSettings m_Settings = BloomSettings.PresetSettings[0];

        public BloomComponent(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// The preset the bloom would use. Kept, not applied.
        /// </summary>
        public BloomSettings Settings
        {
            get { return m_Settings; }
            set
            {
                m_Settings = value;
            }
        }

        /// <summary>
        /// Would redirect drawing into the bloom's render target; with no effect there is nothing
        /// to redirect, so the scene is drawn straight to the back buffer.
        /// </summary>
        public void BeginDraw()
        {
        }
    }
}
