/*
 * Shared static state used across screens: start and menu flags, per-player playing flags, the
 * starting player's index, unitSize as the pixel side of one grid slot, and the ContentManager
 * that Piece loads sprites through, which must be set first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;


namespace NetworkStateManagement
{
    class GlobalVariables : GameScreen
    {
        public static bool shouldContinuePastStartingPicture = false;
        public static bool shouldLoadMainMenu = false;
        public static bool player1isplaying = false;
        public static bool player2isplaying = false;
        public static bool player3isplaying = false;
        public static bool player4isplaying = false;
        public static readonly float unitSize = 144.0f;

        public static PlayerIndex playerWhoBeganGame;

        public static ContentManager content;
    }
}
