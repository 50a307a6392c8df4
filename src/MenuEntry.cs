/*
 * Represents a single menu line that holds its text, an optional tooltip and a greyed-out flag,
 * and raises Selected when OnSelectEntry is called. Update eases selectionFade toward 1 while the
 * entry is selected and toward 0 otherwise. Draw renders the text through the screen's shared
 * sprite batch and font.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
    internal class MenuEntry
    {
        string text;
        float selectionFade;
        public bool IsGreyedOut;

        public string Text
        {
            get => text;
            set => text = value;
        }

        public event EventHandler<PlayerIndexEventArgs> Selected;

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
            {
                Selected(this, new PlayerIndexEventArgs(playerIndex));
            }
        }

        public string ToolTip = string.Empty;

        public MenuEntry(string text)
        {
            this.text = text;
        }

        public MenuEntry(string text, string ToolTip) : this(text) =>
            this.ToolTip = ToolTip;

        public MenuEntry(string text, bool isGreyedOut) : this(text) =>
            IsGreyedOut = isGreyedOut;

        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // The fade moves four units per second, so a full fade takes a quarter second; at 60
            // frames per second each step is about 0.067.
            var fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4.0f;


            if (isSelected)
            {
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1.0f);
            }
            else
            {
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0.0f);
            }
        }

        public virtual void Draw(MenuScreen screen, Vector2 position,
                                    bool isSelected, GameTime gameTime)
        {
            var color = isSelected ? Color.White : Color.Gray;

            float pulsate = 1f;

            // Keeps the white or gray tint but takes alpha from the screen transition, so the
            // entry fades with its screen.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            // Replaces that alpha with a fixed 0.45, so a greyed entry no longer follows the
            // transition fade.
            if (IsGreyedOut)
                color = new Color(color, 0.45f);

            var spriteBatch = screen.ScreenManager.SpriteBatch;
            var font = screen.ScreenManager.Font;

            // Half the line spacing as vertical origin centres the text on position.Y.
            var origin = new Vector2(0f, font.LineSpacing / 2);

            spriteBatch.DrawString(font, text, position, color,
                                   0, origin, pulsate, SpriteEffects.None, 0);
        }

        public virtual int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.Font.LineSpacing;
        }
    }
}
