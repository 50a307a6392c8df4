/*
 * Shows a game-over tombstone built from text rows after the player dies, fading in over a capture
 * of the previous screen. Update raises alpha each frame, which fades the captured texture out.
 * After a press of A or B, Update sends the player to the high score screen through LoadingScreen.
 * Draw builds the epitaph from PlayerDeathAttributes and HighscoreComponent, centres each value in
 * a 20-character field with paddedLine, and lays out rows with the two draw overloads, which share
 * the line counter. The layout needs a monospaced font so that the tombstone's borders line up
 * column by column.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace rogue
{
    public class DeathScreen : GameScreen
    {
        SpriteFont font;
        ContentManager content;
        /// <summary>
        /// Image of the screen shown before death, drawn under the tombstone until the fade-in
        /// ends.
        /// </summary>
        Texture2D prevScreen;
        /// <summary>
        /// Environment.TickCount at LoadContent, used to ignore input for the first 100 ms.
        /// </summary>
        int TimeSinceStart = 0;
        float alpha = 0;
        bool alphaGoingUp = true;
        bool haveExited = false;
        /// <summary>
        /// Cleared once the fade-in passes 0.95; after that the captured screen is no longer drawn.
        /// </summary>
        bool PrevTexEnabled = true;
        /// <summary>
        /// Row counter for Draw, reset to 0 each frame and advanced by draw(string).
        /// </summary>
        int line = 0;

        public DeathScreen(Texture2D scr)
        {

            // Zero transition times make the screen appear and leave at once.
            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(0);

            prevScreen = scr;

        }

        public override void LoadContent()
        {
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            font = content.Load<SpriteFont>("Fonts\\DeathFont");

            TimeSinceStart = Environment.TickCount;

            // Clears the current button prompts so that only the A "continue" prompt shows, at the
            // bottom left.
            ScreenManager.buttonComponent.ReleasePrompts(true);

            ScreenManager.buttonComponent.AddPrompt("a", "continue", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);



            base.LoadContent();

        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // ControllingPlayer must hold a value, since reading Value from an empty nullable
            // throws.
            PlayerIndex i = ControllingPlayer.Value;
            GamePadState input = GamePad.GetState(i);

            

            if (alphaGoingUp)
            {
                // At 0.02 per Update, the fade-in passes 0.95 after about 48 updates.
                alpha += 0.02f;
            }
            else
                alpha -= 0.2f;

            if (alphaGoingUp && PrevTexEnabled && alpha > 0.95f)
            {
                PrevTexEnabled = false;

            }


            // After a press sets alpha to 0 with alphaGoingUp false, the next Update subtracts 0.2
            // to reach -0.2, which enters this branch; haveExited keeps the high score screen from
            // being loaded a second time.
            if (!alphaGoingUp && !haveExited && alpha < 0)
            {
              
                LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new HighScoreScreen(ControllingPlayer.Value,true));
                haveExited = true;
            }

            

            // Presses within 100 ms of LoadContent are ignored.
            if (Environment.TickCount >= TimeSinceStart+100)
            {
                if (Control.Input.buttonhit_A || Control.Input.buttonhit_B )
                {
                    alphaGoingUp = false;
                    alpha = 0;


                }
            }


        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            Rectangle fullscreen = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            if(PrevTexEnabled)
            SpriteBatch.Draw(prevScreen, new Vector2(0,0), new Color(Color.White, 1-alpha));
                
                line = 0;
            
            string rip = paddedLine("R.I.P.");
            // Each value goes through paddedLine so that it fills the 20-character gap between the
            // tombstone borders.
            string playerName = paddedLine(HighscoreComponent.NameFromPlayer(this.ControllingPlayer.Value) + " the");
            string race = paddedLine(PlayerDeathAttributes.description.GetRaceIsh() + " " + PlayerDeathAttributes.description.occupation);
            string gender = "He";

            if (PlayerDeathAttributes.description.gender == Gender.Female)
                gender = "She";

            string playerFloor = paddedLine(gender + " reached floor " + PlayerDeathAttributes.Floor.ToString());

            string beforeBeing = paddedLine("before being");

            string playerDeath = paddedLine(PlayerDeathAttributes.killedByWhat);

            // The comparison goes through ToLower, so "Starvation" in any case also switches the
            // wording.
            if (PlayerDeathAttributes.killedByWhat.ToLower() == "starvation")
                beforeBeing = paddedLine("before dying of");

            string playerLevel = paddedLine(gender + " was at level " + PlayerDeathAttributes.Level.ToString());

            string playerGold = paddedLine("and held " + PlayerDeathAttributes.Gold.ToString() + " gold.");

            draw("               --------------------");
            draw("              /                    \\ ");
            draw("             /                      \\ ");
            // The left part is 15 characters plus a 20-character padded value, 35 in all. The
            // right border is then drawn on the same row by the overload that keeps line: column
            // 37 for the slanted edge and column 38 for the sides, matching the "|" in the plain
            // rows.
            draw("            /  " + rip);
            draw("\\".PadLeft(38), true);
            draw("           |   " + playerName);
            draw("|".PadLeft(39), true);
            draw("           |   " + race);
            draw("|".PadLeft(39), true);
            draw("           |                          |");
            draw("           |   " + playerFloor);
            draw("|".PadLeft(39), true);
            draw("           |   " + beforeBeing);
            draw("|".PadLeft(39), true);
            draw("           |   " + playerDeath);
            draw("|".PadLeft(39), true);
            draw("           |                          |");
            draw("           |   " + playerLevel);
            draw("|".PadLeft(39), true);
            draw("           |   " + playerGold);
            draw("|".PadLeft(39), true);
            draw("           |                          |");
            draw("           |                          |");
            draw("           |                          |     \\ /");
            draw("      \\ /  |                          |      |   \\ /");
            draw("       |   |                          |      |    |");
          // Skips a row, then draws the ground line from x 0 rather than SafeRect.X, on the row
          // the counter now holds.
          line++;

          MonospacedSpriteFontDrawing.DrawString(SpriteBatch, font, "----------------------------------------------------------------------------------------------------------", new Vector2(0, SafeRect.Y+font.LineSpacing*line),Color.White);

            // draw("") only advances line and draws nothing visible.
            draw("");
            SpriteBatch.End();


        }

        /// <summary>
        /// Centres s in 20 characters by adding padding / 2 spaces on each side; strings of 20 or
        /// more characters come back unchanged. Example: "R.I.P." has 6 characters, so padding is
        /// 14 and 7 spaces go on each side, 20 in total; a 5-character string also gets 7 on each
        /// side and ends at 19, since the odd space is dropped.
        /// </summary>
        string paddedLine(string s)
        {
            string res = s;

            int padTo = 20;

            int length = s.Length;

            if (length < padTo)
            {
                int padding = padTo -length;

                for (int i = 0; i < padding / 2; i++)
                {
                    res = " " + res;
                }
                for (int i = 0; i < padding / 2; i++)
                {
                    res = res + " ";
                }
            }

            return res;

        }

        void draw(string s)
        {

            line++;

            MonospacedSpriteFontDrawing.DrawString(SpriteBatch, font, s, new Vector2(SafeRect.X, SafeRect.Y + font.LineSpacing * line), Color.White);

            
        }

        /// <summary>
        /// Draws on the current row without advancing it, laying text such as the right border over
        /// the row last drawn; the bool value is not read.
        /// </summary>
        void draw(string s, bool do_not_increase)
        {
            MonospacedSpriteFontDrawing.DrawString(SpriteBatch, font, s, new Vector2(SafeRect.X, SafeRect.Y + font.LineSpacing * line), Color.White);
        }
    }
}
