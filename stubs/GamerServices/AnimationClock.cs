// Part of the stand-in for Microsoft.Xna.Framework.GamerServices' avatar animations: the
// position arithmetic shared by AvatarAnimation and CustomAvatarAnimationPlayer.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    internal static class AnimationClock
    {
        /// <summary>
        /// The position after elapsed more time: past the end it wraps round when looping and
        /// stops at the end otherwise.
        /// </summary>
        public static TimeSpan Advance(TimeSpan position, TimeSpan elapsed, TimeSpan length, bool loop)
        {
            position += elapsed;
            if (position < length)
                return position;

            if (!loop)
                return length;
            return TimeSpan.FromTicks(position.Ticks % length.Ticks);
        }
    }
}
