/*
 * An options screen that pops up over the game and lists one entry per setting (controls, rumble,
 * camera, music, sound effects, graphic mode, display colour, enemy colour) plus an entry that
 * opens the character-binding editor. Each setting is a static label array with a static index;
 * the constructor sets the indices from the current ColorPref and Control values, and
 * SetMenuEntryText builds the visible labels from them. Selecting an entry advances its index,
 * wrapping at the end, refreshes the labels and writes the matching enum into ColorPref or
 * Control. Changes are saved to disk only when the screen's content is unloaded.
 */
namespace rogue 
{ 
    using System; 
    using System.Text;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;

    internal class OptionsMenuScreen_Obsolete : MenuScreen
    {
        #region Fields
        // The menu entries for each menu option
        MenuEntry controlsMenuEntry;
        MenuEntry colorMenuEntry;
        MenuEntry enemyColorMenuEntry;
        MenuEntry cameraTypeMenuEntry;
        MenuEntry musicModeMenuEntry;
        MenuEntry soundModeMenuEntry;
        MenuEntry graphicModeMenuEntry;
        MenuEntry rumbleModeMenuEntry;

        // The arrays of values 
        static string[] controlModes = { "Gamepad", "USB Keyboard", "ChatPad" };
        /// <summary>
        /// The label arrays and their indices are static, so every instance of this screen shares
        /// them. Each index must stay within its array's bounds, because SetMenuEntryText reads all
        /// eight arrays on every refresh.
        /// </summary>
        static int currentControlMode = 0;
        static string[] colorModes = { "Color", "Monochrome" };
        static int currentColorMode = 0;
        static string[] enemyColorModes = { "On", "Off" };
        static int currentEnemyColorMode = 0;
        static string[] cameraTypeModes = { "Tracking", "Locked" };
        static int currentCameraTypeMode = 0;
        static string[] musicModes = { "On", "Off" };
        static int currentMusicMode = 0;
        static string[] soundModes = { "On", "Off" };
        static int currentSoundMode = 0;
        static string[] graphicModes = { "Graphic", "ASCII" };
        static int currentGraphicMode = 0;
        static string[] rumbleModes = { "Full", "Heartbeat", "Damage", "None" };
        static int currentRumbleMode = 0;

        /// <summary>
        /// Environment.TickCount of the last accepted selection, in milliseconds. All setting
        /// handlers share this one timestamp, so a selection on any entry blocks selections on
        /// every other entry for the next selectDelay.
        /// </summary>
        int timesinceSelect = 0;
        /// <summary>
        /// Minimum gap in milliseconds between accepted selections. For example, an accepted select
        /// at 1000 sets the timestamp to 1000; a select at 1100 is ignored because 1100 &lt; 1150;
        /// a select at 1150 is accepted.
        /// </summary>
        int selectDelay = 150;
        #endregion

        /// <summary>
        /// Builds the entries with empty text, syncs the static indices to the stored preferences,
        /// adds the entries in display order, registers button prompts, and only then fills in the
        /// entry labels.
        /// </summary>
        public OptionsMenuScreen_Obsolete() : base("Options")
        {
            // Enabled a transition effect.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Marks the screen as a popup, so the screen beneath it stays visible and Draw only
            // dims it.
            IsPopup = true;

            #region menuentries wiring up
            // Entries start with empty text; SetMenuEntryText at the end of the constructor fills
            // in their labels.
            controlsMenuEntry = new MenuEntry(string.Empty);
            controlsMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(ControlsMenuEntrySelected);
            
            colorMenuEntry = new MenuEntry(string.Empty);
            colorMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(colorMenuEntrySelected);

            cameraTypeMenuEntry = new MenuEntry(string.Empty);
            cameraTypeMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(cameraTypeMenuEntrySelected);
            
            enemyColorMenuEntry = new MenuEntry(string.Empty);
            enemyColorMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(enemyColorMenuEntrySelected);

            musicModeMenuEntry = new MenuEntry(string.Empty);
            musicModeMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(musicModeMenuEntrySelected);

            soundModeMenuEntry = new MenuEntry(string.Empty);
            soundModeMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(soundModeMenuEntrySelected);

            graphicModeMenuEntry = new MenuEntry(string.Empty);
            graphicModeMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(GraphicModeMenuEntrySelected);

            rumbleModeMenuEntry = new MenuEntry(string.Empty);
            rumbleModeMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(rumbleModeMenuEntrySelected);
            #endregion

            #region set values so menuentries reflect current values
            // check if these aren't the default settings and set counter so menuentry would be correct before I wire up the button stuff. 
            if (ColorPref.ColorMode == ColorMode.Monochrome)
            {
                // Index 1 in each two-value array is the non-default value, so only that case
                // needs an assignment here.
                currentColorMode = 1;
            }

            if (ColorPref.EnemyColorMode == EnemyColorMode.Off)
            {
                currentEnemyColorMode = 1;
            }

            if (ColorPref.CameraMoveType == CameraMoveType.Locked)
            {
                currentCameraTypeMode = 1;
            }

            if (ColorPref.MusicMode == MusicMode.Off)
            {
                currentMusicMode = 1;
            }

            if (ColorPref.SoundFXMode == SoundFXMode.Off)
            {
                currentSoundMode = 1;
            }

            if (ColorPref.GraphicMode == GraphicMode.Ascii)
            {
                currentGraphicMode = 1;
            }

            // Maps the stored rumble enum to its position in rumbleModes, for example
            // RumbleMode.Damage to index 2, which labels the entry "Damage".
            switch (ColorPref.RumbleMode)
            {
                case RumbleMode.Full:
                    currentRumbleMode = 0;
                    break;
                case RumbleMode.Heartbeat:
                    currentRumbleMode = 1;
                    break;
                case RumbleMode.Damage:
                    currentRumbleMode = 2;
                    break;
                case RumbleMode.None:
                    currentRumbleMode = 3;
                    break;
            }

            // Maps the stored device to its index in controlModes, whose order is GamePad, USB
            // Keyboard, ChatPad.
            switch (Control.CurrentControllingDevice)
            {
                case ControllingDevice.GamePad:
                    currentControlMode = 0;
                    break;
                case ControllingDevice.USBKeyboard:
                    currentControlMode = 1;
                    break;
                case ControllingDevice.ChatPad:
                    currentControlMode = 2;
                    break;
            }
            #endregion

            #region Add new entries 
            // Add entries to the menu.
            MenuEntries.Add(controlsMenuEntry);
            // The order of these Add calls, not the order the entries were created in, decides the
            // order shown on screen. The controls entry is first and the binding editor is last.
            MenuEntries.Add(rumbleModeMenuEntry);
            MenuEntries.Add(cameraTypeMenuEntry);
            MenuEntries.Add(musicModeMenuEntry);
            MenuEntries.Add(soundModeMenuEntry);
            MenuEntries.Add(graphicModeMenuEntry);
            MenuEntries.Add(colorMenuEntry);
            MenuEntries.Add(enemyColorMenuEntry);
            // no functionality needed for the binding edit as that gets its own screen. 
            MenuEntry editCharBindingsMenuEntry = new MenuEntry("Edit Char Bindings");
            // This entry opens a separate screen and does not cycle a value, so it has no array,
            // index or debounce.
            editCharBindingsMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(
                EditCharBindingsMenuEntrySelected);
            MenuEntries.Add(editCharBindingsMenuEntry);
            #endregion

            #region Add ButtonsPrompts
            // Registers on-screen hints for the thumbstick, B (back) and X (reset). Update is
            // where B and X are acted on.
            ScreenManager.buttonComponent.AddPrompt("leftthumbstick", "Move Up / Down", new Vector2(40, 40), ScreenManager.Font, 
                ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);

            ScreenManager.buttonComponent.AddPrompt("b", "Back", new Vector2(40, 40), ScreenManager.Font,
                ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);

            ScreenManager.buttonComponent.AddPrompt("x", "Reset", new Vector2(40, 40), ScreenManager.Font,
                ButtonPromptsComponent.ButtonPromptPosition.BottomRight);
            #endregion

            // Must run after the index sync above, or the labels would show index values from
            // before that sync.
            SetMenuEntryText();
        }


        // after editing the char bindings we need to save the changes. 
        public override void UnloadContent()
        {
            // Saving runs here so that option changes and any edits made in the binding editor are
            // written out once, when this screen's content is unloaded.
            base.UnloadContent();
            Control.Save();
            ColorPref.Save();
        }

        // Make the MenuEntry work
        void rumbleModeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Debounce: the handler does nothing unless selectDelay milliseconds have passed since
            // the last accepted selection on any entry.
            int curtime = Environment.TickCount;
            if (curtime >= timesinceSelect + selectDelay)
            {
                timesinceSelect = curtime;
                // Advances one step and wraps to the start. For example, index 3 ("None") becomes
                // (3 + 1) % 4 = 0, which is "Full".
                currentRumbleMode = (currentRumbleMode + 1) % rumbleModes.Length;
                SetMenuEntryText();
                // The case numbers follow the order of rumbleModes, so changing the array order
                // means changing these cases to match.
                switch (currentRumbleMode)
                {
                    case 0: ColorPref.RumbleMode = RumbleMode.Full; break;
                    case 1: ColorPref.RumbleMode = RumbleMode.Heartbeat; break;
                    case 2: ColorPref.RumbleMode = RumbleMode.Damage; break;
                    case 3: ColorPref.RumbleMode = RumbleMode.None; break;
                }
            }
        }

        void GraphicModeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            int curtime = Environment.TickCount;
            if (curtime >= timesinceSelect + selectDelay)
            {
                timesinceSelect = curtime;
                // Same cycle-and-apply pattern as the rumble handler. With two values the index
                // alternates between 0 and 1, which toggles between Graphic and ASCII.
                currentGraphicMode = (currentGraphicMode + 1) % graphicModes.Length;
                SetMenuEntryText();
                switch (currentGraphicMode)
                {
                    case 0: ColorPref.GraphicMode = GraphicMode.Graphic; break;
                    case 1: ColorPref.GraphicMode = GraphicMode.Ascii; break;
                }
            }
        }

        void musicModeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            int curtime = Environment.TickCount;
            if (curtime >= timesinceSelect + selectDelay)
            {
                timesinceSelect = curtime;
                // Toggles music between On (0) and Off (1). The new value is only stored in
                // ColorPref here and is saved on UnloadContent.
                currentMusicMode = (currentMusicMode + 1) % musicModes.Length;
                SetMenuEntryText();
                switch (currentMusicMode)
                {
                    case 0: ColorPref.MusicMode = MusicMode.On; break;
                    case 1: ColorPref.MusicMode = MusicMode.Off; break;
                }
            }
        }

        void soundModeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            int curtime = Environment.TickCount;
            if (curtime >= timesinceSelect + selectDelay)
            {
                timesinceSelect = curtime;
                // Toggles sound effects between On (0) and Off (1), using the same shared debounce
                // as the other entries.
                currentSoundMode = (currentSoundMode + 1) % soundModes.Length;
                SetMenuEntryText();
                switch (currentSoundMode)
                {
                    case 0: ColorPref.SoundFXMode = SoundFXMode.On; break;
                    case 1: ColorPref.SoundFXMode = SoundFXMode.Off; break;
                }
            }
        }

        void EditCharBindingsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Opens the binding editor for the player who made the selection. It stacks on top of
            // this screen, which stays in place underneath.
            ScreenManager.AddScreen(new EditCharBindingsScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Fills in the latest values for the options screen menu text.
        /// </summary>
        void SetMenuEntryText()
        {
            // Rebuilds every label from its array and index, not only the one that changed. This
            // keeps the cost of each call fixed and means any handler can call it right after
            // changing its own index.
            rumbleModeMenuEntry.Text = "Rumble: " + rumbleModes[currentRumbleMode];
            graphicModeMenuEntry.Text = "Graphic Mode: " + graphicModes[currentGraphicMode];
            soundModeMenuEntry.Text = "Sound Effects: " + soundModes[currentSoundMode];
            musicModeMenuEntry.Text = "Music: " + musicModes[currentMusicMode];
            cameraTypeMenuEntry.Text = "Camera: " + cameraTypeModes[currentCameraTypeMode];
            enemyColorMenuEntry.Text = "Color Enemies: " + enemyColorModes[currentEnemyColorMode];
            controlsMenuEntry.Text = "Controls: " + controlModes[currentControlMode];
            colorMenuEntry.Text = "Display Mode: " + colorModes[currentColorMode]; ;
        }

        void cameraTypeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            int curtime = Environment.TickCount;
            if (curtime >= timesinceSelect + selectDelay)
            {
                timesinceSelect = curtime;
                currentCameraTypeMode = (currentCameraTypeMode + 1) % cameraTypeModes.Length;
                SetMenuEntryText();
                switch(currentCameraTypeMode)
                {
                    // Index 0 is labelled "Tracking" in cameraTypeModes but is stored as
                    // CameraMoveType.Moving.
                    case 0: ColorPref.CameraMoveType = CameraMoveType.Moving; break;
                    case 1: ColorPref.CameraMoveType = CameraMoveType.Locked; break;
                }
            }
        }

        void colorMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            int curtime = Environment.TickCount;
            if (curtime >= timesinceSelect + selectDelay)
            {
                timesinceSelect = curtime;
                // Toggles the display between Color (0) and Monochrome (1) in ColorPref.
                currentColorMode = (currentColorMode + 1) % colorModes.Length;
                SetMenuEntryText();
                switch (currentColorMode)
                {
                    case 0: ColorPref.ColorMode = ColorMode.Color; break;
                    case 1: ColorPref.ColorMode = ColorMode.Monochrome; break;
                }
            }
        }

        void enemyColorMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            int curtime = Environment.TickCount;
            if (curtime >= timesinceSelect + selectDelay)
            {
                timesinceSelect = curtime;
                // Toggles the enemy colouring between On (0) and Off (1).
                currentEnemyColorMode = (currentEnemyColorMode + 1) % enemyColorModes.Length;
                SetMenuEntryText();
                switch (currentEnemyColorMode)
                {
                    case 0: ColorPref.EnemyColorMode = EnemyColorMode.On; break;
                    case 1: ColorPref.EnemyColorMode = EnemyColorMode.Off; break;
                }
            }
        }

        void ControlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            int curtime = Environment.TickCount;
            if (curtime >= timesinceSelect + selectDelay)
            {
                timesinceSelect = curtime;
                currentControlMode = (currentControlMode + 1) % controlModes.Length;
                SetMenuEntryText();
                // GamePad is the fallback, so index 0 needs no case of its own; indices 1 and 2
                // replace it.
                ControllingDevice dev = ControllingDevice.GamePad;
                switch (currentControlMode)
                {
                    case 1: dev = ControllingDevice.USBKeyboard; break;
                    case 2: dev = ControllingDevice.ChatPad; break;
                }
                Control.CurrentControllingDevice = dev;
                // Key bindings are reset to the defaults right after the device changes, so each
                // device switch replaces the existing bindings.
                Control.SetDefaultKeyBindings();
            }
        }

        private void Reset()
        {
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base menu handles moving between entries and selecting them; this override only
            // adds B to leave the screen and X to call Reset.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            GamePadState currentGamePadState = GamePad.GetState(Control.ControllingPlayer);

            if (Control.Input.buttonhit_B)
            {
                this.ExitScreen();
            }

            if (Control.Input.buttonhit_X)
            {
                Reset();
            }

        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Dims the screen behind this popup less strongly than a full fade, 55 below the
            // transition alpha and clamped at 0. For example, an alpha of 255 gives 200, and an
            // alpha of 40 gives -15, which becomes 0, so there is no dimming early in the
            // transition.
            int newalpha = TransitionAlpha - 55;

            if (newalpha < 0)
                newalpha = 0;

            ScreenManager.FadeBackBufferToBlack(newalpha);

            // The menu is drawn after the fade so that the entries appear over the dimmed
            // background.
            base.Draw(gameTime);
        }
    }
}
