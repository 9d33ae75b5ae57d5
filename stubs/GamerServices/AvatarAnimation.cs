// Stands in for Microsoft.Xna.Framework.GamerServices.AvatarAnimation and
// AvatarAnimationPreset, the Xbox's built-in avatar animations, which MonoGame does not have.
// The presets carry no motion here: every bone stays at its bind pose and the face stays
// neutral, while the position advances and loops over a length of the preset's own.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarAnimationPreset
    {
        Stand0,
        Celebrate,
        Clap,
        Wave
    }

    public class AvatarAnimation : IAvatarAnimation
    {
        readonly TimeSpan m_Length;
        readonly ReadOnlyCollection<Matrix> m_BoneTransforms;
        TimeSpan m_CurrentPosition;

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            switch (animationPreset)
            {
                case AvatarAnimationPreset.Stand0:      m_Length = TimeSpan.FromSeconds(5); break;
                case AvatarAnimationPreset.Celebrate:   m_Length = TimeSpan.FromSeconds(3); break;
                case AvatarAnimationPreset.Clap:        m_Length = TimeSpan.FromSeconds(2.5); break;
                case AvatarAnimationPreset.Wave:        m_Length = TimeSpan.FromSeconds(3); break;
                default: throw new ArgumentOutOfRangeException("animationPreset");
            }

            Matrix[] bones = new Matrix[AvatarSkeleton.BoneCount];
            for (int i = 0; i < bones.Length; i++)
                bones[i] = Matrix.Identity;
            m_BoneTransforms = new ReadOnlyCollection<Matrix>(bones);
        }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return m_BoneTransforms; }
        }

        public TimeSpan CurrentPosition
        {
            get { return m_CurrentPosition; }
            set
            {
                m_CurrentPosition = value;
            }
        }

        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        public TimeSpan Length
        {
            get { return m_Length; }
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            m_CurrentPosition = AnimationClock.Advance(m_CurrentPosition, elapsedAnimationTime, m_Length, loop);
        }
    }
}
