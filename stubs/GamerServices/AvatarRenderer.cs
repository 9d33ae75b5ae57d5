// Stands in for Microsoft.Xna.Framework.GamerServices.AvatarRenderer and AvatarRendererState,
// the Xbox's avatar drawing service, which MonoGame does not have. The renderer is ready at
// once, describes the 71-bone skeleton of AvatarSkeleton, and draws a plain coloured box the
// size of an avatar at World in place of the avatar.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarRendererState
    {
        Ready
    }

    public class AvatarRenderer : IDisposable
    {
        // The marker's size in avatar space: about as wide, deep and tall as an avatar.
        static readonly Vector3 MarkerHalfSize = new Vector3(0.25f, 0.9f, 0.15f);

        readonly AvatarDescription m_Description;
        BasicEffect m_Effect;
        VertexPositionColor[] m_Vertices;
        short[] m_Indices;

        public AvatarRenderer(AvatarDescription avatarDescription)
        {
            m_Description = avatarDescription;
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        /// <summary>
        /// There is nothing to load, so the renderer is ready from the start.
        /// </summary>
        public AvatarRendererState State
        {
            get { return AvatarRendererState.Ready; }
        }

        /// <summary>
        /// The 71 bind-pose transforms, each relative to its parent bone.
        /// </summary>
        public ReadOnlyCollection<Matrix> BindPose
        {
            get { return AvatarSkeleton.BindPose; }
        }

        /// <summary>
        /// The parent of each of the 71 bones, -1 for the root. Parents come before children.
        /// </summary>
        public ReadOnlyCollection<int> ParentBones
        {
            get { return AvatarSkeleton.ParentBones; }
        }

        /// <summary>
        /// Draws the marker box at World with the current render states. Nothing is drawn when no
        /// GamerServicesComponent has given a game with a graphics device.
        /// </summary>
        public void Draw(IAvatarAnimation animation)
        {
            Game game = GamerServicesComponent.CurrentGame;
            IGraphicsDeviceService graphics = game != null ?
                (IGraphicsDeviceService)game.Services.GetService(typeof(IGraphicsDeviceService)) : null;
            GraphicsDevice device = graphics != null ? graphics.GraphicsDevice : null;
            if (device == null)
                return;

            if (m_Effect == null)
            {
                m_Effect = new BasicEffect(device);
                m_Effect.VertexColorEnabled = true;
                BuildMarker();
            }

            m_Effect.World = World;
            m_Effect.View = View;
            m_Effect.Projection = Projection;

            foreach (EffectPass pass in m_Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
                    m_Vertices, 0, m_Vertices.Length, m_Indices, 0, m_Indices.Length / 3);
            }
        }

        public void Dispose()
        {
            if (m_Effect != null)
            {
                m_Effect.Dispose();
                m_Effect = null;
            }
        }

        // A box standing on the origin, each face a shade of the description's colour so the
        // shape reads without lighting.
        void BuildMarker()
        {
            m_Vertices = new VertexPositionColor[24];
            m_Indices = new short[36];

            Vector3 center = new Vector3(0, MarkerHalfSize.Y, 0);
            int face = 0;
            // Normal, then two axes whose cross product is the normal.
            AddFace(face++, center, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, 0.65f);
            AddFace(face++, center, -Vector3.UnitX, Vector3.UnitZ, Vector3.UnitY, 0.65f);
            AddFace(face++, center, Vector3.UnitY, Vector3.UnitZ, Vector3.UnitX, 1.0f);
            AddFace(face++, center, -Vector3.UnitY, Vector3.UnitX, Vector3.UnitZ, 0.5f);
            AddFace(face++, center, Vector3.UnitZ, Vector3.UnitX, Vector3.UnitY, 0.85f);
            AddFace(face++, center, -Vector3.UnitZ, Vector3.UnitY, Vector3.UnitX, 0.85f);
        }

        void AddFace(int face, Vector3 center, Vector3 normal, Vector3 u, Vector3 v, float shade)
        {
            Color baseColor = m_Description.MarkerColor;
            Color color = new Color(baseColor.ToVector3() * shade);

            Vector3 middle = center + normal * MarkerHalfSize;
            u *= MarkerHalfSize;
            v *= MarkerHalfSize;

            // Corners run counter-clockwise seen from outside ...
            int first = face * 4;
            m_Vertices[first + 0] = new VertexPositionColor(middle - u - v, color);
            m_Vertices[first + 1] = new VertexPositionColor(middle + u - v, color);
            m_Vertices[first + 2] = new VertexPositionColor(middle + u + v, color);
            m_Vertices[first + 3] = new VertexPositionColor(middle - u + v, color);

            // ... and the triangles clockwise, the front-facing order under the default culling.
            int index = face * 6;
            m_Indices[index + 0] = (short)(first + 0);
            m_Indices[index + 1] = (short)(first + 2);
            m_Indices[index + 2] = (short)(first + 1);
            m_Indices[index + 3] = (short)(first + 0);
            m_Indices[index + 4] = (short)(first + 3);
            m_Indices[index + 5] = (short)(first + 2);
        }
    }
}
