// Stands in for CustomAvatarAnimationPlayer of the CustomAvatarAnimation sample library, which
// cannot be had. It plays a list of keyframes as an avatar animation: at any position each
// bone has the transform of its latest keyframe at or before that position (identity before
// the first), and the face is that of the latest expression keyframe (neutral before the
// first).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        const int BoneCount = 71;

        readonly TimeSpan m_Length;
        // Both in time order; keyframes at the same time keep their given order.
        readonly Keyframe[] m_Keyframes;
        readonly ExpressionKeyframe[] m_ExpressionKeyframes;

        readonly Matrix[] m_Bones = new Matrix[BoneCount];
        readonly ReadOnlyCollection<Matrix> m_BoneTransforms;
        AvatarExpression m_Expression;

        TimeSpan m_CurrentPosition;
        // The keyframes applied so far: those before these indexes.
        int m_NextKeyframe;
        int m_NextExpressionKeyframe;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, IList<Keyframe> keyframes,
            IList<ExpressionKeyframe> expressionKeyframes)
        {
            m_Length = length;
            m_Keyframes = SortByTime(keyframes, delegate(Keyframe k) { return k.Time; });
            m_ExpressionKeyframes = SortByTime(expressionKeyframes, delegate(ExpressionKeyframe k) { return k.Time; });
            m_BoneTransforms = new ReadOnlyCollection<Matrix>(m_Bones);

            Rewind();
            ApplyKeyframes();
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
                MoveTo(value);
            }
        }

        public AvatarExpression Expression
        {
            get { return m_Expression; }
        }

        public TimeSpan Length
        {
            get { return m_Length; }
        }

        /// <summary>
        /// Advances the position; past the end it wraps round when looping, and stays at the end
        /// otherwise.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            MoveTo(AnimationClock.Advance(m_CurrentPosition, elapsedAnimationTime, m_Length, loop));
        }

        void MoveTo(TimeSpan position)
        {
            // Going back (a wrap, or a position set by hand) replays from the start.
            if (position < m_CurrentPosition)
                Rewind();

            m_CurrentPosition = position;
            ApplyKeyframes();
        }

        void Rewind()
        {
            for (int i = 0; i < BoneCount; i++)
                m_Bones[i] = Matrix.Identity;
            m_Expression = new AvatarExpression();
            m_NextKeyframe = 0;
            m_NextExpressionKeyframe = 0;
        }

        // Applies the keyframes not yet applied whose time has come.
        void ApplyKeyframes()
        {
            while (m_NextKeyframe < m_Keyframes.Length && m_Keyframes[m_NextKeyframe].Time <= m_CurrentPosition)
            {
                Keyframe keyframe = m_Keyframes[m_NextKeyframe++];
                m_Bones[keyframe.Bone] = keyframe.Transform;
            }

            while (m_NextExpressionKeyframe < m_ExpressionKeyframes.Length &&
                   m_ExpressionKeyframes[m_NextExpressionKeyframe].Time <= m_CurrentPosition)
            {
                m_Expression = m_ExpressionKeyframes[m_NextExpressionKeyframe++].Expression;
            }
        }

        // A copy in time order. List.Sort is not stable, so equal times fall back on the given
        // order.
        static T[] SortByTime<T>(IList<T> items, Func<T, TimeSpan> timeOf)
        {
            T[] sorted = new T[items.Count];
            items.CopyTo(sorted, 0);

            int[] order = new int[sorted.Length];
            for (int i = 0; i < order.Length; i++)
                order[i] = i;

            Array.Sort(order, delegate(int a, int b)
            {
                int byTime = timeOf(sorted[a]).CompareTo(timeOf(sorted[b]));
                return byTime != 0 ? byTime : a.CompareTo(b);
            });

            T[] result = new T[sorted.Length];
            for (int i = 0; i < order.Length; i++)
                result[i] = sorted[order[i]];
            return result;
        }
    }
}
