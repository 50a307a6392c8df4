/*
 * Builds the options menu shown over the main menu. Each row is a MenuItem that owns a MenuEntry
 * in the base screen's list and cycles through a fixed set of labelled choices. Changing a row, by
 * selecting it or by pushing the stick left or right in Update, raises the row's handler with the
 * new index, and the handler writes the matching enum into ColorPref or Control. The constructor
 * reads the current settings back into the rows by fixed index, and Update looks rows up by
 * SelectedEntry, so both rely on the order in which rows are added. Any change sets a flag, so
 * leaving through Exit pushes a save screen before closing. Picking a new storage device is
 * followed up in Update by asking the main menu to check for saves again.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
#endregion

namespace rogue
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {
        #region Private Class
        /// <summary>
        /// Private class to hold text and tooltip pairs
        /// </summary>
        class MenuText
        {
            #region Variables
            /// <summary>
            /// Label appended to the row name in the entry text, for example "Full" for the rumble
            /// row.
            /// </summary>
            public string Name;
            /// <summary>
            /// Shown as the entry's tooltip while this choice is the current one.
            /// </summary>
            public string ToolTip;
            #endregion

            #region Constructor
            public MenuText(string name, string tooltip)
            {
                Name = name;
                ToolTip = tooltip;
            }
            #endregion
        }

        /// <summary>
        /// Private class to hold menu items
        /// </summary>
        class MenuItem
        {
            /// <summary>
            /// Minimum gap between two accepted value changes on the same row, 200 ms. Both
            /// OnChange and the stick handling in the screen's Update compare against it.
            /// </summary>
            public static TimeSpan MenuChangeDelay = TimeSpan.FromSeconds(.2);

            /// <summary>
            /// The entry this row drives. It is appended to the shared list in the constructor, so
            /// its position there follows the order in which rows are built.
            /// </summary>
            public MenuEntry menuEntry;

            public string Name;
            /// <summary>
            /// Choices in display order. The index into this array is the value passed to
            /// VariableLink, so each handler maps 0, 1, 2 and so on to enum values in this same
            /// order.
            /// </summary>
            public MenuText[] items;
            /// <summary>
            /// Index of the shown choice. CheckBounds wraps it back into range before any handler
            /// sees it.
            /// </summary>
            public int curItem;

            /// <summary>
            /// Raised with curItem whenever the choice changes through UpdateEntry. It is not
            /// raised by UpdateEntryWithoutTriggering or by the constructor.
            /// </summary>
            public event EventHandler<IntegerEventArgs> VariableLink;
            /// <summary>
            /// Shared by every MenuItem and set by Init. The constructor adds to it, so Init must
            /// run before the first row is built, and each later Init points new rows at that
            /// screen's list.
            /// </summary>
            private static IList<MenuEntry> menuEntries;

            /// <summary>
            /// Tick count of the last accepted change, starting at construction. A press within 200
            /// ms of that is accepted only if A was not already held in the previous input.
            /// </summary>
            private int lastMenuChange = Environment.TickCount;

            /// <summary>
            /// Exposed so the screen's stick handling shares this row's delay timer with selection
            /// by A.
            /// </summary>
            public int LastMenuChange
            {
                get { return lastMenuChange; }
                set { lastMenuChange = value; }
            }

            #region Constructors

            /// <summary>
            /// Must be called with the list of the screen that will show the rows, before any
            /// MenuItem is constructed.
            /// </summary>
            public static void Init(IList<MenuEntry> entries)
            {
                menuEntries = entries;
            }

            /// <summary>
            /// Each inner array needs at least two strings, label then tooltip. There must also be
            /// at least one inner array, because UpdateText reads items[0] at the end of the
            /// constructor.
            /// </summary>
            public MenuItem(string Name, EventHandler<IntegerEventArgs> OnChangeHandler, params string[][] items)
            {
                this.Name = Name;

                VariableLink += OnChangeHandler;

                // Created with empty text; UpdateText fills in the label and tooltip at the end of
                // the constructor.
                menuEntry = new MenuEntry(string.Empty);
                // Selecting the entry advances to the next choice through OnChange.
                menuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(OnChange);

                menuEntries.Add(menuEntry);

                List<MenuText> temp = new List<MenuText>();
                MenuText menutext;
                foreach (string[] text in items)
                {
                    menutext = new MenuText(text[0], text[1]);
                    temp.Add(menutext);
                }
                this.items = temp.ToArray();

                curItem = 0;

                // Only the label is refreshed here, so building a row neither calls its handler
                // nor overwrites a stored setting.
                UpdateText();
            }
            #endregion

            #region Events

            /// <summary>
            /// Advances one step, wrapping through the modulus. A one-choice row stays at 0 but
            /// still raises VariableLink, which is how the action rows run their handlers.
            /// </summary>
            void OnChange(object sender, EventArgs e)
            {
                // A fresh press always counts, while a held A repeats at the delay. For example,
                // with the last change at 1000, a held A at 1150 is ignored and one at 1200 is
                // accepted.
                if (Environment.TickCount >= lastMenuChange + MenuChangeDelay.TotalMilliseconds ||
                    !Control.LastInput.buttonhit_A)
                {
                    lastMenuChange = Environment.TickCount;
                    curItem = (curItem + 1) % items.Length;
                    UpdateEntry();
                }
            }
            #endregion

            /// <summary>
            /// Also raises the handler, so the chosen value is written back to the setting it came
            /// from.
            /// </summary>
            public void SetCurrentSelection(int select)
            {
                curItem = select;
                UpdateEntry();
            }

            /// <summary>
            /// The order of steps matters: bounds are corrected before the handler sees curItem,
            /// and the label is refreshed afterwards.
            /// </summary>
            public void UpdateEntry()
            {
                CheckBounds();
                VariableLink(this, new IntegerEventArgs(curItem));
                UpdateText();
            }

            /// <summary>
            /// Used when the setting has already been written some other way, as in Reset and at
            /// the end of the screen's constructor.
            /// </summary>
            public void UpdateEntryWithoutTriggering()
            {
                CheckBounds();
                UpdateText();
            }

            /// <summary>
            /// Wraps rather than clamps. The left step in the screen's Update computes (curItem -
            /// 1) % length, which stays negative in C#. With four choices, 0 gives -1, and this
            /// turns it into 3.
            /// </summary>
            private void CheckBounds()
            {
                if (curItem < 0)
                    curItem = items.Length - 1;
                if (curItem > items.Length - 1)
                    curItem = 0;
            }

            private void UpdateText()
            {
                // The entry reads as the row name, a space, then the label. The action rows have
                // empty labels, so only their name shows.
                menuEntry.Text = Name + " " + items[curItem].Name;
                menuEntry.ToolTip = items[curItem].ToolTip;
            }

        }
        #endregion

        #region Variables

        /// <summary>
        /// Rows in display order. Update looks rows up by SelectedEntry, so it relies on row i
        /// being the i-th menu entry.
        /// </summary>
        List<MenuItem> menuItems = new List<MenuItem>();
        /// <summary>
        /// Set when storage selection starts, and cleared in Update once the guide has closed.
        /// </summary>
        private bool WaitingForStorage = false;
        /// <summary>
        /// Millisecs value taken when storage selection started; Update waits until more than 50 ms
        /// have passed since then.
        /// </summary>
        private int TimeSinceAskedForStorage = 0;
        /// <summary>
        /// Set by any value change, reset or A press on a value row. Exit uses it to decide whether
        /// a save screen is shown.
        /// </summary>
        private bool changedOptions = false;

        #endregion

        #region Constructors

        public OptionsMenuScreen() : base("Options")
        {
            EnableToolTips = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Must come before the rows below, because each row adds its entry to this screen's
            // MenuEntries as it is built.
            MenuItem.Init(MenuEntries);

            // Row 0. These indices are fixed: the restore code below and the exclusion of rows 10
            // and 11 in Update both depend on this order.
            menuItems.Add(new MenuItem("Controls: ", ControlsVariable,
                    new string[][] { new string[] {"GamePad", "Use the GamePad for control" },
                                     new string[] {"USB Keyboard", "Hook up a USB keyboard and use the numpad to move" },
                                     new string[] {"ChatPad", "Use the ChatPad keys to move" }}));

            // Row 1. Its label order must match the cases in RumbleVariable and in the restore
            // switch.
            menuItems.Add(new MenuItem("Rumble: ", RumbleVariable,
                    new string[][] { new string[] {"Full", "Controller rumbles for Heartbeat and Damage (recommended)" },
                                     new string[] {"Heartbeat", "Controller only rumbles when you are low on health" },
                                     new string[] {"Damage", "Controller only rumbles when you take damage" },
                                     new string[] {"None", "No rumble"}}));

            // Row 2. "Tracking" is choice 0 and maps to CameraMoveType.Moving.
            menuItems.Add(new MenuItem("Camera: ", CameraVariable,
                    new string[][] { new string[] {"Tracking", "The camera smoothly follows you" },
                                     new string[] {"Locked", "The camera is always centered on you"}}));

            menuItems.Add(new MenuItem("Music: ", MusicVariable,
                new string[][] {    new string[] {"On", "Play music during gameplay and menus" },
                                    new string[] {"Off", "Turn off all music"}}));

            menuItems.Add(new MenuItem("Sound Effects: ", SoundVariable,
                new string[][] {    new string[] {"On", "Use menu sound effects and game sound effects" },
                                    new string[] {"Off", "Turn off all sound effects"}}));

            menuItems.Add(new MenuItem("Tiles: ", GraphicVariable,
                new string[][] {    new string[] {"Graphic", "Use Graphical tileset" },
                                    new string[] {"ASCII", "Use ASCII tileset" }}));

            menuItems.Add(new MenuItem("Color: ", ColorVariable,
                new string[][] {   new string[] {"Full", "All graphics are displayed in full color"},
                                   new string[] {"Monochrome", "All graphics are displayed in black and white"}}));
            
            menuItems.Add(new MenuItem("Color Enemies: ", EnemyColorVariable,
                new string[][] {   new string[] {"On", "Enemies change color with their health"},
                                   new string[] {"Off", "Enemies are always the same color"}}));

            menuItems.Add(new MenuItem("Vignette: ", VignetteVariable,
                new string[][] {   new string[] {"On", "Screen flashes when you take damage"},
                                   new string[] {"Off", "No vignette"} }));

            menuItems.Add(new MenuItem("Text: ", TextVariable,
                new string[][] {   new string[] {"Clear", "Use a clearer font - recommended for SDTV users" },
                                   new string[] {"Retro", "Use low bit ASCII font as default"} }));

            // Rows 10 and 11 each have one choice with an empty label. Selecting either raises its
            // handler without changing a value, and Update skips both for left and right.
            menuItems.Add(new MenuItem("Edit Char Bindings", new EventHandler<IntegerEventArgs>(EditCharBindingsMenuEntrySelected),
                new string[][] {  new string[] {"", "Change which tiles are used for what objects"}}));

            menuItems.Add(new MenuItem("Change storage device", new EventHandler<IntegerEventArgs>(ChangeStorageDevice),
                new string[][] { new string[] {"", "Select a different storage device to use"}}));


            // Restores the current settings by row index. Each SetCurrentSelection also raises the
            // row's handler, which writes the same value back.
            if (ColorPref.ColorMode == ColorMode.Monochrome)
            {
                menuItems[6].SetCurrentSelection(1);
            }
            if (ColorPref.EnemyColorMode == EnemyColorMode.Off)
            {
                menuItems[7].SetCurrentSelection(1);
            }
            if (ColorPref.CameraMoveType == CameraMoveType.Locked)
            {
                menuItems[2].SetCurrentSelection(1);
            }
            if (ColorPref.MusicMode == MusicMode.Off)
            {
                menuItems[3].SetCurrentSelection(1);
            }
            if (ColorPref.SoundFXMode == SoundFXMode.Off)
            {
                menuItems[4].SetCurrentSelection(1);
            }
            if (ColorPref.GraphicMode == GraphicMode.Ascii)
            {
                menuItems[5].SetCurrentSelection(1);
            }
            // Only the non-default case is set, since every row starts at choice 0.
            switch (ColorPref.Vignette)
            {
                case Vignette.Off:
                    menuItems[8].SetCurrentSelection(1);
                    break;
            }
            switch (ColorPref.MessageDisplayFont)
            {
                case MessageDisplayFont.Retro:
                    menuItems[9].SetCurrentSelection(1);
                    break;
            }
            switch (ColorPref.RumbleMode)
            {
                case RumbleMode.Full:
                    menuItems[1].SetCurrentSelection(0);
                    break;
                case RumbleMode.Heartbeat:
                    menuItems[1].SetCurrentSelection(1);
                    break;
                case RumbleMode.Damage:
                    menuItems[1].SetCurrentSelection(2);
                    break;
                case RumbleMode.None:
                    menuItems[1].SetCurrentSelection(3);
                    break;
                default:
                    break;
            }

            // Restoring the controls row raises ControlsVariable, which assigns the device again
            // and calls Control.SetDefaultKeyBindings.
            switch (Control.CurrentControllingDevice)
            {
                case ControllingDevice.GamePad:
                    menuItems[0].SetCurrentSelection(0);
                    break;
                case ControllingDevice.USBKeyboard:
                    menuItems[0].SetCurrentSelection(1);
                    break;
                case ControllingDevice.ChatPad:
                    menuItems[0].SetCurrentSelection(2);
                    break;
                default:
                    break;
            }

            // Refreshes every label without raising any handler.
            foreach (MenuItem item in menuItems)
            {
                item.UpdateEntryWithoutTriggering();
            }
        }
        #endregion

        public override void LoadContent()
        {
            base.LoadContent();
        }

        #region Menu Value Change Methods

        /// <summary>
        /// Value 0 is the "Clear" choice and maps to Readable.
        /// </summary>
        private void TextVariable(object sender, IntegerEventArgs e)
        {
            switch (e.Value)
            {
                case 0:
                    ColorPref.MessageDisplayFont = MessageDisplayFont.Readable;
                    break;
                case 1:
                    ColorPref.MessageDisplayFont = MessageDisplayFont.Retro;
                    break;
            }
            // The font refresh runs for any value, including one that matched no case.
            Player.UpdateFont();
            MessageDisplayComponent.UpdateFont();
        }

        /// <summary>
        /// Values other than 0 or 1 leave the setting unchanged; the same holds for the other
        /// two-choice handlers below.
        /// </summary>
        private void VignetteVariable(object sender, IntegerEventArgs e)
        {

            switch (e.Value)
            {
                case 0:
                    {
                        ColorPref.Vignette = Vignette.On;
                        break;
                    }
                case 1:
                    {
                        ColorPref.Vignette = Vignette.Off;
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps 0 to Yes and 1 to No; any other value leaves the setting as it is.
        /// </summary>
        private void AvatarUseVariable(object sender, IntegerEventArgs e)
        {
            switch (e.Value)
            {
                case 0:
                    {
                        ColorPref.UseAvatarPicture = UseAvatarPicture.Yes;
                        break;
                    }
                case 1:
                    {
                        ColorPref.UseAvatarPicture = UseAvatarPicture.No;
                        break;
                    }
            }
        }

        /// <summary>
        /// Any value other than 1 or 2 falls back to GamePad, so 0 and out-of-range values both
        /// select it.
        /// </summary>
        private void ControlsVariable(object sender, IntegerEventArgs e)
        {
            ControllingDevice cd = ControllingDevice.GamePad;
            switch (e.Value)
            {
                case 1:
                    {
                        cd = ControllingDevice.USBKeyboard;
                        break;
                    }
                case 2:
                    {
                        cd = ControllingDevice.ChatPad;
                        break;
                    }
            }

            Control.CurrentControllingDevice = cd;
            // Runs on every call, including when the same device is chosen again.
            Control.SetDefaultKeyBindings();
            return;
        }

        /// <summary>
        /// Case order follows the row's labels: Full, Heartbeat, Damage, None.
        /// </summary>
        private void RumbleVariable( object sender, IntegerEventArgs e)
        {
            switch (e.Value)
            {
                case 0:
                    {
                        ColorPref.RumbleMode = RumbleMode.Full;
                        break;
                    }
                case 1:
                    {
                        ColorPref.RumbleMode = RumbleMode.Heartbeat;
                        break;
                    }
                case 2:
                    {
                        ColorPref.RumbleMode = RumbleMode.Damage;
                        break;
                    }
                case 3:
                    {
                        ColorPref.RumbleMode = RumbleMode.None;
                        break;
                    }
            }
        }

        private void GraphicVariable(object sender, IntegerEventArgs e)
        {
            switch (e.Value)
            {
                case 0:
                    {
                        ColorPref.GraphicMode = GraphicMode.Graphic;
                        break;
                    }
                case 1:
                    {
                        ColorPref.GraphicMode = GraphicMode.Ascii;
                        break;
                    }
            }
        }

        private void MusicVariable(object sender, IntegerEventArgs e)
        {
            switch (e.Value)
            {
                case 0:
                    {
                        ColorPref.MusicMode = MusicMode.On;
                        break;
                    }
                case 1:
                    {
                        ColorPref.MusicMode = MusicMode.Off;
                        break;
                    }
            }
        }

        private void SoundVariable(object sender, IntegerEventArgs e)
        {
            switch (e.Value)
            {
                case 0:
                    {
                        ColorPref.SoundFXMode = SoundFXMode.On;
                        break;
                    }
                case 1:
                    {
                        ColorPref.SoundFXMode = SoundFXMode.Off;
                        break;
                    }
            }
        }

        private void CameraVariable(object sender, IntegerEventArgs e)
        {
            switch (e.Value)
            {
                case 0:
                    {
                        ColorPref.CameraMoveType = CameraMoveType.Moving;
                        break;
                    }
                case 1:
                    {
                        ColorPref.CameraMoveType = CameraMoveType.Locked;
                        break;
                    }
            }
        }

        private void ColorVariable(object sender, IntegerEventArgs e)
        {
            switch (e.Value)
            {
                case 0:
                    {
                        ColorPref.ColorMode = ColorMode.Color;
                        break;
                    }
                case 1:
                    {
                        ColorPref.ColorMode = ColorMode.Monochrome;
                        break;
                    }
            }
        }

        private void EnemyColorVariable(object sender, IntegerEventArgs e)
        {
            switch (e.Value)
            {
                case 0:
                    {
                        ColorPref.EnemyColorMode = EnemyColorMode.On;
                        break;
                    }
                case 1:
                    {
                        ColorPref.EnemyColorMode = EnemyColorMode.Off;
                        break;
                    }
            }
        }

        /// <summary>
        /// Prompts are released first so the next screen starts with none. Update adds this
        /// screen's prompts again once it is active and no prompts are shown.
        /// </summary>
        private void EditCharBindingsMenuEntrySelected(object sender, IntegerEventArgs e)
        {
            ScreenManager.buttonComponent.ReleasePrompts();       
            ScreenManager.AddScreen(new EditCharBindingsScreen(), Control.ControllingPlayer);
        }

        /// <summary>
        /// Only records the start time and raises WaitingForStorage. Update finishes the follow-up
        /// after the guide has closed.
        /// </summary>
        private void ChangeStorageDevice(object sender, IntegerEventArgs e)
        {
            WaitingForStorage = true;
            TimeSinceAskedForStorage = Millisecs;
            StorageComponent.BeginStorageDeviceSelection();
        }
        #endregion
        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        #region Handle Input

        /// <summary>
        /// Added whenever this screen is active and no prompts exist, so they come back after a
        /// child screen releases them.
        /// </summary>
        private void AddButtonPrompts()
        {
            ScreenManager.buttonComponent.AddPrompt("leftthumbstick", "Move Up / Down", new Vector2(40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            ScreenManager.buttonComponent.AddPrompt("b", "Back", new Vector2(40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            ScreenManager.buttonComponent.AddPrompt("x", "Reset", new Vector2(40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomRight);
        }

        /// <summary>
        /// Calls each value handler directly with 0, then zeroes every row and refreshes its label
        /// without triggering, so each handler runs once. The two action handlers are not called,
        /// so Reset never opens a screen or starts storage selection.
        /// </summary>
        private void Reset()
        {
            ColorVariable(null, new IntegerEventArgs(0));
            EnemyColorVariable(null, new IntegerEventArgs(0));
            CameraVariable(null, new IntegerEventArgs(0));
            MusicVariable(null, new IntegerEventArgs(0));
            SoundVariable(null, new IntegerEventArgs(0));
            GraphicVariable(null, new IntegerEventArgs(0));
            RumbleVariable(null, new IntegerEventArgs(0));
            ControlsVariable(null, new IntegerEventArgs(0));
            VignetteVariable(null, new IntegerEventArgs(0));
            TextVariable(null, new IntegerEventArgs(0));
            foreach (MenuItem item in menuItems)
            {
                item.curItem = 0;
                item.UpdateEntryWithoutTriggering();
            }
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive && ScreenManager.buttonComponent.NumPrompts == 0)
            {
                AddButtonPrompts();
            }
            // The storage follow-up waits until the guide is hidden and more than 50 ms have
            // passed since selection began.
            if (IsActive && !Guide.IsVisible)
            {
                if (WaitingForStorage && Millisecs > TimeSinceAskedForStorage + 50)
                {
                    WaitingForStorage = false;

                    // Only the first MainMenuScreen found is reset. Its check state is cleared so
                    // it looks for saves again on the newly chosen device.
                    foreach (GameScreen screen in ScreenManager.GetScreens())
                    {
                        if (screen is MainMenuScreen)
                        {
                            MainMenuScreen main = screen as MainMenuScreen;
                            main.HaveCheckedOnce = false;
                            main.TimeSinceSaveCheck = Environment.TickCount;
                            MainMenuScreen.CheckForSaveOurself = true;
                            break;
                        }
                    }
                }
            }


            if (IsActive)
            {
                // Rows 10 and 11 are action rows. Left and right, and marking an A press as a
                // change, apply only to the other rows.
                if (SelectedEntry != 10 && SelectedEntry != 11)
                {
                    // Right steps forward and wraps through the modulus. A fresh push acts at
                    // once, because the previous input was not pointing right; while held, it
                    // repeats only after more than 200 ms. For example, holding from tick 5000
                    // changes at 5000 and next after 5200.
                    if (Control.Input.Velocity.X > 0)
                    {
                        if (Environment.TickCount > menuItems[SelectedEntry].LastMenuChange + MenuItem.MenuChangeDelay.TotalMilliseconds ||
                            Control.LastInput.Velocity.X <= 0)
                        {
                            menuItems[SelectedEntry].LastMenuChange = Environment.TickCount;
                            menuItems[SelectedEntry].curItem = (menuItems[SelectedEntry].curItem + 1) %
                                (menuItems[SelectedEntry].items.Length);

                            menuItems[SelectedEntry].UpdateEntry();
                            SoundComponent.PlaySound(GameSound.MenuSelection);
                            changedOptions = true;
                        }
                    }
                    // Left steps back. The negative remainder at choice 0 is wrapped to the last
                    // choice by CheckBounds inside UpdateEntry.
                    if (Control.Input.Velocity.X < 0)
                    {
                        if (Environment.TickCount > menuItems[SelectedEntry].LastMenuChange + MenuItem.MenuChangeDelay.TotalMilliseconds ||
                            Control.LastInput.Velocity.X >= 0)
                        {
                            menuItems[SelectedEntry].LastMenuChange = Environment.TickCount;
                            menuItems[SelectedEntry].curItem = (menuItems[SelectedEntry].curItem - 1) %
                                (menuItems[SelectedEntry].items.Length);

                            menuItems[SelectedEntry].UpdateEntry();
                            SoundComponent.PlaySound(GameSound.MenuSelection);
                            changedOptions = true;
                        }
                    }
                    // A already cycles the row through the entry's Selected event. This only
                    // records the change, ignoring presses in the first 50 ms after the screen
                    // started.
                    if (Control.Input.buttonhit_A && Millisecs > TimeSinceStart + 50)
                    {
                        changedOptions = true;
                        
                    }
                }

                // X resets every row no matter which row is selected, including the action rows.
                if (Control.Input.buttonhit_X)
                {
                    Reset();
                    changedOptions = true;
                }
            }
        }

        /// <summary>
        /// With changes, pushes a save screen: the first delegate saves both Control and ColorPref,
        /// and the second releases the prompts and closes this screen. Without changes, it closes
        /// at once and nothing is saved.
        /// </summary>
        private void Exit()
        {
            if (changedOptions)
            {
                ScreenManager.AddScreen(new SaveGameScreen(
                    delegate(object sender, EventArgs ee)
                    {
                        Control.Save();
                        ColorPref.Save();
                    },
                    delegate(object sender, EventArgs e)
                    {
                        ScreenManager.buttonComponent.ReleasePrompts();
                        ExitScreen(); 
                    },
                    null,
                    "Save completed!",
                    "An error has occured. Please try saving again.",
                    false,
                    false,
                    "Saving...",
                    "Please do not remove\n the storage device"),
                        Control.ControllingPlayer);
            }
            else
            {
                ScreenManager.buttonComponent.ReleasePrompts();
                ExitScreen();
            }
        }

        /// <summary>
        /// B leaves through Exit, so the options are saved once before the screen closes.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            Exit();
        }


        #endregion
        
        #region Draw

        /// <summary>
        /// Darkens the screens below by 55 less than the transition alpha, floored at 0. When
        /// TransitionAlpha is 255 the fade is 200, so the menu behind stays faintly visible. Below
        /// 55 there is no fade at all.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            int xalpha = TransitionAlpha - 55;
            if (xalpha < 0)
                xalpha = 0;            
            ScreenManager.FadeBackBufferToBlack(xalpha);
            base.Draw(gameTime);
        }

        #endregion

    }
}
