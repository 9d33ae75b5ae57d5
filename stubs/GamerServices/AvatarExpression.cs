// Stands in for Microsoft.Xna.Framework.GamerServices.AvatarExpression (an avatar's face), which
// MonoGame does not have. The game only hands faces on from animations to the renderer, which
// draws no face here, so a face has no parts.
namespace Microsoft.Xna.Framework.GamerServices
{
    public struct AvatarExpression
    {
    }
}
