// Stands in for Microsoft.Xna.Framework.GamerServices.AvatarDescription (a profile's avatar, as
// stored on Xbox Live), which MonoGame does not have. A signed-in gamer's description arrives
// at once; here it only picks the colour of the renderer's marker.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarDescription
    {
        static readonly Random m_Random = new Random();

        readonly Color m_MarkerColor;

        AvatarDescription(Color markerColor)
        {
            m_MarkerColor = markerColor;
        }

        /// <summary>
        /// Every description made here is usable.
        /// </summary>
        public bool IsValid
        {
            get { return true; }
        }

        internal Color MarkerColor
        {
            get { return m_MarkerColor; }
        }

        /// <summary>
        /// The description of the given gamer. It is ready at once: the callback, when given, is
        /// called before this returns.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            CompletedAsyncResult result = new CompletedAsyncResult(state, new AvatarDescription(Color.Orange));
            if (callback != null)
                callback(result);
            return result;
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return (AvatarDescription)((CompletedAsyncResult)result).Value;
        }

        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription(new Color(m_Random.Next(64, 256), m_Random.Next(64, 256), m_Random.Next(64, 256)));
        }
    }
}
