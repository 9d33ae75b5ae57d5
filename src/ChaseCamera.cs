using Microsoft.Xna.Framework;

namespace AMG
{
    /// <summary>
    /// A spring camera that follows ChasePosition. The desired position and the look-at point are
    /// given as offsets in the frame of ChaseDirection and Up: X right, Y up, Z backward.
    /// </summary>
    public class ChaseCamera
    {
        public Vector3 ChasePosition { get; set; }
        public Vector3 ChaseDirection { get; set; }
        public Vector3 Up { get; set; }

        public Vector3 DesiredPositionOffset { get; set; }
        public Vector3 LookAtOffset { get; set; }

        public float Stiffness { get; set; }
        public float Damping { get; set; }
        public float Mass { get; set; }

        public float AspectRatio { get; set; }
        public float NearPlaneDistance { get; set; }
        public float FarPlaneDistance { get; set; }

        public Vector3 Position { get; private set; }
        Vector3 m_Velocity;
        readonly float m_FieldOfView = MathHelper.PiOver4;

        public Matrix View { get; private set; }
        public Matrix Projection { get; private set; }

        public ChaseCamera()
        {
            ChaseDirection = Vector3.Forward;
            Up = Vector3.Up;
            DesiredPositionOffset = new Vector3(0, 2.0f, 2.0f);
            LookAtOffset = new Vector3(0, 2.8f, 0);
            Stiffness = 1800.0f;
            Damping = 600.0f;
            Mass = 50.0f;
            AspectRatio = 4.0f / 3.0f;
            NearPlaneDistance = 1.0f;
            FarPlaneDistance = 10000.0f;
        }

        /// <summary>
        /// The desired camera position, from ChasePosition and the offset turned into the chase
        /// frame.
        /// </summary>
        public Vector3 DesiredPosition
        {
            get { return ChasePosition + Vector3.TransformNormal(DesiredPositionOffset, ChaseFrame); }
        }

        Matrix ChaseFrame
        {
            get
            {
                Vector3 forward = Vector3.Normalize(ChaseDirection);
                Vector3 right = Vector3.Normalize(Vector3.Cross(forward, Up));
                Vector3 up = Vector3.Cross(right, forward);

                Matrix frame = Matrix.Identity;
                frame.Right = right;
                frame.Up = up;
                frame.Forward = forward;
                return frame;
            }
        }

        /// <summary>
        /// Puts the camera at its desired position with no velocity.
        /// </summary>
        public void Reset()
        {
            Position = DesiredPosition;
            m_Velocity = Vector3.Zero;
            UpdateMatrices();
        }

        /// <summary>
        /// Moves the camera toward its desired position by the spring: the force grows with the
        /// stretch and is damped by the velocity.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector3 stretch = Position - DesiredPosition;
            Vector3 force = -Stiffness * stretch - Damping * m_Velocity;

            Vector3 acceleration = force / Mass;
            m_Velocity += acceleration * elapsed;
            Position += m_Velocity * elapsed;

            UpdateMatrices();
        }

        void UpdateMatrices()
        {
            Vector3 lookAt = ChasePosition + Vector3.TransformNormal(LookAtOffset, ChaseFrame);
            View = Matrix.CreateLookAt(Position, lookAt, Up);
            Projection = Matrix.CreatePerspectiveFieldOfView(m_FieldOfView, AspectRatio,
                NearPlaneDistance, FarPlaneDistance);
        }
    }
}
