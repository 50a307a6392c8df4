/*
 * Draws a "how to play" diagram of a gamepad, with a label and leader line for each button whose
 * text field is set. Callers fill the public text fields, then call Draw each frame. Draw first
 * re-runs the layout so that the current set of texts decides whether the controller top view is
 * shown and where the lines go. Each label is drawn in yellow over a black copy offset by one
 * pixel.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;

namespace rogue
{
    class HowToPlay
    {
        /// <summary>
        /// An empty string hides that button's label and line. The constructor lays out with these
        /// still empty, so every layout that matters is redone in Draw.
        /// </summary>
        public string DPadText = string.Empty;
        public string LeftThumbStickText = string.Empty;
        public string RightThumbStickText = string.Empty;
        public string LeftShoulderText = string.Empty;
        public string RightShoulderText = string.Empty;
        public string LeftTriggerText = string.Empty;
        public string RightTriggerText = string.Empty;
        public string BackButtonText = string.Empty;
        public string StartButtonText = string.Empty;
        public string AButtonText = string.Empty;
        public string BButtonText = string.Empty;
        public string XButtonText = string.Empty;
        public string YButtonText = string.Empty;

        /// <summary>
        /// The top view is drawn only when a shoulder or trigger label is set; the front view is
        /// always drawn.
        /// </summary>
        Texture2D mControllerFront;
        Texture2D mControllerTop;

        Viewport mViewport;
        ContentManager mContent;

        Vector2 mControllerFrontPosition;
        Vector2 mControllerTopPosition;

        SpriteFont mControllerText;

        /// <summary>
        /// Each key maps to one leader line. EndPointOne of each line is where the label is
        /// anchored. The D-pad uses the DPadDown key and the sticks use the stick-click keys.
        /// </summary>
        Dictionary<Buttons, Line> mControllerLines;

        /// <summary>
        /// Set by PositionControllerImages and read by InitializeControllerLines and Draw, so it
        /// must be computed before the lines are built.
        /// </summary>
        bool mIsControllerTopDisplayed = true;

        /// <summary>
        /// Draw stores its alpha here so DrawControllerText can use it for the lines and labels.
        /// </summary>
        float mAlpha = 0;

        public HowToPlay(ContentManager theContent, Viewport theViewport, GraphicsDevice theGraphicsDevice)
        {
            mViewport = theViewport;
            mContent = theContent;

            mControllerFront = theContent.Load<Texture2D>("con_front_ortho");
            mControllerTop = theContent.Load<Texture2D>("con_top_ortho");

            mControllerText = theContent.Load<SpriteFont>("Fonts\\ControllerText");

            // The layout must run first, because the line positions depend on
            // mIsControllerTopDisplayed.
            PositionControllerImages();
            InitializeControllerLines();
        }

        private void PositionControllerImages()
        {
            // Reset to true on each call so the flag follows the current label texts, not an
            // earlier layout.
            mIsControllerTopDisplayed = true;

            if (LeftShoulderText == string.Empty && RightShoulderText == string.Empty &&
                LeftTriggerText == string.Empty && RightTriggerText == string.Empty)
            {
                mIsControllerTopDisplayed = false;
            }

            int lHeightOfImagesWithSpacing = 0;

            if (mIsControllerTopDisplayed)
            {
                lHeightOfImagesWithSpacing = mControllerTop.Height;
            }

            // This centres the stack vertically. Example with a 720 px viewport, a 200 px top view
            // and a 300 px front view: margin = (720 - 520) / 2 = 100, the top view goes at Y 100
            // and the front view at 200 + 100 + 20 = 320. Without the top view: margin = (720 -
            // 320) / 2 = 200 and the front view goes at 220.
            int lMarginY = (mViewport.Height - (lHeightOfImagesWithSpacing + mControllerFront.Height + 20)) / 2;


            // Both images are centred horizontally, each by its own width.
            mControllerFrontPosition.X = (mViewport.Width - mControllerFront.Width) / 2;
            mControllerTopPosition.X = (mViewport.Width - mControllerTop.Width) / 2;
            mControllerTopPosition.Y = lMarginY;
            mControllerFrontPosition.Y = lHeightOfImagesWithSpacing + mControllerTopPosition.Y + 20;
        }

        /// <summary>
        /// The coordinates are fixed screen pixels, not relative to the image positions, so they
        /// only line up with the image layout they were set for.
        /// </summary>
        private void InitializeControllerLines()
        {
            int lHeights = 0;

            // When the top view is hidden, the front view moves up, so every line is shifted up
            // 100 px to follow it.
            if (!mIsControllerTopDisplayed)
            {
                lHeights = 100;
            }

            // A new dictionary is built on each call, so the fixed set of Add calls never hits a
            // duplicate key.
            mControllerLines =
                  new Dictionary<Buttons, Line>();

            //DPad text line
            mControllerLines.Add(Buttons.DPadDown,
                new Line(new Vector2(279, 468 - lHeights), new Vector2(565, 468 - lHeights), mContent));

            //X button text line
            mControllerLines.Add(Buttons.X,
                new Line(new Vector2(896, 345 - lHeights), new Vector2(740, 385 - lHeights), mContent));

            //Y button text line
            mControllerLines.Add(Buttons.Y,
                new Line(new Vector2(896, 305 - lHeights), new Vector2(777, 350 - lHeights), mContent));

            //A button text line
            mControllerLines.Add(Buttons.A,
                new Line(new Vector2(896, 425 - lHeights), new Vector2(776, 425 - lHeights), mContent));

            //B button text line
            mControllerLines.Add(Buttons.B,
                new Line(new Vector2(896, 385 - lHeights), new Vector2(815, 385 - lHeights), mContent));

            //Back button text line
            mControllerLines.Add(Buttons.Back,
                new Line(new Vector2(420, 270 - lHeights), new Vector2(590, 390 - lHeights), mContent));

            //Start button text line
            mControllerLines.Add(Buttons.Start,
                new Line(new Vector2(860, 270 - lHeights), new Vector2(690, 390 - lHeights), mContent));

            //Left thumb stick text line
            mControllerLines.Add(Buttons.LeftStick,
                new Line(new Vector2(380, 390 - lHeights), new Vector2(505, 390 - lHeights), mContent));

            //Right thumb stick text line
            mControllerLines.Add(Buttons.RightStick,
                new Line(new Vector2(928, 470 - lHeights), new Vector2(703, 470 - lHeights), mContent));

            //Left shoulder text line
            mControllerLines.Add(Buttons.LeftShoulder,
                new Line(new Vector2(335, 208 - lHeights), new Vector2(495, 208 - lHeights), mContent));

            //Right shoulder text line
            mControllerLines.Add(Buttons.RightShoulder,
                new Line(new Vector2(940, 208 - lHeights), new Vector2(780, 208 - lHeights), mContent));

            //Left trigger text line
            mControllerLines.Add(Buttons.LeftTrigger,
                new Line(new Vector2(350, 150 - lHeights), new Vector2(510, 150 - lHeights), mContent));

            //Right trigger text line
            mControllerLines.Add(Buttons.RightTrigger,
                new Line(new Vector2(925, 150 - lHeights), new Vector2(765, 150 - lHeights), mContent));
        }

        public void Draw(SpriteBatch theBatch, float theAlpha)
        {
            mAlpha = theAlpha;

            // Re-running the layout each frame lets changes to the text fields after construction
            // show up. Without it the top view would stay hidden and the lines would stay shifted.
            PositionControllerImages();

            InitializeControllerLines();

            // The controller images are capped at 0.9 opacity, so they never draw fully opaque.
            // The lines and labels use the full alpha passed in.
            float lAlpha = 0.9f;

            if (lAlpha > mAlpha)
            {
                lAlpha = mAlpha;
            }

            if (mIsControllerTopDisplayed)
            {
                theBatch.Draw(mControllerTop, mControllerTopPosition, new Color(Color.White, lAlpha));
            }

            theBatch.Draw(mControllerFront, mControllerFrontPosition, new Color(Color.White, lAlpha));

            // The last argument places the label to the left of its line end (true) or to the
            // right (false), matching which side of the pad the button is on.
            DrawControllerText(DPadText, Buttons.DPadDown, theBatch, true);
            DrawControllerText(AButtonText, Buttons.A, theBatch, false);
            DrawControllerText(BButtonText, Buttons.B, theBatch, false);
            DrawControllerText(XButtonText, Buttons.X, theBatch, false);
            DrawControllerText(YButtonText, Buttons.Y, theBatch, false);
            DrawControllerText(LeftThumbStickText, Buttons.LeftStick, theBatch, true);
            DrawControllerText(RightThumbStickText, Buttons.RightStick, theBatch, false);
            DrawControllerText(LeftTriggerText, Buttons.LeftTrigger, theBatch, true);
            DrawControllerText(RightTriggerText, Buttons.RightTrigger, theBatch, false);
            DrawControllerText(LeftShoulderText, Buttons.LeftShoulder, theBatch, true);
            DrawControllerText(RightShoulderText, Buttons.RightShoulder, theBatch, false);
            DrawControllerText(BackButtonText, Buttons.Back, theBatch, true);
            DrawControllerText(StartButtonText, Buttons.Start, theBatch, false);
        }

        private void DrawControllerText(string theButtonText, Buttons theButton, 
            SpriteBatch theBatch, bool isLeft)
        {
            // Only labels with text are drawn. The dictionary lookups below assume every button
            // passed in was added by InitializeControllerLines.
            if (theButtonText != string.Empty)
            {
                // LineColor is changed on the shared Line object before each pass, so the black
                // shadow is drawn one pixel down-right first and the yellow line is drawn over it.
                mControllerLines[theButton].LineColor = new Color(Color.Black, mAlpha);
                mControllerLines[theButton].Draw(theBatch, new Vector2(1, 1));

                mControllerLines[theButton].LineColor = new Color(Color.Yellow, mAlpha);
                mControllerLines[theButton].Draw(theBatch, new Vector2(0, 0));

                int lX = 0;

                // For a left label, the text is right-aligned so it ends at EndPointOne. For
                // example, a 120 px wide label with its end point at X 279 starts at X 159.
                if (isLeft)
                {
                    lX = (int)mControllerLines[theButton].EndPointOne.X
                                    - (int)mControllerText.MeasureString(theButtonText).X;
                }
                else
                {
                    lX = (int)mControllerLines[theButton].EndPointOne.X;
                }

                // Half the text height is subtracted so the label is vertically centred on the
                // line's end point.
                int lY = (int)mControllerLines[theButton].EndPointOne.Y - 
                            (int)(mControllerText.MeasureString(theButtonText).Y / 2);

                // The same text is drawn first in black offset by one pixel and then in yellow,
                // giving a drop shadow.
                theBatch.DrawString(mControllerText, theButtonText,
                    new Vector2(lX + 1, lY + 1), new Color(Color.Black, mAlpha));

                theBatch.DrawString(mControllerText, theButtonText,
                    new Vector2(lX, lY), new Color(Color.Yellow, mAlpha));
            }
        }
    }
}
