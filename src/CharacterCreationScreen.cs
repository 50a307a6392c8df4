/*
 * Runs a character-creation screen as a column of six RetroMenu prompts that the player steps
 * through, plus a RollingAverage helper that averages samples over a fixed window. The menus list
 * holds the prompts in order: random or manual, occupation, race, gender, sprite, confirm. Each
 * frame, curMenu picks which prompt gets focus and input. Select and cancel handlers fill the
 * shared Stats record and set flags that Update applies after every menu has run, moving focus one
 * step forward or back. Choosing a random character fills every field at once and jumps to the
 * confirm menu; confirming hands the Stats to GameplayScreen and loads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace rogue
{
    public class CharacterCreationScreen : GameScreen
    {
        /// <summary>
        /// Choices collected across the menus; Finish passes this instance to the gameplay screen.
        /// Occupation starts as rogue, and the other fields keep their zero values until a menu
        /// sets them.
        /// </summary>
        public class Stats {
            public Occupation occupation = Occupation.rogue;
            public Race race;
            public Gender gender;

            /// <summary>
            /// Parsed from the sprite menu's entry text, so -1 stands for the avatar entry when one
            /// is offered.
            /// </summary>
            public int IndexOfSprite;
        }
        Stats curState = new Stats();

        /// <summary>
        /// Kept in display order, and curMenu counts positions in this list, so 4 is the sprite
        /// menu and the last entry is the confirm menu.
        /// </summary>
        List<RetroMenu> menus = new List<RetroMenu>();

        Random rand = new Random();

        /// <summary>
        /// When set, the handlers move each menu's highlight to the value actually drawn, so a
        /// random pick shows as a concrete choice.
        /// </summary>
        bool showRandResults = true;

        public CharacterCreationScreen() {
        }

        /// <summary>
        /// Reads the public static fields of T by reflection, which for an enum are its members,
        /// and returns their names; these become menu entries and come back through Enum.Parse in
        /// the select handlers.
        /// </summary>
        public static string[] GetValues<T>()
        {
            // Get all of the class values in the provided container,
            IEnumerable<T> values = typeof(T).GetFields(
                  System.Reflection.BindingFlags.Static
                | System.Reflection.BindingFlags.Public).Select(x => (T)x.GetValue(null));

            // return them as a collection.
            List<T> toReturn = values.ToList();

            List<string> toStringList = new List<string>();
            foreach (T t in toReturn) {
                toStringList.Add(t.ToString());
            }
            return toStringList.ToArray();
        }

        private Texture2D arrow;
        /// <summary>
        /// Static, so the texture is shared by later instances of the screen; LoadContent loads it
        /// only while it is still null.
        /// </summary>
        public static Texture2D x_cross { get; private set; }

        private SpriteFont font;

        RetroMenu menuOne; 

        RetroMenu menuOccupation;

        RetroMenu menuRace;

        RetroMenu menuGender;

        RetroMenu menuSprite;

        RetroMenu menuDone;

        /// <summary>
        /// Builds each menu lower in the safe area than the one before it and wires its handlers;
        /// only the first menu is focused here, and the others get focus as curMenu advances.
        /// </summary>
        private void InitMenus() {
            menuOne = new RetroMenu(new Vector2(SafeRect.Left, SafeRect.Top), "Shall I choose a \ncharacter for you?", new string[] { "Yes", "No" });
            menuOne.OnSelect += new EventHandler<RetroMenuEventArgs>(menuOne_OnSelect);
            menuOne.OnCancel += new EventHandler(menuOne_OnCancel);

            menuOccupation = new RetroMenu(new Vector2(SafeRect.Left, SafeRect.Top + 80), "What is your character's \noccupation?", GetValues<Occupation>());
            menuOccupation.OnSelect += new EventHandler<RetroMenuEventArgs>(menuOccupation_OnSelect);
            menuOccupation.OnCancel += new EventHandler(menuOccupation_OnCancel);

            menuRace = new RetroMenu(new Vector2(SafeRect.Left, SafeRect.Top + 160), "What is your character's race?", GetValues<Race>());
            menuRace.OnSelect += new EventHandler<RetroMenuEventArgs>(menuRace_OnSelect);
            menuRace.OnCancel += new EventHandler(menuRace_OnCancel);

            menuGender = new RetroMenu(new Vector2(SafeRect.Left, SafeRect.Top + 240), "What is your character's gender?", GetValues<Gender>());
            menuGender.OnSelect += new EventHandler<RetroMenuEventArgs>(menuGender_OnSelect);
            menuGender.OnCancel += new EventHandler(menuGender_OnCancel);

            //menuSprite
            if (AvatarPictureTaker.HaveAvatarPicture)
                menuSprite = new RetroMenu(new Vector2(SafeRect.Left, SafeRect.Top + 300), "Character:", true, "-1", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12");
            else
                menuSprite = new RetroMenu(new Vector2(SafeRect.Left, SafeRect.Top + 300), "Character:", true, "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12");
            // Starts on the second entry, which is sprite 0 when the avatar entry comes first and
            // sprite 1 otherwise.
            menuSprite.selected = 1;
            menuSprite.OnSelect += new EventHandler<RetroMenuEventArgs>(menuSprite_OnSelect);
            menuSprite.OnCancel += new EventHandler(menuSprite_OnCancel);

            menuDone = new RetroMenu(new Vector2(SafeRect.Left, SafeRect.Top + 420), "Are these values OK?", "Yes, continue", "no, go back");
            menuDone.OnSelect += new EventHandler<RetroMenuEventArgs>(menuDone_OnSelect);
            menuDone.OnCancel += new EventHandler(menuDone_OnCancel);

            menus.Add(menuOne);

            menus.Add(menuOccupation);
            menus.Add(menuRace);
            menus.Add(menuGender);
            menus.Add(menuSprite);
            menus.Add(menuDone);

            AddMenu(menuOne);

        }

        /// <summary>
        /// Cancelling clears this menu's focus and asks Update to step back one menu; the other
        /// cancel handlers do the same for their own menus.
        /// </summary>
        void menuDone_OnCancel(object sender, EventArgs e)
        {
            RemoveMenu(sender);
            DecreaseMenuIndex = true;
        }
        void menuDone_OnSelect(object sender, RetroMenuEventArgs e)
        {
            if (e.AnswerIndex == 0)
            {
                Finish();
            }
            else {
                // Declining to continue takes the same path as cancelling, back to the sprite
                // menu.
                menuDone_OnCancel(sender, null);
            }
        }
        void menuSprite_OnCancel(object sender, EventArgs e)
        {
            RemoveMenu(sender);
            DecreaseMenuIndex = true;
        }
        void menuSprite_OnSelect(object sender, RetroMenuEventArgs e)
        {
            // When Prmpt2Buy is set on the menu, the choice is not stored and focus stays here,
            // and a message box offers the purchase instead.
            if (!menuSprite.Prmpt2Buy)
            {
                curState.IndexOfSprite = int.Parse(e.AnswerName);
                AddMenu(menuDone);
                IncreaseMenuIndex = true;
            }
            else {
                MessageBoxScreen msgBox = new MessageBoxScreen("You can't use your Avatar as a character in the trial.\nPurchase the game to use your Avatar!", "Buy now!", "cancel");
                msgBox.Accepted += delegate(object s, PlayerIndexEventArgs b)
                {
                    BuyMeComponent.BeginPurchase(Control.ControllingPlayer);
                };
                ScreenManager.AddScreen(msgBox, Control.ControllingPlayer);
            }
        }
        void menuGender_OnCancel(object sender, EventArgs e)
        {
            RemoveMenu(sender);
            DecreaseMenuIndex = true;
        }
        void menuGender_OnSelect(object sender, RetroMenuEventArgs e)
        {
            // Parsing ignores case, so the lowercase "random" passed by the random path matches
            // the Random member.
            Gender itm = (Gender)Enum.Parse(typeof(Gender), e.AnswerName, true);

            // Draws again until a non-Random member comes up; Random.Next excludes its upper
            // bound, so draws fall in 0 to count minus 2, for example 0 to 2 for a four-member
            // enum.
            while (itm == Gender.Random)
                itm = (Gender)rand.Next(0, GetValues<Gender>().Length - 1);

            curState.gender = itm;

            
            if (showRandResults)
            {
                // Moves the highlight to the drawn value's number, which lands on the matching
                // entry when the enum's values equal the entry positions.
                SetSenderSelected(sender, (int)itm);
            }

            // Steps on to the sprite menu; Update applies the index change after its menu loop.
            AddMenu(menuSprite);
            IncreaseMenuIndex = true;
        }
        void menuRace_OnCancel(object sender, EventArgs e)
        {
            RemoveMenu(sender);
            DecreaseMenuIndex = true;
        }

        /// <summary>
        /// Follows the same pattern as the gender handler: parse the name, replace Random with a
        /// drawn member, record it, then advance, here to the gender menu.
        /// </summary>
        void menuRace_OnSelect(object sender, RetroMenuEventArgs e)
        {
            Race itm = (Race)Enum.Parse(typeof(Race), e.AnswerName, true);

            while (itm == Race.Random)
                itm = (Race)rand.Next(0, GetValues<Race>().Length - 1);

            curState.race = itm;
            if (showRandResults)
            {
                SetSenderSelected(sender, (int)itm);
            }

            AddMenu(menuGender);
            IncreaseMenuIndex = true;
        }
        void menuOccupation_OnCancel(object sender, EventArgs e)
        {
            RemoveMenu(sender);
            DecreaseMenuIndex = true;
        }

        /// <summary>
        /// Follows the same pattern as the gender handler, then advances to the race menu.
        /// </summary>
        void menuOccupation_OnSelect(object sender, RetroMenuEventArgs e)
        {
            Occupation itm = (Occupation)Enum.Parse(typeof(Occupation), e.AnswerName, true);

            while (itm == Occupation.Random)
                itm = (Occupation)rand.Next(0, GetValues<Occupation>().Length - 1);

            curState.occupation = itm;
            if (showRandResults)
            {
                SetSenderSelected(sender, (int)itm);
            }

            AddMenu(menuRace);
            IncreaseMenuIndex = true;
        }

        private void menuOne_OnSelect(object sender, RetroMenuEventArgs e)
        {
            // Entry 1 ("No") lets the player walk through every menu; entry 0 ("Yes") fills all
            // the choices at once.
            if (e.AnswerIndex == 1)
            {//show all options

                AddMenu(menuOccupation);
                IncreaseMenuIndex = true;
                
            }
            else
            { //choose random
                AddMenu(menuOccupation);
                // Calling the handlers directly with "random" reuses their draw logic; each one
                // sets IncreaseMenuIndex, but the flag is a bool, so it counts only once.
                menuOccupation_OnSelect(menuOccupation, new RetroMenuEventArgs(-1, "random"));
                menuRace_OnSelect(menuRace, new RetroMenuEventArgs(-1, "random"));
                menuGender_OnSelect(menuGender, new RetroMenuEventArgs(-1, "random"));
                // The upper bound is excluded, so this draws sprites 1 to 11.
                curState.IndexOfSprite = rand.Next(1, 12);
                
                // The avatar entry "-1" listed first moves each sprite's entry down by one.
                menuSprite.selected = curState.IndexOfSprite + (AvatarPictureTaker.HaveAvatarPicture ? 1 : 0);

                // Two frames are needed because of the pending increment: this frame curMenu goes
                // from 0 to the last index 5, then to 6 from the flag; the next frame sets it back
                // to 5 and the count reaches 0.
                MenuIndexToEnd = 2;
            }
        }
        private void menuOne_OnCancel(object sender, EventArgs e)
        {
            // Cancelling the first menu leaves character creation and loads the main menu behind a
            // loading screen.
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }

        /// <summary>
        /// Matches by reference; nothing changes if sender is not one of the listed menus.
        /// </summary>
        private void SetSenderSelected(object sender, int index)
        {
            foreach (RetroMenu rm in menus)
            {
                if (rm == sender)
                {
                    rm.selected = index;
                    break;
                }
            }
        }

        /// <summary>
        /// Number of frames left in which Update forces focus onto the last menu.
        /// </summary>
        int MenuIndexToEnd = 0;

        int curMenu = 0;

        /// <summary>
        /// Raw button state from the previous frame, used to turn a held button into a single
        /// press.
        /// </summary>
        bool prevHitA = false;
        bool prevHitB = false;
        /// <summary>
        /// Set by handlers during the menu loop and applied once after it.
        /// </summary>
        bool IncreaseMenuIndex = false;
        bool DecreaseMenuIndex = false;


        /// <summary>
        /// Only sets the focus flag; on the next frame Update reassigns every menu's focus from
        /// curMenu.
        /// </summary>
        void AddMenu(RetroMenu menu)
        {
            for (int i = 0; i < menus.Count; i++)
            {
                if (menus[i] == menu)
                {
                    menus[i].IsInFocus = true;
                }
            }
        }
        void RemoveMenu(object sender)
        {
            for (int i = 0; i < menus.Count; i++)
            {
                if (menus[i] == sender)
                {
                    menus[i].IsInFocus = false;
                }
            }
        }

        /// <summary>
        /// Releases the prompts added in LoadContent before leaving, then passes curState to the
        /// new gameplay screen through GameplayScreen's static lastStats.
        /// </summary>
        void Finish()
        {
            this.ScreenManager.buttonComponent.ReleasePrompts();
            GameplayScreen.lastStats = curState;
            LoadingScreen.Load(ScreenManager, true, Control.ControllingPlayer, new GameplayScreen(null));
        }

        public override void LoadContent()
        {
            base.LoadContent();

            font = Content.Load<SpriteFont>("Fonts/ToolTipFont");
            arrow = Content.Load<Texture2D>("arrow3");

            this.ScreenManager.buttonComponent.AddPrompt("leftthumbstick", "Up / Down", new Vector2(40, 40), ScreenManager.Font,
               ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            this.ScreenManager.buttonComponent.AddPrompt("a", "Select", new Vector2(40, 40), ScreenManager.Font,
               ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            this.ScreenManager.buttonComponent.AddPrompt("b", "Cancel", new Vector2(40, 40), ScreenManager.Font,
               ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);


            if (x_cross == null)
                x_cross = Content.Load<Texture2D>("x_64x64");

            // Clears any messages still shown by the game's message service when the screen opens.
            IMessageDisplay messageDisplay = ((IMessageDisplay)ScreenManager.Game.Services.GetService(typeof(IMessageDisplay)));
            messageDisplay.RemoveMessages();

            // Empties RetroMenu's static Menus collection before this screen's menus are built.
            RetroMenu.Menus.Clear();
            InitMenus();
        }
        public override void Update(GameTime gameTime,bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime,otherScreenHasFocus, coveredByOtherScreen);

            if (this.IsActive)
            {
                // On the sprite menu, stick movement kicks the matching arrow 25 pixels outward.
                if (curMenu == 4)
                {
                    if (Control.Input.Velocity.X < 0)
                        arrowLeftPos = -25;
                    if (Control.Input.Velocity.X > 0)
                        arrowRightPos = 25;
                }

                // The arrows slide back 3 pixels a frame until they are no longer offset outward;
                // from 25 that takes 9 frames.
                if (arrowLeftPos < 0)
                    arrowLeftPos += 3;
                if (arrowRightPos > 0)
                    arrowRightPos -= 3;

                // A press counts only on its first frame: a button that was also down last frame
                // is ignored, so holding A selects once.
                bool hitA = (Control.Input.buttonhit_A);
                bool hitB = (Control.Input.buttonhit_B);
                if ((hitA && prevHitA)) hitA = false;
                if ((hitB && prevHitB)) hitB = false;
                prevHitA = Control.Input.buttonhit_A;
                prevHitB = Control.Input.buttonhit_B;

                // Focus follows curMenu. The handlers only set flags, so curMenu stays fixed for
                // the rest of the loop; changing it here would focus a later menu in the same pass
                // and let it receive the same press.
                for (int i = 0; i < menus.Count; i++)
                {
                    if (i == curMenu)
                        menus[i].IsInFocus = true;
                    else
                        menus[i].IsInFocus = false;
                    menus[i].Update(hitA, hitB);
                }

                if (MenuIndexToEnd > 0)
                {
                    curMenu = menus.Count - 1;
                    MenuIndexToEnd--;
                }
                if (IncreaseMenuIndex == true)
                {
                    IncreaseMenuIndex = false;
                    curMenu++;
                }
                if (DecreaseMenuIndex == true)
                {
                    DecreaseMenuIndex = false;
                    curMenu--;
                }

                // Publishes the focused index in RetroMenu's static curSelection.
                RetroMenu.curSelection = curMenu;
            }
        }

        private int arrowLeftPos = 0;
        private int arrowRightPos = 0;

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            foreach (RetroMenu m in menus)
            {
                m.Draw(SpriteBatch, font);
            }

            // The arrows stay faint unless the sprite menu has focus; the non-premultiplied blend
            // lets the alpha fade them.
            float alpha = 0.1f;
            if (curMenu == 4)
            {
                alpha = 1;
            }
           
            Color greyAlwaysHere = new Color(Color.Gray, alpha);
            // The left arrow is the texture flipped horizontally and offset by the slide
            // animation.
            SpriteBatch.Draw(arrow,
               new Rectangle(550 + arrowLeftPos, 400,
                  arrow.Width, arrow.Height), null, greyAlwaysHere,
               0f,
               Vector2.Zero,
               SpriteEffects.FlipHorizontally,
               0f);

            SpriteBatch.Draw(arrow,
              new Rectangle(750 + arrowRightPos, 400,
                 arrow.Width, arrow.Height), null, greyAlwaysHere,
              0f,
              Vector2.Zero,
              SpriteEffects.None,
              0f);

            SpriteBatch.End();
        }
    }

    /// <summary>
    /// Keeps the last N samples in a circular buffer with a running sum, so reading the average
    /// costs one division.
    /// </summary>
    class RollingAverage
    {
        private float[] sampleValues;
        private int sampleCount;
        private float valueSum;
        private int currentPosition;
        public RollingAverage(int sampleCount)
        {
            sampleValues = new float[sampleCount];
        }
        public void AddValue(float newValue)
        {
            // Subtract the oldest value from the sum
            valueSum -= sampleValues[currentPosition];
            // Add the new value to the sum
            valueSum += newValue;

            // Replace the oldest value with the new value
            sampleValues[currentPosition] = newValue;


            // Step to the next position in the array
            currentPosition++;
            // sampleCount grows with the position until the buffer has filled once, then stays at
            // its length, so early averages divide only by the samples seen so far.
            if (currentPosition > sampleCount)
            {
                sampleCount = currentPosition;
            }

            if (currentPosition >= sampleValues.Length)
            {
                // Wrap around to the beginning of the array
                //   if we reach the end
                currentPosition = 0;
                // Recomputing the sum on each wrap discards the rounding error built up by
                // repeated subtract-and-add.
                valueSum = 0;
                foreach (float a in sampleValues)
                {
                    valueSum += a;
                }
            }
        }
        /// <summary>
        /// Gets the average value of the samples that have
        /// been provided.
        /// </summary>
        public float AverageValue
        {
            get
            {
                if (sampleCount == 0)
                {
                    return 0;
                }
                else
                {
                    // With size 3 and inputs 2, 4 and 6, the sum is 12 over 3 samples, giving an
                    // average of 4; adding 8 then overwrites the 2, giving 18 / 3 = 6.
                    return valueSum / sampleCount;
                }
            }
        }
    }
}
