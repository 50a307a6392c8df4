/*
 * Shows a list of text lines that scroll slowly up the title-safe area, with fading button prompts
 * in the top-left corner. The constructor numbers every line through AddLine. Update moves the
 * shared YOffSet upward on a timer and lets left thumbsticks push it either way. It hides the
 * prompts a second after the last stick move. On a button press it fades the text out and exits
 * once the text's alpha drops below zero. Draw places each line from its id and YOffSet, so all
 * lines move together.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace rogue
{
    public class InstructionsScreen : GameScreen
    {
        #region Fields

        public class TextLine
        {
            public string text;
            public int id;
        }

        /// <summary>
        /// Vertical offset added to every line; starting at 750 puts row 1 at 790 pixels below the
        /// top of the safe area.
        /// </summary>
        int YOffSet = 750;
        /// <summary>
        /// Opacity of the button prompts, nudged 0.02 per update toward DestAlpha.
        /// </summary>
        float alpha;
        float DestAlpha = 1.0f;
        /// <summary>
        /// Target text opacity; a button press sets it to 0, and the fade below zero that follows
        /// closes the screen.
        /// </summary>
        float TextDestAlpha = 1.0f;

        ContentManager content;
        SpriteBatch spriteBatch;

        Texture2D xboxButtonA;
        Texture2D xboxButtonB;
        Texture2D xboxButtonX;
        Texture2D xboxButtonY;
        Texture2D xboxDPad;
        Texture2D xboxLeftThumbstick;

        public List<TextLine> TextList;
        int TotalText = 0;
        /// <summary>
        /// Tick count at construction; buttons are ignored until 500 ms after it.
        /// </summary>
        public int TimeSinceStart = 0;
        /// <summary>
        /// Tick count of the last thumbstick scroll, which keeps the prompts visible for one second
        /// afterwards.
        /// </summary>
        int TimeSinceMove = 0;
        PlayerIndex playerIndex;

        #endregion

        #region Initialization

        /// <summary>
        /// Ids count up from 1 in call order, so lines appear top to bottom in the order added, and
        /// blank lines act as spacing rows.
        /// </summary>
        void AddLine(string text)
        {
            TotalText++;
            TextLine t = new TextLine();
            t.text = text;
            t.id = TotalText;
            TextList.Add(t);
        }
        /// <summary>
        /// Starts at 0, so the first active update always scrolls.
        /// </summary>
        int TimeSinceLastMove = 0;
        /// <summary>
        /// Starts at 0 by default, so the text fades in from invisible at 0.005 per update, taking
        /// about 200 updates to reach full opacity.
        /// </summary>
        float TextAlpha;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pi"></param>
        public InstructionsScreen(PlayerIndex pi)
        {
            // Zero transition times make the screen appear and leave without a transition fade.
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
            TransitionOnTime = TimeSpan.FromSeconds(0.0);


            TextList = new List<TextLine>();
            playerIndex = pi;
            AddLine("CREDITS");
            AddLine("");
            AddLine("");

            AddLine("Programming");
            AddLine("RenlaVia");
            AddLine("");

            AddLine("Art");
            AddLine("RenlaVia");
            AddLine("");

            AddLine("Special Thanks");
            AddLine("scorekeeper_dev, creator of the HighscoresComponent");
            AddLine("Too many people to count at the XNA forums for help and advice!");
            AddLine("");
            AddLine("");

            AddLine("Thanks for playing!");
            AddLine("");
            AddLine("Check out our other games, all available now on Xbox LIVE Community Games!");
            AddLine("");

            AddLine("A Game of Tennis:");
            AddLine("Classic black and white tennis, brought into the 21st century!");
            AddLine("Show you're the best with online Global Scoreboards,");
            AddLine("play with friends locally and online with Xbox LIVE,");
            AddLine("or enjoy it by yourself with realistic, human like AI!");
            AddLine("");
            AddLine("Awesome Tank:");
            AddLine("Take control of a lone tank, and blast your way to victory against impossible odds!");
            AddLine("Enjoy crisp, 3D visuals in this action-packed arcade game. Race to collect");
            AddLine("Orbs to gain the Pacifist Bonus, or prove you're a Warlord by blowing everything");
            AddLine("that moves to oblivion with your missiles! Team up with a friend locally or");
            AddLine("over Xbox LIVE for even more explosive fun! Features full online Global Scoreboards,");
            AddLine("challenging Awardments to unlock, destructible environments, and three worlds");
            AddLine("to explore and destroy!");
            AddLine("");
            AddLine("Visit us at www.RenlaViaGames.example!");

            TimeSinceStart = Environment.TickCount;
            TimeSinceMove = Environment.TickCount;
        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // The screen owns its own ContentManager, so UnloadContent frees only the textures
            // loaded here.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            xboxButtonA = content.Load<Texture2D>("xboxControllerButtonA");
            xboxButtonB = content.Load<Texture2D>("xboxControllerButtonB");
            xboxButtonX = content.Load<Texture2D>("xboxControllerButtonX");
            xboxButtonY = content.Load<Texture2D>("xboxControllerButtonY");
            xboxDPad = content.Load<Texture2D>("xboxControllerDPad");
            xboxLeftThumbstick = content.Load<Texture2D>("xboxControllerLeftThumbstick");

            // Stops the game loop from running catch-up updates for the time spent loading.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Unloads the graphics content for the screen.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Update
        /// </summary>
        public override void Update(GameTime gameTime,
            bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                int TimeNow = Environment.TickCount;

                // Auto-scroll steps 2 pixels at most once per 25 ms, so text rises at up to about
                // 80 pixels per second, and more slowly when updates come less often.
                if (TimeNow > TimeSinceLastMove + 25)
                {
                    TimeSinceLastMove = TimeNow;
                    YOffSet -= 2;
                }

                // Prompts aim for full opacity while a stick has moved within the last 1000 ms,
                // and fade out otherwise.
                if (Environment.TickCount > TimeSinceMove + 1000)
                {
                    DestAlpha = 0.0f;
                }
                else
                {
                    DestAlpha = 1.0f;
                }

                if (alpha < DestAlpha)
                {
                    alpha += 0.02f;
                }
                if (alpha > DestAlpha)
                {
                    alpha -= 0.02f;
                }

                // Text fades in at 0.005 per update but fades out at 0.02, four times faster.
                if (TextAlpha < TextDestAlpha)
                {
                    TextAlpha += 0.005f;
                }
                if (TextAlpha > TextDestAlpha)
                {
                    TextAlpha -= 0.02f;
                }
                // Only a press that set TextDestAlpha to 0 can drive TextAlpha below zero, and
                // this is the only ExitScreen call in this screen.
                if (TextAlpha < 0.0f)
                {
                    ExitScreen();
                }


                // Buttons are read through Control.Input, which is the same for every p, while
                // thumbsticks are read per pad. Each pad held past half deflection adds its own 4
                // pixels, so several pads scroll faster.
                for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                {
                    GamePadState gps = GamePad.GetState(p);
                    if (TimeNow > TimeSinceStart + 500)
                    {
                        if (Control.Input.buttonhit_A ||
                            Control.Input.buttonhit_B ||
                            Control.Input.buttonhit_X ||
                            Control.Input.buttonhit_Y ||
                            Control.Input.buttonhit_start ||
                            Control.Input.buttonhit_select)
                        {
                            TextDestAlpha = 0.0f;
                        }
                    }

                    GamePadThumbSticks ts = gps.ThumbSticks;
                    // Pushing up raises YOffSet and moves the text back down; pushing down adds to
                    // the automatic upward scroll.
                    if (ts.Left.Y > 0.5f)
                    {
                        YOffSet += 4;
                        TimeSinceMove = Environment.TickCount;
                    }
                    if (gps.ThumbSticks.Left.Y < -0.5f)
                    {
                        YOffSet -= 4;
                        TimeSinceMove = Environment.TickCount;
                    }

                }
            }
        }

        /// <summary>
        /// Handles input.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Throws on null input but otherwise does nothing; all input is polled in Update.
            if (input == null)
                throw new ArgumentNullException("input");
        }

        /// <summary>
        /// Draws the scrolling credits and the button prompts.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Rectangle viewRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            SpriteBatch s = ScreenManager.SpriteBatch;
            s.Begin();
            foreach (TextLine t in TextList)
            {

                // Shadow pass: the same string in black, 1 pixel right and down, drawn before the
                // white copy so the white sits on top. Each line is centered by its measured width
                // at y = safe-area top + id*40 + YOffSet.
                s.DrawString(ScreenManager.Font, t.text,
                    new Vector2(
                        viewRect.X + viewRect.Width / 2 -
                        ScreenManager.Font.MeasureString(t.text).X / 2 + 1,
                        viewRect.Y + t.id * 40 + YOffSet + 1),
                        new Color(Color.Black, TextAlpha));

                s.DrawString(ScreenManager.Font, t.text,
                    new Vector2(
                        viewRect.X + viewRect.Width / 2 -
                        ScreenManager.Font.MeasureString(t.text).X / 2,
                        viewRect.Y + t.id * 40 + YOffSet),
                        new Color(Color.White, TextAlpha));
            }

            Vector2 origin = new Vector2(viewRect.X, viewRect.Y);

            int SecondXOffSet = 40;
            int TextWidth = 40;
            int TextHeight = 40;
            int YSpacing = 4;
            // NextYIndex 40 places the Continue row one 40-pixel row below the Move row, which
            // sits at DPadYPosition 0.
            int NextYIndex = 40;
            int TextXOffSet = 90;

            // Draw A button
            Rectangle ARect = new Rectangle(
                (int)origin.X,
                (int)origin.Y + NextYIndex + YSpacing,
                TextWidth,
                TextHeight);

            Rectangle BRect = new Rectangle(
                (int)origin.X + SecondXOffSet,
                (int)origin.Y + NextYIndex + YSpacing,
                TextWidth,
                TextHeight);

            Color color = new Color(Color.White, alpha);

            s.Draw(xboxButtonA, ARect, color);
            s.Draw(xboxButtonB, BRect, color);

            // The label omits YSpacing, so it sits 4 pixels higher than the A and B icons.
            s.DrawString(ScreenManager.Font, "Continue",
                new Vector2(origin.X + TextXOffSet, origin.Y + NextYIndex), color);


            int DPadYPosition = 0;

            // The left thumbstick icon sits at the corner and the D-pad icon 40 pixels to its
            // right, both 40 by 40.
            Rectangle LeftRect = new Rectangle(
                (int)origin.X,
                (int)origin.Y + DPadYPosition,
                40,
                40);

            Rectangle RightRect = new Rectangle(
                (int)origin.X + SecondXOffSet,
                (int)origin.Y + DPadYPosition,
                40,
                40);


            s.Draw(xboxLeftThumbstick, LeftRect, color);
            s.Draw(xboxDPad, RightRect, color);

            s.DrawString(ScreenManager.Font, "Move",
                new Vector2(origin.X + TextXOffSet, origin.Y + DPadYPosition),
                color);


            s.End();

            // Darkens the frame while the base class reports a transition in progress, using its
            // TransitionAlpha.
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        #endregion
    }
}
