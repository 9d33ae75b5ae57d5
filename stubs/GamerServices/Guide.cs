// Stands in for Microsoft.Xna.Framework.GamerServices.Guide, the Xbox system guide, which
// MonoGame does not have. There is no guide overlay, no Live and no marketplace here: message
// boxes go to the console, sign-in signs in one local profile, and the game stays a trial.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        // The game is never bought here, so it starts and stays a trial unless a test says
        // otherwise through SetTrialModeForTests.
        static bool m_IsTrialMode = true;

        /// <summary>
        /// There is no guide overlay, so it is never shown.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        public static bool IsTrialMode
        {
            get { return m_IsTrialMode; }
        }

        /// <summary>
        /// For tests only: nothing in the game or the stand-ins calls this, and no setting turns
        /// the trial off.
        /// </summary>
        public static void SetTrialModeForTests(bool isTrialMode)
        {
            m_IsTrialMode = isTrialMode;
        }

        /// <summary>
        /// Prints the title and text to the console and finishes at once with the focus button as
        /// the answer. The callback, when given, is called before this returns.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("[Message box] " + title + ": " + text);

            CompletedAsyncResult result = new CompletedAsyncResult(state, (int?)focusButton);
            if (callback != null)
                callback(result);
            return result;
        }

        /// <summary>
        /// Signs one local profile in on PlayerIndex.One, unless someone is already there. The
        /// profile is not signed in to Live, so a request for online profiles only signs no one in.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (onlineOnly)
            {
                Console.WriteLine("[Sign in] No Live profile can sign in here.");
                return;
            }

            if (SignedInGamer.SignIn(PlayerIndex.One))
                Console.WriteLine("[Sign in] A local profile signed in on PlayerIndex.One.");
        }

        /// <summary>
        /// There is no marketplace: nothing is bought and the trial stays on.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("[Marketplace] No marketplace here; nothing was bought.");
        }
    }
}
