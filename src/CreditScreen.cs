/*
 * Scrolls a list of credit rows up the screen and fades them in, and lets any player's left stick
 * push the list up or down. LoadContent passes each credit string through AddLine, which wraps it
 * into 40-character rows with sequential ids. Draw turns each id, together with the YOffSet that
 * Update keeps lowering, into a vertical position. A face, start or select button press starts a
 * text fade-out and fades the bottom prompt bar. The screen then exits once the text alpha reaches
 * zero, or two seconds after the press.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace rogue
{
    public class CreditScreen : GameScreen
    {
        /// <summary>
        /// One wrapped credit row. id is its 1-based row number, which sets its Y position, and X
        /// is the centred left edge, computed once when the row is added.
        /// </summary>
        public class TextLine
        {
            public string text;
            public int id;
            public int X;
        }
        /// <summary>
        /// Besides capping characters per row, this value is reused in Draw as the 40-pixel row
        /// height, the culling margin and the prompt icon size.
        /// </summary>
        private const int MaxCharsInLine = 40;

        /// <summary>
        /// alpha eases toward DestAlpha, which is 1 for one second after the last stick movement
        /// and 0 otherwise.
        /// </summary>
        float alpha = 0f;
        float DestAlpha = 1f;

        Texture2D xboxButtonA;
        Texture2D xboxButtonB;
        Texture2D xboxButtonX;
        Texture2D xboxButtonY;
        Texture2D xboxDPad;
        Texture2D xboxLeftThumbstick;

        public List<TextLine> TextList = new List<TextLine>();
        /// <summary>
        /// Number of rows added so far, which also gives the id of the next row.
        /// </summary>
        int TotalText = 0;
        /// <summary>
        /// Tick count at construction, compared against Millisecs so that buttons are ignored for
        /// the first half second.
        /// </summary>
        public int TimeSinceStart;
        /// <summary>
        /// Tick count of the last stick movement, used to choose DestAlpha.
        /// </summary>
        int TimeSinceMove;

        SpriteFont font;
        PlayerIndex playerIndex;
        Texture2D blank;

        /// <summary>
        /// Vertical offset added to every row's Y. It starts at 600, so the first row begins more
        /// than 600 pixels below the safe-area top, and it shrinks as the credits scroll.
        /// </summary>
        int YOffSet = 600;

        /// <summary>
        /// Tick of the last automatic scroll step. Because it starts at zero, the first active
        /// update scrolls at once.
        /// </summary>
        int TimeSinceLastMove;
        /// <summary>
        /// Text fades in from 0 toward TextDestAlpha, and fades out again once TextDestAlpha is set
        /// to 0.
        /// </summary>
        float TextAlpha;
        float TextDestAlpha = 1f;

        /// <summary>
        /// Set by the exit press. Together with ExitStartTime, it forces ExitScreen two seconds
        /// later even if the fade has not finished.
        /// </summary>
        bool Exiting = false;
        int ExitStartTime;

        /// <summary>
        /// goingdown makes Draw pull promptAlpha down, so the prompt bar fades out while exiting.
        /// </summary>
        bool goingdown;
        float promptAlpha;

        public CreditScreen(PlayerIndex pi)
        {
            // Zero transition times make the screen appear and leave at once; its visible fades
            // come from TextAlpha and promptAlpha instead.
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            playerIndex = pi;
            // Both stamps start at construction, so the input delay and the stick timer count from
            // then.
            TimeSinceStart = Environment.TickCount;
            TimeSinceMove = Environment.TickCount;
        }

        /// <summary>
        /// Cuts text into rows of at most 40 characters and appends each as a centred TextLine with
        /// the next id. For a 73-character string it adds a 40-character row and a 33-character row
        /// with consecutive ids. The do-while runs at least once, so String.Empty still adds one
        /// empty row; this is how the spacer lines in LoadContent take up space. It needs font and
        /// SafeRect ready, because every row is measured for centring.
        /// </summary>
        void AddLine(string text)
        {
            do
            {
                TotalText++;
                TextLine line = new TextLine();
                //calculated the lenght of the next line
                int lineLength = Math.Min(MaxCharsInLine, text.Length);
                //new line we are adding
                line.text = text.Substring(0, lineLength); 
                line.id = TotalText;
                //center the line of text
                line.X = (int)(SafeRect.X + SafeRect.Width / 2 - font.MeasureString(line.text).X / 2 + 1);
                TextList.Add(line);
                 //remove the copy from the string
                text = text.Substring(lineLength, text.Length -lineLength); 
             } while (text.Length > 0);
         }
  

        public override void LoadContent()
        {
            base.LoadContent();
            xboxButtonA = Content.Load<Texture2D>("xboxControllerButtonA");
            xboxButtonB = Content.Load<Texture2D>("xboxControllerButtonB");
            xboxButtonX = Content.Load<Texture2D>("xboxControllerButtonX");
            xboxButtonY = Content.Load<Texture2D>("xboxControllerButtonY");
            xboxDPad = Content.Load<Texture2D>("xboxControllerDPad");
            xboxLeftThumbstick = Content.Load<Texture2D>("xboxControllerLeftThumbstick");

            // The font must be loaded before the first AddLine call, because AddLine measures
            // every row with it.
            font = Content.Load<SpriteFont>(@"Fonts\creditsFont");
            blank = Content.Load<Texture2D>("blank");

            // Resets the game's elapsed time after loading, so the time spent loading content is
            // not counted as one long frame.
            ScreenManager.Game.ResetElapsedTime();

            // Entries longer than 40 characters, such as the sound credits below, wrap into
            // several consecutive rows, each centred on its own.
            AddLine("Dungeon Adventure");
            AddLine(String.Empty);

            AddLine("Programming");
            AddLine("RenlaVia");
            AddLine(String.Empty);

            AddLine("Art");
            AddLine("RenlaVia");
            AddLine("Alden Marrow");
            AddLine("Part of (or All) the graphic tiles used in this program is the public ");
            AddLine("domain roguelike tileset \"RLTiles\". You can find the original tileset at:");
            AddLine("http://rltiles.sf.net");
            AddLine(String.Empty);

            AddLine("Music");
            AddLine("Tobias Fenwick");
            AddLine(String.Empty);

            AddLine("Playtesters:");
            AddLine("Rolf Ashby");
            AddLine("Captain Q");
            AddLine("Harold J Pike");
            AddLine("Walter Brisco");
            AddLine("KMorvath");
            AddLine("Owen R. Tilley \"Nightfen\"");
            AddLine("Felix Ardent");
            AddLine("Longbow Works");
            AddLine("TomRX82");
            AddLine("Quiet Voxel");
            AddLine("Lumo");
            AddLine("cyberlin");
            AddLine("Niels Varga");
            AddLine("Ray Dunmore");
            AddLine("Velotron");
            AddLine("Medulla Minor");
            AddLine("Paul Ferris");
            AddLine("Kirath");
            AddLine(String.Empty);

            AddLine("Sound Effects");
            AddLine("By reedwalker (http://www.freesound.org/usersViewSingle.php?id=26137)");
            AddLine("whoosh.wav (http://www.freesound.org/samplesViewSingle.php?id=9509)");

            AddLine("By tinbell (http://www.freesound.org/usersViewSingle.php?id=1198)");
            AddLine("rbhRopeRMX1.wav (http://www.freesound.org/samplesViewSingle.php?id=1949)");

            AddLine("By grayfox3 (http://www.freesound.org/usersViewSingle.php?id=32482)");
            AddLine("Whoosh_Swish_03.wav (http://www.freesound.org/samplesViewSingle.php?id=12658)");

            AddLine("By lumenray (http://www.freesound.org/usersViewSingle.php?id=71257)");
            AddLine("swosh-22.flac (http://www.freesound.org/samplesViewSingle.php?id=60009)");

            AddLine("By kpolder (http://www.freesound.org/usersViewSingle.php?id=44964)");
            AddLine("Whoosh.wav (http://www.freesound.org/samplesViewSingle.php?id=14910)");

            AddLine("By Z-BLUE (http://www.freesound.org/usersViewSingle.php?id=399326)");
            AddLine("disposable_lighter.wav (http://www.freesound.org/samplesViewSingle.php?id=39144)");

            AddLine("By stormhollow (http://www.freesound.org/usersViewSingle.php?id=170501)");
            AddLine("Ice Shove.wav (http://www.freesound.org/samplesViewSingle.php?id=25410)");

            AddLine("By plinkplonk (http://www.freesound.org/usersViewSingle.php?id=594303)");
            AddLine("sf3-sfx-menu-back.wav (http://www.freesound.org/samplesViewSingle.php?id=50557)");
            AddLine("sf3-sfx-menu-select.wav (http://www.freesound.org/samplesViewSingle.php?id=50561)");

            AddLine("By Tavrin (http://www.freesound.org/usersViewSingle.php?id=118241)");
            AddLine("Rubbing-metal01.wav (http://www.freesound.org/samplesViewSingle.php?id=27980)");
            AddLine("sword04.wav (http://www.freesound.org/samplesViewSingle.php?id=27858)");
            AddLine("sword01.wav (http://www.freesound.org/samplesViewSingle.php?id=27826)");

            AddLine("By marlow (http://www.freesound.org/usersViewSingle.php?id=7212)");
            AddLine("marlow_water2.wav (http://www.freesound.org/samplesViewSingle.php?id=17295)");

            AddLine("By -qel- (http://www.freesound.org/usersViewSingle.php?id=209299)");
            AddLine("piano_2_140bpm.wav (http://www.freesound.org/samplesViewSingle.php?id=32158)");

            AddLine("By Brannock (http://www.freesound.org/usersViewSingle.php?id=29508)");
            AddLine("Page_Fumble_02.wav (http://www.freesound.org/samplesViewSingle.php?id=20234)");
            AddLine("Page_Fumble_01.wav (http://www.freesound.org/samplesViewSingle.php?id=20233)");

            AddLine("By velmora (http://www.freesound.org/usersViewSingle.php?id=186)");
            AddLine("rustle.paper_1.aif (http://www.freesound.org/samplesViewSingle.php?id=10413)");

            AddLine("By oskarvane (http://www.freesound.org/usersViewSingle.php?id=179538)");
            AddLine("Footsteps Wooden Stairs (www.oskarvane.example).wav (http://www.freesound.org/samplesViewSingle.php?id=51149)");

            AddLine("By west_ivor (http://www.freesound.org/usersViewSingle.php?id=15696)");
            AddLine("rip_tear FLESH!!!!.wav (http://www.freesound.org/samplesViewSingle.php?id=30928)");

            AddLine("By thebreadbaker (http://www.freesound.org/usersViewSingle.php?id=468340)");
            AddLine("hurt2.wav (http://www.freesound.org/samplesViewSingle.php?id=44429)");
            AddLine("hurt3.wav (http://www.freesound.org/samplesViewSingle.php?id=44430)");
            AddLine("hurt1.wav (http://www.freesound.org/samplesViewSingle.php?id=44428)");

            AddLine("By quietcoffeeshop (http://www.freesound.org/usersViewSingle.php?id=1402)");
            AddLine("01SWORD01.aif (http://www.freesound.org/samplesViewSingle.php?id=1429)");
            AddLine("10SWORD04.aif (http://www.freesound.org/samplesViewSingle.php?id=1467)");
            AddLine("07SWORD03.aif (http://www.freesound.org/samplesViewSingle.php?id=1456)");
            AddLine("10SWORD05.aif (http://www.freesound.org/samplesViewSingle.php?id=1468)");

            AddLine("By pella (http://www.freesound.org/usersViewSingle.php?id=156)");
            AddLine("07SWORD03_X4_RM.wav (http://www.freesound.org/samplesViewSingle.php?id=2926)");

            AddLine("By Lanesy (http://www.freesound.org/usersViewSingle.php?id=56897)");
            AddLine("sword7.flac (http://www.freesound.org/samplesViewSingle.php?id=30248)");

            AddLine("By Dorvik (http://www.freesound.org/usersViewSingle.php?id=32572)");
            AddLine("electric_sparks.mp3 (http://www.freesound.org/samplesViewSingle.php?id=11709)");

            AddLine("By tempera (http://www.freesound.org/usersViewSingle.php?id=26333)");
            AddLine("eating_chips_by_tempera.wav (http://www.freesound.org/samplesViewSingle.php?id=48933)");

            // Two empty rows leave a gap before the closing lines.
            AddLine(String.Empty);
            AddLine(String.Empty);


            AddLine("Thanks for playing!");
            AddLine("Visit us at www.RenlaViaGames.com!");

        }

        public override void UnloadContent()
        {
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                // Each update that comes more than 25 ms after the last step moves all rows up 2
                // pixels. At most one step happens per update, so scroll speed follows tick
                // spacing, capped by the frame rate.
                int now = Environment.TickCount;
                if (now > TimeSinceLastMove + 25)
                {
                    TimeSinceLastMove = now;
                    YOffSet -= 2;
                }
                if (Environment.TickCount > TimeSinceMove + 1000)
                    DestAlpha = 0f;
                else
                    DestAlpha = 1f;
                if (alpha < DestAlpha)
                    alpha += 0.02f;
                if (alpha > DestAlpha)
                    alpha -= 0.02f;

                // Text fades in slowly, 0.005 per update or about 200 updates to full. It fades
                // out four times faster, 0.02 per update or about 50 updates.
                if (TextAlpha < TextDestAlpha)
                    TextAlpha += 0.005f;
                if (TextAlpha > TextDestAlpha)
                    TextAlpha -= 0.02f;

                // The fade-in step above runs first, so on the first update TextAlpha is already
                // 0.005 and its starting value of zero does not end the screen at once. The
                // two-second condition ends the screen even if the fade-out is still running.
                if (TextAlpha <= 0f || (Exiting && Millisecs >= ExitStartTime + 2000))
                    ExitScreen();

                // Buttons are read only once Millisecs reaches TimeSinceStart plus 500, so an
                // early press does not close the credits.
                if (Millisecs >= TimeSinceStart + 500)
                {
                    if (Control.Input.buttonhit_A || Control.Input.buttonhit_B || Control.Input.buttonhit_X || Control.Input.buttonhit_Y || Control.Input.buttonhit_start || Control.Input.buttonhit_select)
                    {
                        // One press starts the whole exit: the prompt bar fade, a text fade target
                        // of zero, and the two-second timer.
                        goingdown = true;
                        TextDestAlpha = 0f;
                        ExitStartTime = Millisecs;
                        Exiting = true;
                    }
                }

                // Polls all four gamepads directly, so any pad can scroll. Each pad pushed past
                // half deflection adds its own 4 pixels, so two pads pushing up move the rows 8
                // pixels per update.
                for (PlayerIndex i = 0; (int)i <= 3; ++i)
                {
                    GamePadState state = GamePad.GetState(i);
                    if (state.ThumbSticks.Left.Y > .5f)
                    {
                        // Pushing up moves rows down 4 pixels per update, which outweighs the
                        // automatic 2-pixel upward step. Pushing down adds 4 to the upward scroll.
                        YOffSet += 4;
                        TimeSinceMove = Environment.TickCount;
                    }
                    if (state.ThumbSticks.Left.Y < -.5f)
                    {
                        YOffSet -= 4;
                        TimeSinceMove = Environment.TickCount;
                    }

                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // promptAlpha rises 0.03 per draw while the screen is active. Once goingdown is set it
            // also drops 0.12, a net fall of 0.09 per draw, and the result is clamped to 0..1.
            if (IsActive)
                promptAlpha += 0.03f;

            if (goingdown)
                promptAlpha -= 0.12f;
            if (promptAlpha > 1f) promptAlpha = 1f;
            if (promptAlpha < 0f) promptAlpha = 0f;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle titleSafeArea = viewport.TitleSafeArea;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            foreach (TextLine line in TextList)
            {
                // Row Y is the safe-area top plus id times 40 plus the scroll offset. With a safe
                // top of 36, id 3 and YOffSet 600, lineY is 36 + 120 + 600 + 1 = 757.
                int lineY = titleSafeArea.Y + line.id * MaxCharsInLine + YOffSet + 1;
                // Only rows within 40 pixels above or below the viewport are drawn; the rest are
                // skipped.
                if (lineY > -MaxCharsInLine)
                {
                    if (lineY < (ScreenManager.GraphicsDevice.Viewport.Height + MaxCharsInLine))
                    {
                        // A black copy offset by one pixel is drawn first, so the white text on
                        // top has a drop shadow.
                        spriteBatch.DrawString(font, line.text, new Vector2(line.X + 1, lineY + 1), new Color(Color.Black, TextAlpha));
                        spriteBatch.DrawString(font, line.text, new Vector2(line.X, lineY), new Color(Color.White, TextAlpha));
                    }
                }
            }

            {
                // The prompt bar occupies the bottom 80 pixels of the safe area.
                int promptHeight = 80;

                {
                    Vector2 Location = new Vector2(SafeRect.Left, SafeRect.Bottom - promptHeight);
                    int padding = MaxCharsInLine;
                    int size = MaxCharsInLine;
                    Color white = new Color(Color.White, promptAlpha);
                    Color gray = new Color(Color.Gray, promptAlpha);

                    // The gray strip runs from the bar top to the bottom of a fixed 1280 by 720
                    // area, across its full width rather than only the safe area.
                    spriteBatch.Draw(blank, new Rectangle(0, SafeRect.Bottom - promptHeight, 1280, 720 - (SafeRect.Bottom - promptHeight)), gray);

                    Color black = new Color(Color.Black, promptAlpha);
                    Rectangle Abutton = new Rectangle((int)Location.X, (int)Location.Y, size, size);
                    // The B icon sits 40 pixels right of the A icon, and both share the Back
                    // label. The exit check in Update also accepts X, Y, start and select.
                    Rectangle Bbutton = new Rectangle((int)Location.X + MaxCharsInLine, (int)Location.Y, size, size);

                    spriteBatch.Draw(xboxButtonA, Abutton, white);
                    spriteBatch.Draw(xboxButtonB, Bbutton, white);

                    spriteBatch.DrawString(ScreenManager.Font, "Back", Location + new Vector2(90, 6), black);

                    int span = 230;
                    // The stick and D-pad icons start 230 pixels past a point 400 pixels left of
                    // the safe area's right edge, with the Move label 90 pixels past that point.
                    Location.X = (SafeRect.Right - 400);
                    Rectangle leftStickRect = new Rectangle((int)Location.X + span, (int)Location.Y, padding, size);
                    Rectangle DpadRect = new Rectangle((int)Location.X + span + MaxCharsInLine, (int)Location.Y, padding, size);

                    spriteBatch.Draw(xboxLeftThumbstick, leftStickRect, white);
                    spriteBatch.Draw(xboxDPad, DpadRect, white);

                    spriteBatch.DrawString(ScreenManager.Font, "Move", Location + new Vector2(span + 90, 6), black);

                    string thanksText = "Thanks for playing!";
                    string visitText = "Visit us at www.RenlaViaGames.com!";
                    // Both closing lines are centred on the safe area inside the bar, the second
                    // 40 pixels below the first.
                    int alignX = (int)(SafeRect.Center.X - ScreenManager.Font.MeasureString(thanksText).X / 2);
                    spriteBatch.DrawString(ScreenManager.Font, thanksText, new Vector2(alignX, Location.Y), black);
                    alignX = (int)(SafeRect.Center.X - ScreenManager.Font.MeasureString(visitText).X / 2);
                    spriteBatch.DrawString(ScreenManager.Font, visitText, new Vector2(alignX, Location.Y + MaxCharsInLine), black);
                }
            }

            spriteBatch.End();
            // Darkens the finished frame by the transition amount while the screen is partly
            // transitioned.
            if (TransitionPosition > 0f)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

 
    }
}
