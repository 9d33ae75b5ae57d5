// Stands in for the data types of the CustomAvatarAnimation sample library (an animation
// exported for Xbox avatars), which cannot be had. The content files in Content/Animations are
// IntermediateSerializer XML of CustomAvatarAnimationData, built with XmlImporter and
// PassThroughProcessor and read back by MonoGame's reflective reader, so every member is a
// public read/write property and each type has a parameterless constructor.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    public class CustomAvatarAnimationData
    {
        public CustomAvatarAnimationData()
        {
            Name = "";
            Keyframes = new List<Keyframe>();
            ExpressionKeyframes = new List<ExpressionKeyframe>();
        }

        public string Name { get; set; }

        public TimeSpan Length { get; set; }

        public List<Keyframe> Keyframes { get; set; }

        public List<ExpressionKeyframe> ExpressionKeyframes { get; set; }
    }

    /// <summary>
    /// From Time on, the bone's transform (relative to its bind pose) is Transform.
    /// </summary>
    public class Keyframe
    {
        public Keyframe()
        {
            Transform = Matrix.Identity;
        }

        public int Bone { get; set; }

        public TimeSpan Time { get; set; }

        public Matrix Transform { get; set; }
    }

    /// <summary>
    /// From Time on, the face is Expression.
    /// </summary>
    public class ExpressionKeyframe
    {
        public TimeSpan Time { get; set; }

        public AvatarExpression Expression { get; set; }
    }
}
