/*
 * Lets the player change which tile each character binding shows. Update moves Selected through
 * rows 1 to Count-1, skipping row 0. It cycles the selected binding's SelectedCharBind through
 * CharBindingComponent.name with horizontal input and resets one binding or all of them with X or
 * Y. After 500 ms, A saves and B or select reloads; both release the prompts and exit. offsetY
 * scrolls the list so the selected row stays near the centre. Draw renders rows from index 1 at
 * the same y formula and shows each tile as an ASCII glyph or a sprite, depending on ColorPref.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;

namespace rogue
{
    public class EditCharBindingsScreen : GameScreen
    {
        private SpriteSheet spriteSheet_Sprites;
        ContentManager content;
        SpriteFont font;

        Rectangle safeRect = Rectangle.Empty;

        GamePadState prevGamePadState;

        Texture2D blank;
        Texture2D arrow;

        /// <summary>
        /// Starting scroll offset, added to every row's y. The int cast applies to the product
        /// before halving. With 12 bindings: 20.699999 * 10 = 206.99999, cast to 206, then 206 / 2
        /// = 103.
        /// </summary>
        private int offsetY = (int)(20.699999f * (CharBindingComponent.CharBindings.Count-2))/2;
        /// <summary>
        /// Starts at 1 because row 0 is never drawn or selectable.
        /// </summary>
        private int Selected = 1;

        private int TimeSinceStart;

        /// <summary>
        /// Used both to place rows and as the scroll step. It reads font, so it is only valid after
        /// LoadContent.
        /// </summary>
        private float LineHeight
        {
            get { return font.LineSpacing * 1.15f; }
        }

        public EditCharBindingsScreen()
        {
            IsPopup = false;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Millisecond tick at construction; it gates only the A and B exits in Update.
            TimeSinceStart = Environment.TickCount;
        }

        

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            base.LoadContent();

            safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            spriteSheet_Sprites = content.Load<SpriteSheet>("SpriteSheet_lowbitSprites");
            font = content.Load<SpriteFont>(@"Fonts\CharBindFont");

            blank = content.Load<Texture2D>("blank");
            arrow = content.Load<Texture2D>("arrow3");

            ScreenManager.buttonComponent.AddPrompt("leftthumbstick", "Select / Switch Tile", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            ScreenManager.buttonComponent.AddPrompt("x", "Reset Selected Tile", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomRight);
            ScreenManager.buttonComponent.AddPrompt("y", "Reset All", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomRight);
            ScreenManager.buttonComponent.AddPrompt("a", "Save and Exit", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            ScreenManager.buttonComponent.AddPrompt("b", "Cancel", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);

            // Reloads the bindings each time the screen loads, so the editor starts from the
            // stored state.
            CharBindingComponent.Load();
        }
        public override void UnloadContent()
        {
            base.UnloadContent();
            content.Unload();
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            bool isUp = false, isDown = false, swappedToTop = false, swapped2bot = false;
            GamePadState state = GamePad.GetState((PlayerIndex)ControllingPlayer);

            // A positive Y velocity advances Selected and sets isUp; a negative one moves it back
            // and sets isDown. These flags pick the scroll adjustment at the end of Update.
            if (Control.Input.Velocity.Y > 0f)
            {
                isUp = true; Selected++;
                SoundComponent.PlaySound(GameSound.MenuMove);

            }

            if (Control.Input.Velocity.Y < 0f)
            {
                isDown = true; Selected--;
                SoundComponent.PlaySound(GameSound.MenuMove);
            }

            // Wraps within 1 to Count-1. With 12 bindings, 0 becomes 11 (swappedToTop) and 12
            // becomes 1 (swapped2bot).
            if (Selected < 1)
            {
                Selected = CharBindingComponent.CharBindings.Count - 1;
                swappedToTop = true;
            }
            if (Selected > CharBindingComponent.CharBindings.Count - 1)
            {
                Selected = 1;
                swapped2bot = true;
            }

            // Runs after the wrap, so ChangeTile always indexes a valid row.
            if (Control.Input.Velocity.X > 0f)
            {
                ChangeTile(1);
                SoundComponent.PlaySound(GameSound.MenuSelectionAlt1);
            }

            if (Control.Input.Velocity.X < 0f)
            {
                ChangeTile(-1);
                SoundComponent.PlaySound(GameSound.MenuSelectionAlt1);
            }

            if (Control.Input.buttonhit_X)
            {
                DefaultCharBind(Selected);
                SoundComponent.PlaySound(GameSound.MenuSelectionAlt1);
            }

            if (Control.Input.buttonhit_Y)
            {
                DefaultCharBind();
                SoundComponent.PlaySound(GameSound.MenuSelectionAlt1);
            }
            // Only saving and cancelling wait 500 ms. Movement, tile changes and resets respond at
            // once.
            if (Environment.TickCount >= TimeSinceStart + 500)
            {
                if (Control.Input.buttonhit_A)
                {
                    SoundComponent.PlaySound(GameSound.MenuSelection);
                    CharBindingComponent.Save();
                    ScreenManager.buttonComponent.ReleasePrompts();
                    ExitScreen();
                }

                if (Control.Input.buttonhit_B || Control.Input.buttonhit_select)
                {
                    SoundComponent.PlaySound(GameSound.MenuSelection);
                    // Cancel drops the edits: the saved (or default) bindings come back.
                    CharBindingComponent.Load();
                    ScreenManager.buttonComponent.ReleasePrompts();
                    ExitScreen();
                }
            }
           
            

            prevGamePadState = state;

            // Uses the same formula as Draw's row y, with the new Selected and the old offset.
            // Example: safeRect.Y 36, Selected 3, LineHeight 24, offsetY 103 gives 10 + 36 + 72 +
            // 103 = 221.
            int selectYLocation = 10 + (int)(safeRect.Y + Selected * LineHeight + offsetY);
            
            if(swapped2bot)
            {
                // A wrap moves the selection across Count-2 rows, so the offset shifts by that
                // many truncated line heights. With LineHeight 23 and 12 bindings, that is 230,
                // which keeps row 1 where row 11 was drawn.
                offsetY += (int)LineHeight * (CharBindingComponent.CharBindings.Count - 2);
            }
            else if (swappedToTop)
            {
                offsetY -= (int)LineHeight * (CharBindingComponent.CharBindings.Count - 2);
            }
            else if (isDown == true)
            {        
                // A single step scrolls by one line only if the selected row is above the centre
                // (after a decrement) or below it (after an increment). This pulls the selection
                // toward the middle.
                if (selectYLocation < SafeRect.Center.Y)
                {
                    offsetY += (int)LineHeight;
                }        
            }
            else if (isUp == true)
            {
                if (selectYLocation > SafeRect.Center.Y)
                {
                    offsetY += -((int)LineHeight);
                }
            }
            
        }

        /// <summary>
        /// Passing null resets every binding to its RealCharBind. Passing an index resets only that
        /// one, which Update takes from Selected (1 to Count-1).
        /// </summary>
        void DefaultCharBind(int? iSelected = null)
        {
            if (iSelected != null)
            {
                CharBind char2Default = CharBindingComponent.CharBindings[(int)iSelected];
                char2Default.SelectedCharBind = char2Default.RealCharBind;
            }
            else
            {
                foreach(CharBind i in CharBindingComponent.CharBindings)
                {
                    i.SelectedCharBind = i.RealCharBind;
                }
            }
        }


        private Color GetColor(Color destColor)
        {
            return new Color(destColor, TransitionAlpha);
        }

        void ChangeTile(int dir)
        {
            CharBind selected = CharBindingComponent.CharBindings[Selected];

            selected.SelectedCharBind = ChangeCharBindString(selected.SelectedCharBind, dir);
        }

        /// <summary>
        /// Returns the neighbour of curName in the name array and wraps at both ends. With 5 names,
        /// index 4 plus 1 goes to 0, and index 0 minus 1 goes to 4. The first match is used. If
        /// curName is absent, index2go2 stays 0 and the first name is returned.
        /// </summary>
        String ChangeCharBindString(String curName, int dir)
        {
            string res = "";

            int index2go2=0, curInd=0;
            foreach(string i in CharBindingComponent.name)
            {
                if (i == curName)
                {
                    index2go2 = curInd + dir;
                    break;
                }
                curInd++;
            }

            if(index2go2 < 0)
            {
                index2go2 = CharBindingComponent.name.Length-1;
            }
            if (index2go2 > CharBindingComponent.name.Length-1)
            {
                index2go2 =0;
            }

            res = CharBindingComponent.name[index2go2];

            return res;
        }

        public override void Draw(GameTime gameTime)
        {
            // Darkens the screens below by TransitionAlpha less 55, floored at 0; fully shown, 255
            // gives 200.
            int fade = TransitionAlpha - 55;
            if (fade < 0)
            {
                fade = 0;
            }

            ScreenManager.FadeBackBufferToBlack(fade);

            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // Rows fade with new Color(c, alpha), which is not premultiplied.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            int index = 0;

            foreach (CharBind curCharBind in CharBindingComponent.CharBindings)
            {
                // Row 0 is skipped, but index still advances, so row k is drawn with the same k
                // that Selected uses.
                if (index == 0)
                {
                    ++index;
                    continue;
                }

                int x = safeRect.X + 100;
                int y = 10 + (int)(safeRect.Y + index * LineHeight + offsetY);
                int width = 380;

                float alpha = 1f;

                // Rows near the top or bottom of the safe area are drawn at half alpha to hint at
                // scrolling.
                if (y < SafeRect.Top + 120 || y > safeRect.Bottom - 180)
                {
                    alpha = 0.5f;
                }

                // Caps alpha at the transition fraction, so rows fade with the screen; a
                // TransitionAlpha of 128 caps alpha at about 0.5.
                if(alpha > TransitionAlpha/255f)
                {
                    alpha = TransitionAlpha/255f;
                }

                Color fontColor = new Color(Color.White, alpha);

                // The selected row gets a white bar and an arrow, with black text drawn on top.
                if (index == Selected)
                {
                    spriteBatch.Draw(blank, new Rectangle(x - 5, y, width - 45, (int)(font.LineSpacing * 1.15)), new Color(Color.White, alpha));
                    spriteBatch.Draw(arrow, new Rectangle(x + width - 50, y, 31, 31), new Color(Color.White, alpha));
                    fontColor = new Color(Color.Black, alpha);
                }

                spriteBatch.DrawString(font, curCharBind.RealCharBind, new Vector2(x, y), fontColor);
                // A binding set to "empty" shows its label but no tile.
                if (curCharBind.SelectedCharBind != "empty")
                {
                    // In ASCII mode the glyph comes from FontTextureGenerator's texture. In colour
                    // mode its tint is replaced by Tile.GetColorFromName for that name. In other
                    // modes a 16x16 sprite is drawn 10 pixels lower.
                    if (ColorPref.GraphicMode == GraphicMode.Ascii)
                    {
                        Color texColor = new Color(Color.White, alpha);

                        if (ColorPref.ColorMode == ColorMode.Color)
                        {
                            texColor = Tile.GetColorFromName(curCharBind.SelectedCharBind);
                        }

                        spriteBatch.Draw(FontTextureGenerator.texture, new Rectangle(x + width, y, 32, 32), FontTextureGenerator.FromName(curCharBind.SelectedCharBind), texColor);
                    }
                    else
                    {
                        spriteBatch.Draw(spriteSheet_Sprites.Texture, new Rectangle(x + width, y + 10, 16, 16), spriteSheet_Sprites.SourceRectangle(curCharBind.SelectedCharBind), new Color(Color.White, alpha));
                    }
                }

                index++;
            }

            spriteBatch.End();
        }
    }
}
