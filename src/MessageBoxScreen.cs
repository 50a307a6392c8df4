/*
 * Pop-up screen that dims whatever lies behind it and shows a centred message on a gradient box,
 * with A and B prompts unless turned off. A raises Accepted and B raises Cancelled, and each is
 * followed by ExitScreen. The textures are shared statics copied from other components, both by
 * Load and again in each LoadContent.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace rogue  {

    class MessageBoxScreen : GameScreen {
        string message;
        static Texture2D buttonA, buttonB;
        static Texture2D gradientTexture;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        public static void Load(ContentManager content) {
            gradientTexture = BackgroundASCIIFireworksScreen.Gradient;
            buttonA = ButtonPromptsComponent.xboxButtonA;
            buttonB = ButtonPromptsComponent.xboxButtonB;
        }

        string useageTextA = "continue";
        string useageTextB = "back";
        bool useageText = true;
        /// <summary>
        /// Uses the default labels, continue and back, with prompts shown.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, true) { }

        public MessageBoxScreen(string message, bool includeUsageText) {
            useageText = includeUsageText;
            this.message = message;

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Uses custom labels with prompts shown; an empty buttonBtext hides the B row in Draw.
        /// </summary>
        public MessageBoxScreen(string message, string buttonAtext, string buttonBtext) : this(message, true){
            useageTextA = buttonAtext;
            useageTextB = buttonBtext;
        }

        public override void LoadContent() {
            base.LoadContent();
            gradientTexture = BackgroundASCIIFireworksScreen.Gradient;
            buttonA = ButtonPromptsComponent.xboxButtonA;
            buttonB = ButtonPromptsComponent.xboxButtonB;
        }
        
        /// <summary>
        /// Reads Control.Input rather than the input argument. A is checked first, so if both
        /// buttons register in one frame only Accepted fires. Handlers run before ExitScreen starts
        /// the transition.
        /// </summary>
        public override void HandleInput(InputState input) {
            if (Control.Input.buttonhit_A) {
                if (Accepted != null) {
                    Accepted(this, new PlayerIndexEventArgs(Control.ControllingPlayer));
                }
                ExitScreen();
            } else if (Control.Input.buttonhit_B) {
                if (Cancelled != null) {
                    Cancelled(this, new PlayerIndexEventArgs(Control.ControllingPlayer));
                }
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime) {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Dims the screens behind to two thirds of this screen's transition alpha.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;
            // Grown after textPosition is computed, so the message stays centred while the box
            // extends 100 pixels downward for the prompts.
            if (useageText) textSize.Y += 100;
            // Pads the box by 32 pixels left and right and 16 above and below the text size,
            // including any growth.
            Rectangle background = new Rectangle((int)textPosition.X - 32,
                                                  (int)textPosition.Y - 16,
                                                  (int)textSize.X + 64,
                                                  (int)textSize.Y + 32);

            Color color = new Color(255, 255, 255, TransitionAlpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(gradientTexture, background, color);
            spriteBatch.DrawString(font, message, textPosition, color);
            if (useageText) {
                // Prompts start 190 pixels in from the box's left edge and 105 up from its bottom,
                // with the B row 40 below the A row.
                int x = background.Left + 190;
                int y = background.Bottom - 105;
                spriteBatch.Draw(buttonA, new Rectangle(x, y, 40, 40), color);
                spriteBatch.DrawString(font, useageTextA, new Vector2(x + 50, y + 5), color);
                if(useageTextB != ""){
                    spriteBatch.Draw(buttonB, new Rectangle(x, y + 40, 40, 40), color);
                    spriteBatch.DrawString(font, useageTextB, new Vector2(x + 50, y + 45), color);
                }
            }
            spriteBatch.End();
        }
    }
}
