/*
 * Opens a message-compose prompt for a player, first asking that player to sign in to Live when
 * needed. TellAFriend holds the most recently constructed component in a static field, so
 * BeginPrompt can be called without a reference to it. When the Guide is already showing or the
 * player is not signed in, flags are set, and the component's Update retries each frame until the
 * prompt opens.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace rogue
{
    public class TellAFriend
    {
        public static Game game;
        public static TellAFriendComponent tafc;

        /// <summary>
        /// Forwards to the component stored by its constructor, so a TellAFriendComponent must be
        /// created before this is called.
        /// </summary>
        public static void BeginPrompt(PlayerIndex idx, string Message)
        {
            tafc.BeginPrompt(idx, Message);
        }
    }

    public class TellAFriendComponent : GameComponent
    {
        int numberOfTries = 0;
        bool showFriendPrompt = false;
        bool needToSignIn = false;

        /// <summary>
        /// Assigned before either flag is raised, which lets Update use .Value once
        /// showFriendPrompt is true.
        /// </summary>
        PlayerIndex? curControllingPlayer = null;

        public string Message = "";

        public TellAFriendComponent(Game g)
            : base(g)
        {
            TellAFriend.game = g;
            TellAFriend.tafc = this;
        }

        public void BeginPrompt(PlayerIndex idx, string msg)
        {
            Message = msg;

            this.curControllingPlayer = idx;

            if (!Guide.IsVisible)
            {
                try
                {
                    ShowMessage(idx);
                }
                // A message that could not be shown is retried by Update, as a deferred one is.
                catch { showFriendPrompt = true; }
            }
            else
            {
                showFriendPrompt = true;
            }
        }

        /// <summary>
        /// Does nothing for a null index. A player who is not signed in gets the sign-in pane, or a
        /// queued sign-in if the Guide is busy, and in both cases the prompt stays pending.
        /// </summary>
        private void ShowMessage(PlayerIndex? idx)
        {
            
            if (idx.HasValue)
            {
                if (!idx.Value.IsSignedIntoLive())
                {
                    showFriendPrompt = true;
                    if (!Guide.IsVisible)
                    {
                        try
                        {
                            // Shows one sign-in pane and allows online accounts only.
                            Guide.ShowSignIn(1, true);
                        }
                        catch { }
                    }
                    else
                    {
                        numberOfTries++;
                        needToSignIn = true;
                    }
                }
                else
                {
                    Guide.ShowComposeMessage(idx.Value, Message, null);
                    // Cleared only after the compose call returns, so a throw leaves the prompt
                    // pending for Update.
                    showFriendPrompt = false;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (this.curControllingPlayer.HasValue)
            {
                // Once the player is signed in, any queued sign-in request is dropped.
                if (this.curControllingPlayer.Value.IsSignedIntoLive())
                {
                    needToSignIn = false;
                }
            }


            if (needToSignIn)
            {
                if (!Guide.IsVisible)
                {
                    try
                    {
                        numberOfTries++;
                        Guide.ShowSignIn(1, true);
                        needToSignIn = false;
                    }
                    catch { }
                }
            }

            // Retries only when the player is signed in and the Guide is closed.
            if ((showFriendPrompt) &&
            (this.curControllingPlayer.Value.IsSignedIntoLive()) && !Guide.IsVisible)
            {
                try
                {
                    ShowMessage(this.curControllingPlayer);
                }
                catch { }
            }
        }
    }
}
