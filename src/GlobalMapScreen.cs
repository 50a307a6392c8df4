/*
 * Popup screen for the global map. Constructing it turns on the level's IsInGlobalMapMode and
 * hides the player's stats. A hit of A, B or select clears the mode, restores the stats and exits
 * with a half-second transition.
 */
using System;
using Microsoft.Xna.Framework;

namespace rogue
{
    class GlobalMapScreen : GameScreen
    {
        Main main;
        public GlobalMapScreen(Main main)
        {
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(.5f);
            TransitionOffTime = TimeSpan.FromSeconds(.5f);
            this.main = main;
            this.main.level.IsInGlobalMapMode = true;
            this.main.player.DoDrawStats = false;
        }
        public override void LoadContent()
        {
            base.LoadContent();
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // The flags are reset before ExitScreen, so they revert as the transition off begins.
            if (Control.Input.buttonhit_A || Control.Input.buttonhit_B || Control.Input.buttonhit_select)
            {
                main.level.IsInGlobalMapMode = false;
                main.player.DoDrawStats = true;
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
