// Stands in for Microsoft.Xna.Framework.GamerServices.GamerServicesComponent, which pumps the
// Xbox gamer services and which MonoGame does not have. Every call of this stand-in finishes
// at once, so there is nothing to pump; the component only makes its game's graphics device
// known to AvatarRenderer.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        // The game whose graphics device the avatar renderers draw with.
        static Game m_Game;

        public GamerServicesComponent(Game game)
            : base(game)
        {
            m_Game = game;
        }

        internal static Game CurrentGame
        {
            get { return m_Game; }
        }
    }
}
