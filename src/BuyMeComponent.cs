/*
 * Runs a purchase flow through the Guide. When the player is allowed to buy, it opens the
 * marketplace. Otherwise it shows a message box that gives the reason and offers a sign-in with
 * another account. The Guide can show only one thing at a time, so a request that cannot be shown
 * yet is recorded in one of the Waiting flags. Update then replays those requests on later frames
 * once the Guide is hidden. Exceptions thrown by Guide calls are swallowed, and all state is
 * static.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;
namespace rogue
{
    public class BuyMeComponent : GameComponent
    {
        public static string CannotPurchaseMessage_Title = "Purchase error!";
        public static string CannotPurchaseMessage_NoGamer = "You are not signed in. Please sign in with a profile that can purchase content.";
        public static string CannotPurchaseMessage_NotSignedIn = "You are not connected to Xbox LIVE. Please reconnect so that you can purchase content.";
        public static string CannotPurchaseMessage_DoesNotHavePrivilege = "You do not have purchasing privligese on your account. Please sign in with an account that you can buy stuff with!";
        /// <summary>
        /// Set each time the marketplace is opened; nothing in this class clears it.
        /// </summary>
        public static bool JustWentToMarketplace = false;
        public static bool WaitingToShowMessage = false;
        public static bool WaitingToSignIn = false;
        public static bool WaitingToBuy = false;
        /// <summary>
        /// Set when a purchase begins, and cleared when the player cancels or dismisses the error
        /// message.
        /// </summary>
        public static bool HaveStartedPurchase = false;
        private static PlayerIndex ControllingPlayer = PlayerIndex.One;
        public static bool WaitingToBuyOnceSignedIn = false;
        public static int CurSignedInGamers = 0;
        public BuyMeComponent(Game game)
            : base(game)
        {
        }
        /// <summary>
        /// This is the callback for the error message box. The button index matches the options
        /// list in ShowMessage: 0 starts a sign-in and 1 cancels. A null selection means the box
        /// was closed without choosing a button.
        /// </summary>
        private static void MessageFinished(IAsyncResult result)
        {
            int? selection = Guide.EndShowMessageBox(result);
            if (selection != null)
            {
                switch (selection)
                {
                    case 0:
                        ShowSignIn();
                        break;
                    case 1:
                        //cancel purchase
                        HaveStartedPurchase = false;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                HaveStartedPurchase = false;
            }
            WaitingToShowMessage = false;
        }

        public static void BeginPurchase(PlayerIndex playerIndex)
        {
            // If the Guide is already visible on entry, nothing is recorded, so the request is
            // dropped rather than queued.
            if (!Guide.IsVisible)
            {
                #region Try/Catch
                try
                {
                    HaveStartedPurchase = true;
                    ControllingPlayer = playerIndex;
                    if (playerIndex.CanBuyGame())
                    {
                        if (!Guide.IsVisible)
                        {
                            JustWentToMarketplace = true;
                            Guide.ShowMarketplace(playerIndex);
                        }
                        else//guide is busy
                        {
                            WaitingToBuy = true;
                        }
                    }
                    else//cannot buy the game
                    {
                        // WaitingToBuy is set here too. After the message and any sign-in have
                        // been handled, Update therefore retries the marketplace once, and opens
                        // it only if CanBuyGame has become true. If it is still false, the flag is
                        // simply cleared and no message follows.
                        WaitingToBuy = true;
                        if (!Guide.IsVisible)
                        {
                            ShowMessage(playerIndex);
                        }
                        else//guide is busy
                        {
                            WaitingToShowMessage = true;
                        }
                    }
                }
                #region error handler
                catch
                {
                }
                #endregion
                #endregion
            }
        }

        private static void ShowMessage(PlayerIndex playerIndex)
        {
            List<string> options = new List<string>();
            options.Add("Sign in with a different account");
            options.Add("Cancel");
            IEnumerable<string> op = options.Select(s => s);
            // m stays empty if the reason matches none of the three cases below.
            string m = ""; ;
            WhyCantIBuyGame sa = playerIndex.WhyCantIBuyThisGame();
            switch (sa)
            {
                case WhyCantIBuyGame.ProfileNotSignedIn:
                    m = CannotPurchaseMessage_NoGamer;
                    break;
                // A lost connection to Xbox LIVE is reported with the _NotSignedIn text.
                case WhyCantIBuyGame.NotConnectedToLIVE:
                    m = CannotPurchaseMessage_NotSignedIn;
                    break;
                case WhyCantIBuyGame.DoesNotHavePrivileges:
                    m = CannotPurchaseMessage_DoesNotHavePrivilege;
                    break;
            }
            AsyncCallback q = new AsyncCallback(MessageFinished);
            // Button 0 is the default. Completion is handled asynchronously in MessageFinished.
            Guide.BeginShowMessageBox(playerIndex, CannotPurchaseMessage_Title, m, op, 0, MessageBoxIcon.Warning, q, null);
        }

        private static void ShowSignIn()
        {
            if (!Guide.IsVisible)
            {
                #region Try/Catch
                try
                {
                    WaitingToSignIn = false;
                    // Shows a single sign-in pane, with offline profiles allowed.
                    Guide.ShowSignIn(1, false);
                }
                #region error handler
                catch
                {
                }
                #endregion
                #endregion
            }
            else
            {
                // The Guide is busy, so the sign-in is retried by Update.
                WaitingToSignIn = true;
            }
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (!Guide.IsVisible)
            {
                #region Try/Catch
                try
                {
                    // At most one pending request is replayed per frame, in the order message,
                    // sign-in, buy. Each flag is cleared before its call, so a call that throws is
                    // not retried every frame.
                    if (WaitingToShowMessage)
                    {
                        WaitingToShowMessage = false;
                        ShowMessage(ControllingPlayer);
                    }
                    else if (WaitingToSignIn)
                    {
                        WaitingToSignIn = false;
                        ShowSignIn();
                    }
                    else if (WaitingToBuy)
                    {
                        WaitingToBuy = false;
                        if (ControllingPlayer.CanBuyGame())
                        {
                            JustWentToMarketplace = true;
                            Guide.ShowMarketplace(ControllingPlayer);
                        }
                    }
                }
                #region error handler
                catch
                {
                }
                #endregion
                #endregion
            }
        }
    }
}
