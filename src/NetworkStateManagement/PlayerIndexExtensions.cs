/*
 * Adds CanBuyGame to PlayerIndex, which returns true only when that player has a signed-in gamer
 * who is on Live and holds the content-purchase privilege, and false otherwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace NetworkStateManagement
{
    #region PlayerIndexExtensions
    public static class PlayerIndexExtensions
    {
        public static bool CanBuyGame(this PlayerIndex player)
        {
            SignedInGamer playerGamer = Gamer.SignedInGamers[player];

            if (playerGamer == null)
                return false;

            if (!playerGamer.IsSignedInToLive)
                return false;

            return playerGamer.Privileges.AllowPurchaseContent;
        }
    }
    #endregion
}
