/*
 * Packs per-particle data into one 36-byte vertex whose fields line up with the VertexDeclaration
 * offsets. The field order must stay in step with those offsets and SizeInBytes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Particle3DSample
{
    // Custom vertex structure for drawing particles as point sprites.
    struct ParticleVertex
    {
        /// <summary>
        /// Offset 0, 4 bytes, declared as Position index 0.
        /// </summary>
        public Short2 Corner;

        /// <summary>
        /// Offset 4, 12 bytes, declared as Position index 1.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Offset 16, 12 bytes, declared under the Normal usage.
        /// </summary>
        public Vector3 Velocity;

        /// <summary>
        /// Offset 28, 4 bytes, declared under the Color usage.
        /// </summary>
        public Color Random;

        /// <summary>
        /// Offset 32, 4 bytes, declared as TextureCoordinate 0, ending at 36.
        /// </summary>
        public float Time;

        // Describe the layout of this vertex structure. 
        public static readonly VertexDeclaration VertexDeclaration =
            new VertexDeclaration(new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Short2,
                                     VertexElementUsage.Position, 0),

                new VertexElement(4, VertexElementFormat.Vector3,
                                     VertexElementUsage.Position, 1),

                new VertexElement(16, VertexElementFormat.Vector3,
                                      VertexElementUsage.Normal, 0),

                new VertexElement(28, VertexElementFormat.Color,
                                      VertexElementUsage.Color, 0),

                new VertexElement(32, VertexElementFormat.Single,
                                      VertexElementUsage.TextureCoordinate, 0)
            });

        // Describe the size of this vertex structure.
        public const int SizeInBytes = 36;
    }
}
