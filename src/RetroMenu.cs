/*
 * A text-mode selection menu whose answers are chosen with the controller and reported through
 * events. Each RetroMenu registers itself in the static Menus list when constructed and takes its
 * 1-based position there as Index; Draw compares the static curSelection with that index to dim
 * menus. Update, when the menu has focus, moves and wraps the selection from Control.Input and
 * raises OnSelect or OnCancel. Draw either lists the answer strings or, in picture mode, treats
 * the selected answer as a sprite number and draws that sprite.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
    /// <summary>
    /// Carries the chosen answer's position in Answers and its text.
    /// </summary>
    class RetroMenuEventArgs : EventArgs
    {
        private int answerIndex;
        private string answerName;

        public RetroMenuEventArgs(int aIndex, string aName)
        {
            answerIndex = aIndex;
            answerName = aName;
        }

        public int AnswerIndex
        {
            get { return answerIndex; }
        }

        public string AnswerName
        {
            get { return answerName; }
        }
    }

    class RetroMenu
    {
        public event EventHandler<RetroMenuEventArgs> OnSelect = null;
        public event EventHandler OnCancel = null;
        /// <summary>
        /// Every constructed menu is added here, and this class never removes one.
        /// </summary>
        public static List<RetroMenu> Menus = new List<RetroMenu>();
        /// <summary>
        /// Shared by all menus; a menu whose Index is above this value is drawn at half alpha while
        /// out of focus.
        /// </summary>
        public static int curSelection = 0;
        /// <summary>
        /// Stored by Draw and used by Height, so it is null until the first Draw.
        /// </summary>
        private SpriteFont font;
        public string Question = string.Empty;
        public bool IsInFocus = false;
        private int index;
        public List<string> Answers = new List<string>();
        public Vector2 Position = Vector2.Zero;
        private bool PictureOnly = false;
        public int selected = 0;
        public bool Prmpt2Buy = false;

        public static int HeightOfAll
        {
            get
            {
                // Allows a fixed 100 pixels per registered menu, whatever its answer count.
                return Menus.Count * 100;
            }
        }

        public int Height
        {
            get
            {
                if (font != null)
                    return font.LineSpacing * Answers.Count;
                // Returns 20 until the first Draw has stored a font.
                return 20;
            }
        }

        public int Index
        {
            get { return index; }
        }

        public RetroMenu(string question, params string[] answers)
        {
            Question = question;
            foreach (string a in answers)
                Answers.Add(a);
            // Example: the first menu created gets index 1 and the second gets 2.
            index = Menus.Count + 1;
            Menus.Add(this);
        }

        public RetroMenu(Vector2 position, string question, params string[] answers)
            : this(question, answers)
        {
            Position = position;
        }

        public RetroMenu(Vector2 position, string question, bool PictureMode, params string[] answers)
            : this(question, answers)
        {
            // Any call to this overload sets picture mode; the PictureMode value is not read.
            PictureOnly = true;
            Position = position;
        }

        public void Update(bool hitA, bool hitB)
        {
            if (IsInFocus)
            {
                // Up and down each move the selection one step; in picture mode, left and right do
                // too.
                if (Control.Input.Velocity.Y < 0)
                    selected--;

                if (Control.Input.Velocity.Y > 0)
                    selected++;

                if (PictureOnly)
                {
                    if (Control.Input.Velocity.X > 0)
                        selected++;

                    if (Control.Input.Velocity.X < 0)
                        selected--;
                }

                // Wraps both ways: with 3 answers, -1 becomes 2 and 3 becomes 0.
                if (selected < 0)
                    selected = Answers.Count - 1;

                if (selected > Answers.Count - 1)
                    selected = 0;

                // Both events can fire in the same call if hitA and hitB are both true.
                if (hitA && OnSelect != null)
                    OnSelect(this, new RetroMenuEventArgs(selected, Answers[selected]));

                if (hitB && OnCancel != null)
                    OnCancel(this, new EventArgs());
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            this.font = font;
            spriteBatch.DrawString(font, Question, Position, Color.White);
            Color temp = Color.White;
            if (!PictureOnly)
            {
                if (IsInFocus)
                {
                    for (int i = 0; i < Answers.Count; i++)
                    {
                        if (i == selected)
                            temp = Color.White;
                        else
                            temp = Color.Gray;
                        // A focused text menu lists every answer in a column 500 pixels right of
                        // the question, the selected answer in white and the rest in gray.
                        spriteBatch.DrawString(font, Answers[i], new Vector2(Position.X + 500f, Position.Y + i * (font.LineSpacing)), temp);
                    }
                }
                else
                {
                    for (int i = 0; i < Answers.Count; i++)
                    {
                        // Out of focus, only the selected answer is drawn, in red, level with the
                        // question.
                        bool isSelected = i == selected;
                        temp = isSelected ? Color.Red : Color.Gray;

                        if (index > curSelection)
                            temp.A = 128;

                        if (isSelected)
                            spriteBatch.DrawString(font, Answers[i], new Vector2(Position.X  +500f, Position.Y), temp);
                    }
                }
            }
            else
            {
                Prmpt2Buy = false;
                // In picture mode each answer must be an integer string, since int.Parse throws
                // FormatException otherwise; in trial mode with an avatar picture, the value -1
                // marks an entry that prompts a purchase.
                if (Guide.IsTrialMode && AvatarPictureTaker.HaveAvatarPicture && int.Parse(Answers[selected]) == -1)
                {
                    Prmpt2Buy = true;
                }



                if (!Prmpt2Buy)
                    temp = IsInFocus ? Color.White : new Color(Color.White,0.5f);
                else
                    temp = IsInFocus ? new Color(Color.White,0.75f) : new Color(Color.White, 0.5f);

                // Draws the sprite for the selected number in a 64 by 64 box at the same offset as
                // the text answers, then the cross over it when a purchase is prompted.
                spriteBatch.Draw(Player.GetGlobalPlayerSprite(int.Parse(Answers[selected])), new Rectangle((int)(Position.X+500), (int)Position.Y, 64, 64), temp);

                if(Prmpt2Buy)
                    spriteBatch.Draw(CharacterCreationScreen.x_cross,  new Rectangle((int)(Position.X+500), (int)Position.Y, 64, 64), temp);
            }

        }

    }
}
