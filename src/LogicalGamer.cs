#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace AMG
{
    /// <summary>
    /// Provides access to a mapping between LogicalGamerIndex and PlayerIndex so
    /// that gamers can be migrated between controllers.
    /// </summary>
    public static class LogicalGamer
    {
        // Maintains a mapping between LogicalGamerIndexs and PlayerIndexs.
        readonly static PlayerIndex[] playerIndices = new PlayerIndex[]
        {
            PlayerIndex.One,
            PlayerIndex.Two,
            PlayerIndex.Three,
            PlayerIndex.Four
        };

        /// <summary>
        /// Index values must be 0–3 or the array lookup throws.
        /// </summary>
        public static PlayerIndex GetPlayerIndex(LogicalGamerIndex index)
        {
            return playerIndices[(int)index];
        }

        public static void SetPlayerIndex(LogicalGamerIndex gamerIndex,
                                          PlayerIndex playerIndex)
        {
            // No swap is done, so two logical gamers can end up mapped to the same controller
            // unless the caller sets both.
            playerIndices[(int)gamerIndex] = playerIndex;
        }
    }
}
