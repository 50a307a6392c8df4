/*
 * Extension methods on PlayerIndex that read Gamer.SignedInGamers. The collection yields null when
 * no gamer is signed in on that index, and every method treats null as not signed in. CanBuyGame
 * and WhyCantIBuyThisGame run the same three checks in the same order: signed in, signed in to
 * LIVE, and allowed to purchase content. The reason returned is therefore the first check that
 * fails.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace rogue
{
    public static class PlayerIndexExtensions
    {
        /// <summary>
        /// Returns null when nobody is signed in on that index.
        /// </summary>
        public static SignedInGamer GetGamer(this PlayerIndex player)
        {
            return Gamer.SignedInGamers[player];
        }
        public static string NameFromPlayer(this PlayerIndex player)
        {
            // Returned unchanged when no signed-in gamer has this index.
            string name = "* Not Signed In *";
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == player)
                {
                    name = gamer.Gamertag;
                    break;
                }
            }
            return name;
        }
        public static bool IsSignedIntoLive(this PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer != null)
            {
                if (gamer.IsSignedInToLive)
                {
                    return true;
                }
            }
            return false;
        }
        public static bool IsSignedIn(this PlayerIndex player)
        {
            return (Gamer.SignedInGamers[player] != null);
        }
        public static bool CanBuyGame(this PlayerIndex player)
        {
            SignedInGamer g = Gamer.SignedInGamers[player];
            if (g != null)
            {
                if (g.IsSignedInToLive)
                {
                    if (g.Privileges.AllowPurchaseContent)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static WhyCantIBuyGame WhyCantIBuyThisGame(this PlayerIndex player)
        {
            SignedInGamer g = Gamer.SignedInGamers[player];
            if (g != null)
            {
                if (g.IsSignedInToLive)
                {
                    if (g.Privileges.AllowPurchaseContent)
                    {
                    }
                    else
                    {
                        return WhyCantIBuyGame.DoesNotHavePrivileges;
                    }
                }
                else
                {
                    return WhyCantIBuyGame.NotConnectedToLIVE;
                }
            }
            else
            {
                return WhyCantIBuyGame.ProfileNotSignedIn;
            }
            // Reached only when all three checks pass, so the result has meaning only after
            // CanBuyGame has returned false.
            return WhyCantIBuyGame.ProfileNotSignedIn;
        }
    }
}
