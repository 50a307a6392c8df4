using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
    /// <summary>
    /// Base class for screens holding a vertical list of MenuEntry lines under a title. The player
    /// moves the selection up and down and selects with A; B cancels. Input comes from the shared
    /// Control input, like every other screen of the game, so holding the stick repeats at the menu
    /// rate Control sets while a menu is active. Control is updated after the ScreenManager each
    /// frame, so a menu reading InputState instead would act a frame earlier, and the A press that
    /// opens a MessageBoxScreen would then also answer it on the next frame.
    /// </summary>
    internal abstract class MenuScreen : GameScreen
    {
        #region Fields

        readonly List<MenuEntry> menuEntries = new List<MenuEntry>();
        int selectedEntry;
        readonly string menuTitle;

        #endregion

        #region Properties

        /// <summary>
        /// The entries, drawn top to bottom in list order. Subclasses may add, insert or remove
        /// entries at any time; the selection is kept in range.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        /// <summary>
        /// Index into MenuEntries of the highlighted entry.
        /// </summary>
        protected int SelectedEntry
        {
            get { return selectedEntry; }
            set { selectedEntry = value; ClampSelection(); }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a menu with the given title. Menus fade on and off over half a second.
        /// </summary>
        protected MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Moves the selection with up and down (wrapping round), selects the highlighted entry
        /// with A and cancels with B. Does nothing while input is disabled or the menu is empty.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (!IsInputEnabled || menuEntries.Count == 0)
                return;

            ControlInput controlInput = Control.Input;
            PlayerIndex playerIndex = Control.ControllingPlayer;

            // Velocity is in screen coordinates: negative Y is up.
            if (controlInput.Velocity.Y < 0)
            {
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;

                SoundComponent.PlaySound(GameSound.MenuMove);
            }
            else if (controlInput.Velocity.Y > 0)
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;

                SoundComponent.PlaySound(GameSound.MenuMove);
            }

            if (controlInput.buttonhit_A)
            {
                SoundComponent.PlaySound(GameSound.MenuSelection);
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (controlInput.buttonhit_B)
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Called when the player selects an entry; raises that entry's Selected event.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            if (entryIndex >= 0 && entryIndex < menuEntries.Count)
                menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Called when the player cancels the menu; by default the menu exits.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// OnCancel in the shape of a MenuEntry.Selected handler, for entries such as Exit or
        /// Resume that act like cancelling.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Runs the transition and lets every entry update its highlight fade. Only the selected
        /// entry of an active menu is highlighted.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            ClampSelection();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the title centred at the top of the safe area and the entries below it as a
        /// left-aligned column centred on the screen, then the selected entry's tool tip when
        /// EnableToolTips is set. While transitioning, the entries slide in from the left and out
        /// to the right and the title slides up, fading with TransitionAlpha.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Rectangle safeRect = SafeRect;

            ClampSelection();

            // Squared so the slide eases out as the screen settles.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // The column is as wide as the widest entry text.
            float columnWidth = 0;
            foreach (MenuEntry entry in menuEntries)
                columnWidth = Math.Max(columnWidth, font.MeasureString(entry.Text ?? string.Empty).X);

            float entriesHeight = 0;
            foreach (MenuEntry entry in menuEntries)
                entriesHeight += entry.GetHeight(this);

            // The first entry sits two and a half lines under the title, moved up as far as the
            // title allows when a long menu and its tool tip would run past the safe area.
            float toolTipSpace = EnableToolTips ? (ScreenManager.toolTipFont ?? font).LineSpacing * 2 : 0;
            Vector2 titlePosition = new Vector2(safeRect.Center.X, safeRect.Top + font.LineSpacing * 1.5f);
            float firstEntryY = titlePosition.Y + font.LineSpacing * 2.5f;
            float overflow = firstEntryY + entriesHeight + toolTipSpace - safeRect.Bottom;
            if (overflow > 0)
                firstEntryY = Math.Max(titlePosition.Y + font.LineSpacing * 1.25f, firstEntryY - overflow);

            Vector2 position = new Vector2(safeRect.Center.X - columnWidth / 2, firstEntryY);

            float slide = (ScreenState == ScreenState.TransitionOn) ? -256 : 512;
            position.X += transitionOffset * slide;
            titlePosition.Y -= transitionOffset * 100;

            // MenuEntry colours carry the fade in their alpha without premultiplying it.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, position, isSelected, gameTime);

                position.Y += menuEntry.GetHeight(this);
            }

            // Title, scaled up a little and centred on its own middle.
            if (!string.IsNullOrEmpty(menuTitle))
            {
                Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
                Color titleColor = new Color(Color.Yellow, TransitionAlpha);

                spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0,
                                       titleOrigin, 1.25f, SpriteEffects.None, 0);
            }

            if (EnableToolTips && selectedEntry < menuEntries.Count)
                DrawToolTip(spriteBatch, menuEntries[selectedEntry].ToolTip, position.Y, safeRect);

            spriteBatch.End();
        }

        /// <summary>
        /// Draws the tool tip centred under the last entry, with a drop shadow.
        /// </summary>
        void DrawToolTip(SpriteBatch spriteBatch, string toolTip, float top, Rectangle safeRect)
        {
            if (string.IsNullOrEmpty(toolTip))
                return;

            SpriteFont font = ScreenManager.toolTipFont ?? ScreenManager.Font;
            Vector2 size = font.MeasureString(toolTip);
            Vector2 toolTipPosition = new Vector2((int)(safeRect.Center.X - size.X / 2),
                                                  (int)(top + font.LineSpacing / 2));

            spriteBatch.DrawString(font, toolTip, toolTipPosition + Vector2.One,
                                   new Color(Color.Black, TransitionAlpha));
            spriteBatch.DrawString(font, toolTip, toolTipPosition,
                                   new Color(Color.LightGray, TransitionAlpha));
        }

        /// <summary>
        /// Keeps the selection inside the list after entries were added or removed.
        /// </summary>
        void ClampSelection()
        {
            if (selectedEntry >= menuEntries.Count)
                selectedEntry = menuEntries.Count - 1;
            if (selectedEntry < 0)
                selectedEntry = 0;
        }

        #endregion
    }
}
