// Stands in for Microsoft.Xna.Framework.GamerServices.IAvatarAnimation, the animation interface
// that AvatarRenderer.Draw takes, which MonoGame does not have.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public interface IAvatarAnimation
    {
        /// <summary>
        /// One transform per avatar bone (71), each relative to the bone's bind pose.
        /// </summary>
        ReadOnlyCollection<Matrix> BoneTransforms { get; }

        TimeSpan CurrentPosition { get; set; }

        AvatarExpression Expression { get; }

        TimeSpan Length { get; }

        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }
}
