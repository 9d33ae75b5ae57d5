/*
 * Checks that AvatarBlendedAnimation blends from the pose it is showing toward a newly requested
 * animation over time, and that asking again for the animation already playing changes nothing.
 */
using System;
using System.Collections.Generic;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework;
using Xunit;

namespace AMG.Tests
{
    public class AnimationTests
    {
        /// <summary>
        /// Builds a two-second animation that holds bone 0 at X = x from time zero, so bone 0's X
        /// between two such poses shows how far the blend has got.
        /// </summary>
        static CustomAvatarAnimationPlayer Pose(float x)
        {
            List<Keyframe> keyframes = new List<Keyframe>
            {
                new Keyframe { Bone = 0, Time = TimeSpan.Zero, Transform = Matrix.CreateTranslation(x, 0, 0) }
            };
            return new CustomAvatarAnimationPlayer("pose", TimeSpan.FromSeconds(2), keyframes, new List<ExpressionKeyframe>());
        }

        [Fact]
        public void PlayXBlendsFromTheCurrentPoseAndIgnoresARepeatedRequest()
        {
            CustomAvatarAnimationPlayer from = Pose(0);
            CustomAvatarAnimationPlayer to = Pose(10);
            AvatarBlendedAnimation blended = new AvatarBlendedAnimation(from);

            blended.PlayX(to);
            Assert.Equal(0, blended.BoneTransforms[0].Translation.X, 3);

            blended.Update(TimeSpan.FromSeconds(0.125), true);
            // Halfway from 0 to 10 after 0.125 s; with the later assert of 10 after another 0.125
            // s, these put the whole blend at 0.25 s.
            Assert.Equal(5, blended.BoneTransforms[0].Translation.X, 3);

            // Asking again for the animation already playing neither restarts it nor the blend.
            blended.PlayX(to);
            Assert.Equal(TimeSpan.FromSeconds(0.125), to.CurrentPosition);
            blended.Update(TimeSpan.FromSeconds(0.125), true);
            Assert.Equal(10, blended.BoneTransforms[0].Translation.X, 3);
        }
    }
}
