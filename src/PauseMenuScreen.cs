#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
#endregion

namespace rogue
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
	class PauseMenuScreen : MenuScreen
	{
        NetworkSession networkSession;
        bool StartedInTrial;
        bool haveReset;

        List<Button> bPromts;
        bool haveGottenButtonPromts;

        private const bool TakesLongToLoad = false;
        private bool inTutorial;

        private bool waitingforstorage;

        #region Initialization

        public PauseMenuScreen(NetworkSession networkSession, bool InTutorial)
			: base(Resources.Paused)
		{
            this.networkSession = networkSession;
            inTutorial = InTutorial;

            // Remembered so that Update can notice a purchase made while this menu is open and
            // rebuild the menu without the unlock entry.
            StartedInTrial = Guide.IsTrialMode;

            // Flag that there is no need for the game to transition
            // off when the pause menu is on top of it.
            IsPopup = true;

            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry(Resources.ResumeGame);
            MenuEntry ButtonConfig = new MenuEntry("Edit Color Bindings");
            MenuEntry tellafriend = new MenuEntry("Tell a Friend");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry quitGameMenuEntry;

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            tellafriend.Selected += TaF_menuEntrySelected;

            MenuEntry controlsMenuEntry = new MenuEntry("Controls");
            controlsMenuEntry.Selected += controlsMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(controlsMenuEntry);
            MenuEntries.Add(tellafriend);

            // The tutorial gets only Exit (and Unlock in trial); saving, forfeiting and session
            // entries appear only outside it.
            if (!InTutorial)
            {
                if (networkSession == null)
                {
                    // Network session is not created, single player or multi player.
                    
                    quitGameMenuEntry = new MenuEntry("Save and Exit");
                    quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

                    MenuEntries.Add(quitGameMenuEntry);

                    if (Guide.IsTrialMode)
                    {
                        MenuEntry BuyMeMenuEntry = new MenuEntry("Unlock Full Version");
                        BuyMeMenuEntry.Selected += BuyMe;
                        MenuEntries.Add(BuyMeMenuEntry);
                    }

                    MenuEntry QuitWithoutSaveMenuEntry = new MenuEntry("Forfeit Game");
                    QuitWithoutSaveMenuEntry.Selected += QuitWithoutSavingMenuEntrySelected;
                    MenuEntries.Add(QuitWithoutSaveMenuEntry);

                    // Returning here keeps the network session entries below from being added, and
                    // those entries dereference networkSession.
                    return;
                }

                // Network session is created, banner menu or multi player.

                // Add entry if host.
                if (networkSession.IsHost)
                {
                    MenuEntry ReturnToLobbyMenuEntry = new MenuEntry(Resources.ReturnToLobby);
                    ReturnToLobbyMenuEntry.Selected += ReturnToLobbyMenuEntrySelected;
                    MenuEntries.Add(ReturnToLobbyMenuEntry);
                }

                // Add entry .
                string entry = networkSession.IsHost ? Resources.EndSession : Resources.LeaveSession;

                MenuEntry LeaveSessionMenuEntry = new MenuEntry(entry);
                LeaveSessionMenuEntry.Selected += LeaveSessionMenuEntrySelected;
                MenuEntries.Add(LeaveSessionMenuEntry);
            }
            else
            {
                MenuEntry QuitMenuEntry = new MenuEntry("Exit");
                QuitMenuEntry.Selected += QuitGameNoSaveMenuEntry;
                MenuEntries.Add(QuitMenuEntry);

                if (Guide.IsTrialMode)
                {
                    MenuEntry BuyMeMenuEntry = new MenuEntry("Unlock Full Version");
                    BuyMeMenuEntry.Selected += BuyMe;
                    MenuEntries.Add(BuyMeMenuEntry);
                }

            }
		}
        #endregion

        public override void LoadContent()
        {
            base.LoadContent();

            // Snapshot of the prompts shown before this menu, so UnloadContent can put them back
            // when the menu closes.
            bPromts = Button.CopyList(ScreenManager.buttonComponent.buttonList);
        }

        private void AddPrompts()
        {
            ScreenManager.buttonComponent.AddPrompt("leftthumbstick", "Move Up / Down", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            ScreenManager.buttonComponent.AddPrompt("a", "Select", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            
            // Clears this menu's prompts before the saved list is restored, so they do not carry
            // over to the screen underneath.
            ScreenManager.buttonComponent.ReleasePrompts(true);
            ScreenManager.buttonComponent.buttonList = bPromts;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                // Prompts are rebuilt each time the menu regains focus, because a child screen
                // such as Options or a message box may have replaced them.
                if (!haveGottenButtonPromts)
                {
                    ScreenManager.buttonComponent.ReleasePrompts();
                    AddPrompts();
                    haveGottenButtonPromts = true;
                }
            }
            else
            {
                haveGottenButtonPromts = false;
            }

            // Wait until the storage device has been selected.
            // We know it was successful since we check up top.
            // The selector may close before StorageComponent has taken its result (IsRequested).
            if (waitingforstorage && !Guide.IsVisible && StorageComponent.GetStorageState() != StorageDeviceState.IsRequested)
            {
                if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
                {
                    SaveTehGame();
                }

                waitingforstorage = false;
            }

            // Prompt a reset
            if (!haveReset && StartedInTrial && !Guide.IsTrialMode)
            {
                ExitScreen();
                // Passing null as the session means a rebuilt menu always shows the single-player
                // entries, even if this one was opened with a session.
                ScreenManager.AddScreen(new PauseMenuScreen(null, inTutorial), ControllingPlayer);
                haveReset = true;
            }

            // Go back
            if (IsActive && !Guide.IsVisible && Control.Input.buttonhit_B)
            {
                ExitScreen();
            }
        }

        /// <summary>
        /// Event handler for when the Help Menu is selected.
        /// </summary>
        void instructionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new InstructionManualScreen(), e.PlayerIndex);
        }

        void controlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HowToPlayScreen(), e.PlayerIndex);
        }

        void NagScreen(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new BuyMeNagScreen(), e.PlayerIndex);
        }
        void BuyMe(object sender, PlayerIndexEventArgs e)
        {
            BuyMeComponent.BeginPurchase(e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Options Menu is selected.
        /// </summary>
        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(), ControllingPlayer);
        }

        void TaF_menuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            TellAFriend.BeginPrompt(Control.ControllingPlayer, "Check out Dungeon Adventure on the Indie Games channel!");
        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitWithoutSavingMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox =
                    new MessageBoxScreen("Are you sure you want to quit?\n(Adventure will be forfeited!)", true);

            confirmQuitMessageBox.Accepted += ConfirmQuitWithoutSave;
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }
        void ConfirmQuitWithoutSave(object sender, PlayerIndexEventArgs e)
        {
            // These flags are cleared only once the player accepts, so a cancelled forfeit keeps
            // them.
            MainMenuScreen.CheckForSaveOurself = false;
            MainMenuScreen.IsSaveThere = false;
            SaveGameComponent.DELETEGAME();
            

            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(),new MainMenuScreen());
        }

        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox =
                    new MessageBoxScreen("Are you sure you want to quit?\n(all progress will be saved)", true);

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        void QuitGameNoSaveMenuEntry(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to quit?", "Yes", "No");
            // Unlike forfeiting, this exit leaves the saved game and the main menu save flags
            // alone.
            confirmExitMessageBox.Accepted += (object IgnoreMe, PlayerIndexEventArgs args) => LoadingScreen.Load(ScreenManager, false, null, new GameScreen[]
            {
              new BackgroundScreen(), 
              new MainMenuScreen()
            });
            ScreenManager.AddScreen(confirmExitMessageBox, ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Saving needs both a storage device and a signed-in controlling player; either lack
            // gives a prompt instead of a save.
            if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
            {
                if(Control.ControllingPlayer.IsSignedIn())
                    SaveTehGame();
                else
                {
                    MessageBoxScreen store = new MessageBoxScreen("You must be signed in to save your game!", "Sign In", "Cancel");
                    store.Accepted += (IgnoreMe, all) =>
                        {
                            if (!Guide.IsVisible)
                            {
                                // Any exception from the sign-in Guide is swallowed, so a failed
                                // prompt just leaves the player on the message box.
                                try { Guide.ShowSignIn(1, false); }
                                catch { }
                            }
                        };
                    ScreenManager.AddScreen(store,Control.ControllingPlayer);
                }
            }
            else
            {
                MessageBoxScreen store = new MessageBoxScreen("You have not selected a storage device!", "Select storage device", "cancel");
                store.Accepted += (IgnoreMe, all) =>
                    {
                        StorageComponent.BeginStorageDeviceSelection();
                        // Set after starting selection; Update then saves once the Guide closes
                        // with storage ready.
                        waitingforstorage = true;
                    };
                ScreenManager.AddScreen(store, ControllingPlayer);
            }
        }
        void SaveTehGame()
        {
            // The first delegate does the save and the second runs after it, marking a save as
            // present and returning to the main menu.
            ScreenManager.AddScreen(new SaveGameScreen(delegate(object sender, EventArgs e)
            {
                SaveGameComponent.SAVEGAME();
            }, delegate(object sender, EventArgs e)
            {
                MainMenuScreen.IsSaveThere = true;
                MainMenuScreen.CheckForSaveOurself = false;

                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
            }, null, "Save completed!", "An error has occured. Please try saving again.",true,true,"Saving...","Please do not remove\n the storage device"), Control.ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "return to lobby"
        /// message box. This ends the session and returns to the lobby
        /// </summary>
        void ReturnToLobbyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Ending the game is only valid while the session is Playing; in any other state this
            // entry does nothing.
            if (networkSession.SessionState == NetworkSessionState.Playing)
            {
                networkSession.EndGame();
            }
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "leave session" message box.
        /// </summary>
        void LeaveSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            NetworkSessionComponent.LeaveSession(ScreenManager, e.PlayerIndex);
        }

        /// <summary>
        /// Draws the pause menu screen. This darkens down the gameplay screen
        /// that is underneath us, and then chains to the base MenuScreen.Draw.
        /// </summary>
		public override void Draw(GameTime gameTime)
		{
			// Darken down any other screens that were drawn beneath the popup.
			ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            
			base.Draw(gameTime);
		}

    }
}
