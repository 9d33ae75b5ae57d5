/*
 * Plays one avatar animation and, on a switch, crossfades from the pose on screen into the new
 * one. Each bone's scale and translation are lerped and its rotation slerped. UpdatePose writes
 * the result into m_Bones, which BoneTransforms wraps, so callers see each new pose through the
 * same collection. PlayX must snapshot m_Bones before the current animation changes.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace AMG
{
    /// <summary>
    /// Plays one animation at a time. Switching to another one blends from the pose shown at the
    /// moment of the switch into the new animation over BlendTime.
    /// </summary>
    public class AvatarBlendedAnimation : IAvatarAnimation
    {
        /// <summary>
        /// Sizes both bone arrays and bounds UpdatePose's loop, so the current animation must
        /// supply at least this many transforms.
        /// </summary>
        private const int BoneCount = 71;
        private static readonly TimeSpan BlendTime = TimeSpan.FromSeconds(0.25);

        private IAvatarAnimation m_Current;
        private Matrix[] m_BlendFrom = new Matrix[BoneCount];
        private Matrix[] m_Bones = new Matrix[BoneCount];
        private ReadOnlyCollection<Matrix> m_BoneTransforms;
        /// <summary>
        /// Starting at BlendTime means the first pose is the animation's own, with no blend.
        /// </summary>
        private TimeSpan m_BlendElapsed = BlendTime;

        public AvatarBlendedAnimation(IAvatarAnimation animation)
        {
            // A read-only view over m_Bones, so later writes into the array show through it
            // without a new collection.
            m_BoneTransforms = new ReadOnlyCollection<Matrix>(m_Bones);
            m_Current = animation;
            UpdatePose();
        }

        public ReadOnlyCollection<Matrix> BoneTransforms { get { return m_BoneTransforms; } }

        public AvatarExpression Expression { get { return m_Current.Expression; } }

        public TimeSpan Length { get { return m_Current.Length; } }

        public TimeSpan CurrentPosition
        {
            get { return m_Current.CurrentPosition; }
            set { m_Current.CurrentPosition = value; }
        }

        /// <summary>
        /// Starts the animation from its beginning with a blend from the current pose. Asking for
        /// the animation already playing does nothing, so it can be asked for every frame.
        /// </summary>
        public void PlayX(IAvatarAnimation animation)
        {
            if (animation == m_Current)
                return;

            // Taken before UpdatePose overwrites m_Bones, so a switch made mid-blend starts from
            // the half-blended pose actually shown.
            m_Bones.CopyTo(m_BlendFrom, 0);
            m_Current = animation;
            m_Current.CurrentPosition = TimeSpan.Zero;
            m_BlendElapsed = TimeSpan.Zero;
            UpdatePose();
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            m_Current.Update(elapsedAnimationTime, loop);

            // Stops growing after the blend ends; UpdatePose clamps the amount to 1 anyway.
            if (m_BlendElapsed < BlendTime)
                m_BlendElapsed += elapsedAnimationTime;

            UpdatePose();
        }

        private void UpdatePose()
        {
            ReadOnlyCollection<Matrix> target = m_Current.BoneTransforms;
            // For example, 0.1 s into the 0.25 s blend gives amount 0.4.
            float amount = Math.Min(1.0f, (float)(m_BlendElapsed.TotalSeconds / BlendTime.TotalSeconds));

            for (int i = 0; i < BoneCount; i++)
            {
                // Once fully blended, bones are copied directly and decomposition is skipped.
                if (amount >= 1.0f)
                {
                    m_Bones[i] = target[i];
                    continue;
                }

                Vector3 fromScale, toScale, fromTranslation, toTranslation;
                Quaternion fromRotation, toRotation;
                m_BlendFrom[i].Decompose(out fromScale, out fromRotation, out fromTranslation);
                target[i].Decompose(out toScale, out toRotation, out toTranslation);

                // Rebuilt as scale, then rotation, then translation, the order XNA's row-vector
                // matrices apply them.
                m_Bones[i] =
                    Matrix.CreateScale(Vector3.Lerp(fromScale, toScale, amount)) *
                    Matrix.CreateFromQuaternion(Quaternion.Slerp(fromRotation, toRotation, amount)) *
                    Matrix.CreateTranslation(Vector3.Lerp(fromTranslation, toTranslation, amount));
            }
        }
    }
}
