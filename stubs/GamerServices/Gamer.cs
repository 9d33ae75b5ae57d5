// Stands in for the profile classes of Microsoft.Xna.Framework.GamerServices (Gamer,
// SignedInGamer, SignedInGamerCollection, GamerPrivileges, SignedOutEventArgs), which MonoGame
// does not have. Nobody is signed in at start; Guide.ShowSignIn signs in one local profile and
// only a test's call to SignedInGamer.SignOut signs it out again.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        static readonly SignedInGamerCollection m_SignedInGamers = new SignedInGamerCollection();

        /// <summary>
        /// The profiles signed in on this machine, one per PlayerIndex at most.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return m_SignedInGamers; }
        }
    }

    public class SignedInGamer : Gamer
    {
        readonly PlayerIndex m_PlayerIndex;
        readonly GamerPrivileges m_Privileges = new GamerPrivileges();

        SignedInGamer(PlayerIndex playerIndex)
        {
            m_PlayerIndex = playerIndex;
        }

        /// <summary>
        /// Raised by SignOut, which only tests call.
        /// </summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public PlayerIndex PlayerIndex
        {
            get { return m_PlayerIndex; }
        }

        /// <summary>
        /// The profile is a local one of its own, never a guest of another.
        /// </summary>
        public bool IsGuest
        {
            get { return false; }
        }

        /// <summary>
        /// There is no Live here.
        /// </summary>
        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public GamerPrivileges Privileges
        {
            get { return m_Privileges; }
        }

        /// <summary>
        /// Signs a local profile in on the given player. Returns false when one is already there.
        /// </summary>
        internal static bool SignIn(PlayerIndex playerIndex)
        {
            return SignedInGamers.Add(new SignedInGamer(playerIndex));
        }

        /// <summary>
        /// For tests: signs out the profile on the given player and raises SignedOut for it.
        /// Does nothing when no one is signed in there.
        /// </summary>
        public static void SignOut(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = SignedInGamers.Remove(playerIndex);
            if (gamer == null)
                return;

            EventHandler<SignedOutEventArgs> handler = SignedOut;
            if (handler != null)
                handler(null, new SignedOutEventArgs(gamer));
        }
    }

    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        // Indexed by PlayerIndex; null where no one is signed in.
        readonly SignedInGamer[] m_Gamers = new SignedInGamer[4];

        internal SignedInGamerCollection()
        {
        }

        /// <summary>
        /// The profile signed in on the given player, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return m_Gamers[(int)index]; }
        }

        internal bool Add(SignedInGamer gamer)
        {
            if (m_Gamers[(int)gamer.PlayerIndex] != null)
                return false;

            m_Gamers[(int)gamer.PlayerIndex] = gamer;
            return true;
        }

        internal SignedInGamer Remove(PlayerIndex index)
        {
            SignedInGamer gamer = m_Gamers[(int)index];
            m_Gamers[(int)index] = null;
            return gamer;
        }

        /// <summary>
        /// Enumerates the signed-in profiles in PlayerIndex order.
        /// </summary>
        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            foreach (SignedInGamer gamer in m_Gamers)
            {
                if (gamer != null)
                    yield return gamer;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        /// <summary>
        /// A local profile may not buy anything.
        /// </summary>
        public bool AllowPurchaseContent
        {
            get { return false; }
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        readonly SignedInGamer m_Gamer;

        internal SignedOutEventArgs(SignedInGamer gamer)
        {
            m_Gamer = gamer;
        }

        public SignedInGamer Gamer
        {
            get { return m_Gamer; }
        }
    }
}
