/*
 * Keeps a list of on-screen controller button prompts (an icon plus a label) and draws them each
 * frame with fades in and out. AddPrompt creates each prompt from a button name. ReleasePrompts
 * marks prompts to fade out, and Draw removes them once they are fully transparent. Draw stacks
 * prompts that share a corner into a column inside the title-safe area, while prompts with the
 * NULL position are drawn at their own coordinates. The icon textures are static and are set by
 * LoadContent, and Draw paints nothing until that has run.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using System.Linq;
#endregion

namespace rogue
{
    //Class used purely for making Button Prompts, ie. List of buttons and what they do 
    // at the bottom of a gameplay screen, etc. etc.
    public class ButtonPromptsComponent : DrawableGameComponent
    {
        /// <summary>
        /// NULL means the prompt ignores the corner layout and uses its own overridePosition.
        /// </summary>
        public enum ButtonPromptPosition {
            TopLeft, TopRight, BottomRight, BottomLeft, NULL
        }
        
        /// <summary>
        /// Row height reused for each prompt during Draw, taken from that prompt's own size.Y.
        /// </summary>
        int HEIGHT;    
        
        ContentManager content;

        /// <summary>
        /// Static, so every instance shares the textures loaded most recently by any instance's
        /// LoadContent.
        /// </summary>
        public static Texture2D xboxButtonA { get; private set; }
        public static Texture2D xboxButtonB { get; private set; }
        public static Texture2D xboxButtonX { get; private set; }
        public static Texture2D xboxButtonY { get; private set; }
        public static Texture2D xboxDPad { get; private set; }
        public static Texture2D xboxLeftThumbstick { get; private set; }
        public static Texture2D xboxRightThumbstick { get; private set; }
        public static Texture2D xboxBack { get; private set; }
        public static Texture2D xboxGuide { get; private set; }
        public static Texture2D xboxLeftShoulder { get; private set; }
        public static Texture2D xboxLeftTrigger { get; private set; }
        public static Texture2D xboxRightShoulder { get; private set; }
        public static Texture2D xboxRightTrigger { get; private set; }
        public static Texture2D xboxStart { get; private set; }

        /// <summary>
        /// Holds prompts in insertion order, which is also their order within each corner's stack.
        /// </summary>
        public List<Button> buttonList;

        public SpriteBatch spriteBatch;
        /// <summary>
        /// Public field; Draw reads it only for the X of the two right-hand columns.
        /// </summary>
        public Rectangle safeRect;
        SpriteFont defaultFont;

        Game game;
        ScreenManager screenManager;

        /// <summary>
        /// Set at the end of LoadContent and checked by Draw, so prompts added earlier keep fading
        /// but are not painted until loading finishes.
        /// </summary>
        bool ContentHasLoaded;
        public int NumPrompts { get { return this.buttonList.Count; } }


        /// <summary>
        /// Only stores its references; textures and the default font come later from LoadContent.
        /// </summary>
        public ButtonPromptsComponent(Game game, ScreenManager sc, ContentManager content, SpriteBatch sp)
                                        : base(game)
        {
            this.content = content;
            this.game = game;
            this.spriteBatch = sp;
            this.screenManager = sc;
            this.buttonList = new List<Button>();
        }

        /// <summary>
        /// The content names must exist in the content project, or Load throws and ContentHasLoaded
        /// stays false.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();

            xboxButtonA = content.Load<Texture2D>("xboxControllerButtonA");
            xboxButtonB = content.Load<Texture2D>("xboxControllerButtonB");
            xboxButtonX = content.Load<Texture2D>("xboxControllerButtonX");
            xboxButtonY = content.Load<Texture2D>("xboxControllerButtonY");
            xboxDPad = content.Load<Texture2D>("xboxControllerDPad");
            xboxLeftThumbstick = content.Load<Texture2D>("xboxControllerLeftThumbstick");
            xboxBack = content.Load<Texture2D>("xboxControllerBack");
            xboxGuide = content.Load<Texture2D>("xboxControllerButtonGuide");
            xboxLeftShoulder = content.Load<Texture2D>("xboxControllerLeftShoulder");
            xboxLeftTrigger = content.Load<Texture2D>("xboxControllerLeftTrigger");
            xboxRightShoulder = content.Load<Texture2D>("xboxControllerRightShoulder");
            xboxRightThumbstick = content.Load<Texture2D>("xboxControllerRightThumbstick");
            xboxRightTrigger = content.Load<Texture2D>("xboxControllerRightTrigger");
            xboxStart = content.Load<Texture2D>("xboxControllerStart");

            defaultFont = content.Load<SpriteFont>("menufont");

            //It worked...
            ContentHasLoaded = true;
        }

        /// <summary>
        /// Adds a prompt to one of the four corner stacks; the font is required because Draw and
        /// GetTotalLength both measure text with it.
        /// </summary>
        public void AddPrompt(string button, string text, Vector2 size, SpriteFont font, ButtonPromptPosition pos)
        {
            Button b = new Button();
            // The id is the list length at insertion time, and removing prompts later does not
            // renumber the ones that remain.
            b.id = this.buttonList.Count;
            b.text = text;
            b.position = pos;
            b.size = size;
            b.font = font;
            FillButtonInfo(b, button);
            this.buttonList.Add(b);
        }

        /// <summary>
        /// Adds a prompt drawn at a fixed screen position, outside any corner stack.
        /// </summary>
        public void AddPrompt(string button, string text, Vector2 size, SpriteFont font, Vector2 position)
        {
            Button b = new Button();
            b.id = this.buttonList.Count;
            b.text = text;
            b.position = ButtonPromptPosition.NULL;
            b.size = size;
            b.font = font;
            b.overridePosition = position;
            FillButtonInfo(b, button);
            this.buttonList.Add(b);
        }



        /// <summary>
        /// Starts the prompt invisible and alive so Draw fades it in. It also records a numeric
        /// kind so Draw can look the texture up again later.
        /// </summary>
        void FillButtonInfo(Button b, string button)
        {
            b.Alive = true;
            b.Alpha = 0.0f;
            // Matching ignores case, so "lb" and "LB" both work. A name with no matching case
            // leaves kind and texture as they were.
            switch (button.ToUpper())
            {
                case "A":
                    b.kind = 1;
                    b.texture = xboxButtonA;
                    break;
                case "B":
                    b.kind = 2;
                    b.texture = xboxButtonB;
                    break;
                case "X":
                    b.kind = 3;
                    b.texture = xboxButtonX;
                    break;
                case "Y":
                    b.kind = 4;
                    b.texture = xboxButtonY;
                    break;
                case "LEFTTHUMBSTICK":
                    b.kind = 5;
                    b.texture = xboxLeftThumbstick;
                    break;
                case "RIGHTTHUMBSTICK":
                    b.kind = 6;
                    b.texture = xboxRightThumbstick;
                    break;
                case "DPAD":
                    b.kind = 7;
                    b.texture = xboxDPad;
                    break;
                case "LB":
                    b.kind = 8;
                    b.texture = xboxLeftShoulder;
                    break;
                case "RB":
                    b.kind = 9;
                    b.texture = xboxRightShoulder;
                    break;
                case "LT":
                    b.kind = 10;
                    b.texture = xboxLeftTrigger;
                    break;
                case "RT":
                    b.kind = 11;
                    b.texture = xboxRightTrigger;
                    break;
                case "START":
                    b.kind = 12;
                    b.texture = xboxStart;
                    break;
                case "BACK":
                    b.kind = 13;
                    b.texture = xboxBack;
                    break;
                case "GUIDE":
                    b.kind = 14;
                    b.texture = xboxGuide;
                    break;
            }
        }


        /// <summary>
        /// Fades prompts out instead of removing them; Draw drops each one once its alpha reaches
        /// zero.
        /// </summary>
        public void ReleasePrompts()
        {
            foreach (Button b in this.buttonList)
            {
                b.Alive = false;
            }
        }

        /// <summary>
        /// Empties the list at once, whatever the flag's value, so no fade-out is shown.
        /// </summary>
        public void ReleasePrompts(bool NOW)
        {
            buttonList.Clear();
        }

        /// <summary>
        /// Each call moves every prompt's alpha one step, places and draws it, then removes prompts
        /// that have fully faded out.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Counters start at -1 so the first prompt in each corner becomes row 0 after its
            // increment.
            int TopLeftInc = -1;
            int TopRightInc = -1;
            int BottomLeftInc = -1;
            int BottomRightInc = -1;
            int NullInc = -1;

            foreach (Button b in buttonList)
            {
                if (b == null)
                    continue;

                if (b.Alive)
                {
                    // At 0.03 per Draw a prompt reaches full opacity after 34 calls, and the clamp
                    // holds it at 1.
                    b.Alpha += 0.03f;
                    if (b.Alpha > 1.0f)
                    {
                        b.Alpha = 1.0f;
                    }
                }
                else
                {
                    // At 0.05 per Draw a full prompt fades out in about 20 calls. Clamping to
                    // exactly 0 lets the removal loop's equality test match.
                    b.Alpha -= 0.05f;
                    if (b.Alpha <= 0.0f)
                    {
                        b.Alpha = 0.0f;
                    }
                }

                // Vertical placement and the left columns use the viewport's title-safe area.
                Rectangle safeRect = screenManager.GraphicsDevice.Viewport.TitleSafeArea;
                HEIGHT = (int)(b.size.Y);

                Vector2 pos = Vector2.Zero;
                switch (b.position)
                {
                    case ButtonPromptPosition.TopLeft:
                        TopLeftInc++;
                        pos.X = safeRect.X;
                        pos.Y = safeRect.Y + (TopLeftInc) * HEIGHT;
                        break;
                    case ButtonPromptPosition.TopRight:
                        TopRightInc++;
                        // Every top-right prompt gets the same left edge, set back by the widest
                        // such prompt, so icons line up in one column.
                        pos.X = this.safeRect.X + this.safeRect.Width - GetMaxTR();
                        pos.Y = safeRect.Y + TopRightInc * HEIGHT;
                        break;
                    case ButtonPromptPosition.BottomLeft:
                        BottomLeftInc++;
                        pos.X = safeRect.X;
                        // The stack is raised by the corner's total count times the row height, so
                        // its last row ends at the bottom. Example: safe Y 36, height 648, three
                        // prompts, HEIGHT 40 gives Y = 564, 604 and 644.
                        pos.Y = safeRect.Y + safeRect.Height - (TotalBLs() * HEIGHT) + (BottomLeftInc * HEIGHT);
                        break;
                    case ButtonPromptPosition.BottomRight:
                        BottomRightInc++;
                        // Uses the same widest-prompt alignment as top-right, here for
                        // bottom-right prompts.
                        pos.X = this.safeRect.X + this.safeRect.Width - GetMaxBR();
                        pos.Y = safeRect.Y + safeRect.Height - (TotalBRs() * HEIGHT) + (BottomRightInc * HEIGHT);
                        break;
                    case ButtonPromptPosition.NULL:
                        pos.X = b.overridePosition.X;
                        pos.Y = b.overridePosition.Y;
                        break;
                }

                Rectangle rect = new Rectangle((int)pos.X, (int)pos.Y, (int)b.size.X, (int)b.size.Y); //The whose button shape rectangle

                //refresh the texture edge case
                b.texture = GetTextureFromKind(b.kind);
                                
                if (ContentHasLoaded && spriteBatch != null)
                {
                    // Each prompt gets its own Begin/End. NonPremultiplied blending makes the
                    // color's alpha fade the texture and text.
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    spriteBatch.Draw(b.texture, rect, new Color(Color.White, b.Alpha));
                    // The label sits 5 pixels right of the icon and 5 pixels below its top.
                    spriteBatch.DrawString(b.font, b.text, new Vector2(pos.X + b.size.X + 5, pos.Y + 5), new Color(Color.White, b.Alpha));
                    spriteBatch.End();
                }
            }
            // Runs after drawing so this frame's iteration is not disturbed. Stepping i back after
            // RemoveAt keeps the element that shifted into slot i from being skipped.
            for (int i = 0; i < this.buttonList.Count; i++)
            {
                if (buttonList[i].Alpha == 0 && buttonList[i].Alive == false)
                {
                    buttonList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Only called while drawing a top-right prompt, so the list holds at least one width and
        /// Last() cannot fail on an empty sequence.
        /// </summary>
        int GetMaxTR()
        {
            List<int> rights = new List<int>();
            foreach (Button b in buttonList)
            {
                if (b.position == ButtonPromptPosition.TopRight)
                {
                    int x = GetTotalLength(b);
                    rights.Add(x);
                }
            }
            // After sorting ascending, the last element is the widest prompt.
            rights.Sort();
            return rights.Last();
        }

        int GetMaxBR()
        {
            List<int> rights = new List<int>();
            foreach (Button b in buttonList)
            {
                if (b.position == ButtonPromptPosition.BottomRight)
                {
                    int x = GetTotalLength(b);
                    rights.Add(x);
                }
            }
            rights.Sort();
            return rights.Last();
        }

        /// <summary>
        /// Turns the kind set in FillButtonInfo back into the matching static texture.
        /// </summary>
        Texture2D GetTextureFromKind(int kind)
        {
            // Any kind outside 1 to 14 falls back to the A button texture.
            Texture2D texture = xboxButtonA;
            switch (kind)
            {
                case 1:
                    texture = xboxButtonA;
                    break;
                case 2:
                    texture = xboxButtonB;
                    break;
                case 3:
                    texture = xboxButtonX;
                    break;
                case 4:
                    texture = xboxButtonY;
                    break;
                case 5:
                    texture = xboxLeftThumbstick;
                    break;
                case 6:
                    texture = xboxRightThumbstick;
                    break;
                case 7:
                    texture = xboxDPad;
                    break;
                case 8:
                    texture = xboxLeftShoulder;
                    break;
                case 9:
                    texture = xboxRightShoulder;
                    break;
                case 10:
                    texture = xboxLeftTrigger;
                    break;
                case 11:
                    texture = xboxRightTrigger;
                    break;
                case 12:
                    texture = xboxStart;
                    break;
                case 13:
                    texture = xboxBack;
                    break;
                case 14:
                    texture = xboxGuide;
                    break;
            }
            return texture;
        }

        /// <summary>
        /// Measures icon width plus label width plus the 5-pixel gap used in Draw. Example: icon 32
        /// and text 100 give 137.
        /// </summary>
        int GetTotalLength(Button b)
        {
            return (int)(b.size.X +(b.font.MeasureString(b.text).X + 5));
        }

        /// <summary>
        /// Counts every bottom-left prompt, including ones fading out, so the stack keeps its
        /// height until they are removed.
        /// </summary>
        int TotalBLs()
        {
            int BLs = 0;
            foreach (Button b in buttonList)
            {
                if (b.position == ButtonPromptPosition.BottomLeft)
                    BLs++;
            }
            return BLs;
        }

        int TotalBRs()
        {
            int BRs = 0;
            foreach (Button b in buttonList)
            {
                if (b.position == ButtonPromptPosition.BottomRight)
                    BRs++;
            }
            return BRs;
        }
    }

}
