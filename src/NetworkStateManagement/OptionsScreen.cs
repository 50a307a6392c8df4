using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace NetworkStateManagement
{
    /// <summary>
    /// Controls help screen. B on the starting player's pad goes back to the main menu, and a
    /// session returning to the Creating state reloads the lobby.
    /// </summary>
    class OptionsScreen : GameScreen
    {
        #region Fields
        NetworkSession networkSession;

        ContentManager content;
        SpriteFont gameFont;
        Texture2D background;

        float pauseAlpha;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsScreen(NetworkSession networkSession)
        {
            this.networkSession = networkSession;

            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is created only once, so reloading this screen reuses the same
            // one.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            gameFont = content.Load<SpriteFont>("Original&StartingContent\\gamefont");
            background = content.Load<Texture2D>("Original&StartingContent\\background");
            // once the load has finished, we don't need the timer for this session anymore
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// This frees everything loaded through this screen's own content manager.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Update and Draw
        /// <summary>
        /// Returns true if this screen is the active foreground screen,
        /// ie. the top screen that is not in a hidden or exiting transitional state.
        /// </summary>
        bool IsActive
        {
            // In a session, the screen counts as active whenever it is not exiting, so B is still
            // read while other screens cover it.
            get
            {
                // in the networked game, we don't care what other screens are active.  this screen being active
                // shuts off all others anyway.
                if (networkSession == null)
                    return base.IsActive;
                else
                    return !IsExiting;
            }
        }

        /// <summary>
        /// Base update gets false for covered so this screen never transitions off when covered.
        /// The real value still drives pauseAlpha, which moves 1/32 per update, so a full blur
        /// takes 32 updates.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // remember to call the base class!
            base.Update(gameTime, otherScreenHasFocus, false);

            // update the blur for this screen
            if (coveredByOtherScreen)
                // blur up from zero to full string when another game screen is drawn over us
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                // and blur back down again when that screen is gone
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            if (IsActive)
            {

                // Only the pad of the player who began the game can leave this screen.
                GamePadState currentState = GamePad.GetState(
                    GlobalVariables.playerWhoBeganGame);

                // Check for exit.
                if (currentState.Buttons.B == ButtonState.Pressed)
                {
                    // The flag is set as well as exiting the screen. This screen never clears it
                    // again.
                    GlobalVariables.shouldLoadMainMenu = true;
                    ExitScreen();
                }
            }

            if (networkSession != null && !IsExiting)
            {
                // This is checked on every update while the state stays Creating and the screen is
                // not exiting.
                if (networkSession.SessionState == NetworkSessionState.Creating)
                {
                    // return to the lobby screens loader
                    LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new LobbyScreen(networkSession));
                }
                
            }
        }

        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);
            
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            
            spriteBatch.Begin();
            
            spriteBatch.Draw(background, Vector2.Zero, Color.White);

            Vector2 position = new Vector2(130f, 100f);

            string howtoplaystring = "Left Thumbstick: Move the piece.\n\nBumpers: Rotate the piece.\n\nA: Place the piece.\n\nY: Move the completed image's thumbnail.";
            Helpers.DrawStrokedString(howtoplaystring, position, Color.WhiteSmoke, Color.Black, 1.0f, gameFont, spriteBatch);

            // send out the return button message
            Helpers.DrawStrokedString(gameFont, "Push B to return.", new Vector2(740, 580),
                Color.WhiteSmoke, spriteBatch);

            if (networkSession != null)
            {

                string status;

                    // and a count of the players
                    status = "Players: " + networkSession.AllGamers.Count;


                Vector2 statusPosition = new Vector2(100, 480);
                spriteBatch.DrawString(gameFont, status, statusPosition, Color.White);
            }

            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // With pauseAlpha 0 the fade is 1 - TransitionAlpha. Fully covered with
                // TransitionAlpha 1, it is halfway between 0 and 1, which is 0.5.
                float fadeAlpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(fadeAlpha);
            }
        }

        #endregion
    }
}
