using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
    /// <summary>
    /// Base class for all maze objects. Provides base functions for collision check and drawing.
    /// </summary>
    public class MazeObject
    {
        /// <summary>
        /// Radius at which to draw
        /// </summary>
        private const float DrawRadius = 1380;
        protected float YScale = 1;
        /// <summary>
        /// Area in which to engage with this object
        /// </summary>
        protected float m_TriggerRadius = 30;
        public bool IsHeld = false;
        protected AvatarMazeGame m_Game;
        protected bool m_WasWithinRadius = false;
        public string Tag { get; set; }
        public Model Model { get; set; }
        public Effect CustomEffect { get; set; }
        /// <summary>
        /// The avatar will not interact with this object, so all collision must be set up properly in 'Update'. Model skinning should be done
        /// in HLSL with whatever algo you want.
        /// </summary>
        public bool CustomDrawOnly { get; set; }
        public Texture2D Texture { get; set; }
        public Color Color { get; set; }
        public Vector3 Position { get; set; }
        public Vector2 Rotation { get; set; }
        public Vector2 Scale { get; set; }
        /// <summary>
        /// A held object ignores its own Position, Rotation and Scale and is drawn at the player's
        /// hand.
        /// </summary>
        public Matrix Matrix
        {
            get
            {
                if (IsHeld)
                    return m_Game.Player.HandMatrix;

                // Scale.Y stretches along Z and height comes from YScale. Scale is applied first,
                // then the X turn, then the Y turn, then the move to Position.
                return Matrix.CreateScale(Scale.X, YScale, Scale.Y)
                     * Matrix.CreateRotationX(Rotation.X)
                     * Matrix.CreateRotationY(Rotation.Y)
                     * Matrix.CreateTranslation(Position);
            }
        }
        public bool IsAlive { get; set; }
        /// <summary>
        /// Whether to draw or not, subclasses can optionally utilize this
        /// </summary>
        public bool ShouldDraw { get; set; }

        protected static Effect m_DefaultEffect;

        public MazeObject(AvatarMazeGame game, string tag, Vector3 position, Model model, Texture2D texture)
        {
            m_Game = game;
            this.Tag = tag;
            this.Position = position;
            this.Rotation = Vector2.Zero;
            this.Scale = Vector2.One;
            this.Model = model;
            this.Texture = texture;
            this.IsAlive = true;
            this.Color = Color.White;
            this.ShouldDraw = true;
        }

        public virtual void Update(GameTime gameTime)
        {
            // Dead objects skip the range checks, so ShouldDraw keeps whatever value it last had.
            if (!IsAlive)
                return;

            float dist = Vector3.Distance(Position, m_Game.Player.Position);
            if (dist < m_TriggerRadius)
            {
                // OnTrigger fires only on the frame the player enters the radius, not on every
                // frame spent inside it.
                if (!m_WasWithinRadius)
                    OnTrigger();
            }

            ShouldDraw = dist < DrawRadius;

            // This is stored after the check above so that the next frame can tell entry apart
            // from staying.
            m_WasWithinRadius = dist < m_TriggerRadius;
        }

        public virtual void PreDraw(GameTime gameTime) { }
        public virtual void PostDraw(GameTime gameTime) { }

        /// <summary>
        /// By default, triggering an object picks it up.
        /// </summary>
        public virtual void OnTrigger()
        {
            IsHeld = true;
        }

        public virtual void Destroy()
        {
            this.IsAlive = false;
        }

        public virtual void NotifyBeingDropped()
        {
            IsHeld = false;
        }

        protected void RotateY(float amount)
        {
            Rotation += new Vector2(0, amount);
            // Wraps by one full turn and only when passing 2π upward. Negative amounts are never
            // wrapped.
            if (Rotation.Y > MathHelper.TwoPi)
                Rotation -= new Vector2(0, MathHelper.TwoPi);
        }
    }
}
