// Stands in for Microsoft.Xna.Framework.GamerServices.AvatarExpression (an avatar's face:
// eyes, eyebrows and mouth) and its AvatarEye, AvatarEyebrow and AvatarMouth values, which
// MonoGame does not have. The default value is the neutral face.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarEye
    {
        Neutral,
        Blink,
        Happy,
        Sad,
        Angry,
        Surprised
    }

    public enum AvatarEyebrow
    {
        Neutral,
        Raised,
        Sad,
        Angry
    }

    public enum AvatarMouth
    {
        Neutral,
        Smile,
        Frown,
        Open
    }

    public struct AvatarExpression
    {
        public AvatarEye LeftEye { get; set; }
        public AvatarEye RightEye { get; set; }
        public AvatarEyebrow LeftEyebrow { get; set; }
        public AvatarEyebrow RightEyebrow { get; set; }
        public AvatarMouth Mouth { get; set; }
    }
}
