/*
 * Builds the main menu, with an entry list that depends on trial mode, and sends each entry to a
 * screen, a loading sequence or a prompt. LoadContent keeps a single GameplayScreen running behind
 * the menu. While active, Update closes other screens and shows a pending load-error message.
 * After 15 idle seconds it hands off to that gameplay screen as a full-screen demo, and it
 * rebuilds the menu if a trial is bought. It also triggers a save-game check through UpdateSave,
 * and the check's result goes to UpdateSaveGame, which inserts or removes a "Continue" entry at
 * index 0. The static IsSaveThere and CheckForSaveOurself carry that result to later menu
 * instances, so only the first one checks storage.
 */
namespace rogue
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Net;

    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    internal class MainMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Static and shared by all instances: the last known save-game result, used by UpdateSave
        /// in place of a storage check once CheckForSaveOurself is false.
        /// </summary>
        public static bool IsSaveThere = false;
        /// <summary>
        /// Starts true so the first menu checks storage itself; UpdateSaveGame sets it to false
        /// after any result is applied.
        /// </summary>
        public static bool CheckForSaveOurself = true;
        /// <summary>
        /// True while the Continue entry sits at index 0; UpdateSaveGame reads it so the entry is
        /// never inserted twice, and a removal never takes out a different entry.
        /// </summary>
        bool HaveContinue;

        /// <summary>
        /// Trial state at construction; Update compares it with the live Guide.IsTrialMode to
        /// detect a purchase made while the menu is open.
        /// </summary>
        bool startedInTrial;
        /// <summary>
        /// Set to true by CreateTheContinueMenuEntry; while true, starting a new game first asks
        /// the player to confirm losing the saved adventure.
        /// </summary>
        bool cancontinue;
        bool ShowErrorLoadingMessage;
        bool loadMassiveContents;
        /// <summary>
        /// Tick count of the last storage check; it starts at 0, so the one-second wait in Update
        /// is already over on the first frames.
        /// </summary>
        public int TimeSinceSaveCheck;
        public bool HaveCheckedOnce;
        bool haverefreshed;
        bool loaded;
        #endregion

        #region Constructors

        /// <summary>
        /// The argument isn't read; choosing this overload is what arranges for the load-error
        /// message box to show once the menu is active.
        /// </summary>
        public MainMenuScreen(bool WeExperiencedAnErrorLoadingTheGame)
            : this()
        {
            ShowErrorLoadingMessage = true;
        }

        /// <summary>
        /// Neither argument is read; this overload differs from the plain constructor only by
        /// setting loadMassiveContents.
        /// </summary>
        public MainMenuScreen(bool LoadOurContent4UsPlox, bool RandomVar2DifferentiateRselvesWoo)
            : this()
        {
            loadMassiveContents = true;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenuScreen()
            : base("Dungeon Adventure")
        {
            // Update starts a save check only after this much time has passed since
            // TimeSinceSaveCheck.
            TimeBetweenSaveChecks = TimeSpan.FromSeconds(1);
			SoundComponent.IsInGame = false;
			SoundComponent.StartMusic (GameMusic.Menu);
            // Enable tool tips.
            EnableToolTips = true;

            startedInTrial = (Guide.IsTrialMode);

            // Create our menu entries.
            MenuEntry playGameMenuEntry = new MenuEntry("Begin your Adventure", "Start a new game");
            MenuEntry HighscoreMenuEntry = new MenuEntry("Top Adventurers", "See who the best Adventurers are on the Global Scoreboard");
            MenuEntry controlsMenuEntry = new MenuEntry("Controls", "What button was that again?");
            MenuEntry InstructionMenuEntry = new MenuEntry("Manual", "Dust off the old manual and learn how to play the game");
            MenuEntry tutorialGameMenuEntry = new MenuEntry("Tutorial", "Learn basic Dungeon Adventuring skills");
            MenuEntry optionsMenuEntry = new MenuEntry("Options", "Tweak lots of stuff");
            MenuEntry awardsMenuItem = new MenuEntry("Awardments", "See what Awardments you have left to unlock");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits", "See who made the game");
            MenuEntry LiveGameMenuEntry = new MenuEntry(Resources.PlayerMatch);
            MenuEntry SystemLinkGameMenuEntry = new MenuEntry(Resources.SystemLink);
            MenuEntry tellAFriend_MenuEntry = new MenuEntry("Tell a Friend", "Tell your friends about Dungeon Adventure");
            MenuEntry advScreenMenuEntry = new MenuEntry("More games", "More great games!");
            MenuEntry exitMenuEntry = new MenuEntry(Resources.Exit, "Exit Dungeon Adventure");

            // Hook up menu event handlers.
            playGameMenuEntry.Selected += SinglePlayerMenuEntrySelected;
            creditsMenuEntry.Selected += creditsMenuEntrySelected;
            LiveGameMenuEntry.Selected += LiveMenuEntrySelected;
            SystemLinkGameMenuEntry.Selected += SystemLinkMenuEntrySelected;
            HighscoreMenuEntry.Selected += HighscoreMenuEntrySelected;
            controlsMenuEntry.Selected += controlsMenuEntrySelected;
            tellAFriend_MenuEntry.Selected += TaF_menuEntrySelected;
            exitMenuEntry.Selected += OnCancel;
            advScreenMenuEntry.Selected += advScreenMenuEntrySelected;
            InstructionMenuEntry.Selected += InstructionsMenuEntrySelected;
            awardsMenuItem.Selected += awardsMenuEntrySelected;
            optionsMenuEntry.Selected += optionsMenuEntrySelected;
            tutorialGameMenuEntry.Selected += tutorialMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(controlsMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(tutorialGameMenuEntry);

            // Full version order: Begin, Controls, Options, Tutorial, Top Adventurers, Awardments,
            // Tell a Friend, Credits, More games, Exit. A trial inserts "Unlock Full Version"
            // after Awardments.
            if (!Guide.IsTrialMode) {
            MenuEntries.Add(HighscoreMenuEntry);
            MenuEntries.Add(awardsMenuItem);
            }
            else {
                // A fresh entry is needed because the earlier HighscoreMenuEntry already has
                // HighscoreMenuEntrySelected attached, and reusing it would open both the scores
                // and the nag screen; the awards entry below is replaced for the same reason.
                HighscoreMenuEntry = new MenuEntry("Top Adventurers", "See who the best Adventurers are on the Global Scoreboard");
                HighscoreMenuEntry.IsGreyedOut = true;
                HighscoreMenuEntry.Selected +=NagScreen;
                MenuEntries.Add(HighscoreMenuEntry);

                awardsMenuItem = new MenuEntry("Awardments", "See what Awardments you have left to unlock");
                awardsMenuItem.IsGreyedOut = true;
                awardsMenuItem.Selected +=NagScreen;
                MenuEntries.Add(awardsMenuItem);

                // show achievements, highscore
                MenuEntry BuyMeEntry = new MenuEntry("Unlock Full Version","Buy the full version!");
                BuyMeEntry.Selected +=BuyMe;
                MenuEntries.Add(BuyMeEntry);
            }
            MenuEntries.Add(tellAFriend_MenuEntry);

                MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(advScreenMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        TimeSpan TimeBetweenSaveChecks;

        /// <summary>
        /// Marks that a save exists and builds the Continue entry; in trial mode, selecting it
        /// opens the nag screen instead of loading the save.
        /// </summary>
        MenuEntry CreateTheContinueMenuEntry()
        {
            cancontinue = true;
            MenuEntry continueGameMenuEntry = new MenuEntry("Continue your Adventure", "Continue an adventure you had previously started");
            if (!Guide.IsTrialMode) {
                continueGameMenuEntry.Selected += continueMenuEntrySelected;
            } else {
                continueGameMenuEntry.Selected += NagScreen;
            }
            return continueGameMenuEntry;
        }

        #endregion


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        private void tutorialMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
			GameplayScreen.Kill ();
			ScreenManager.buttonComponent.ReleasePrompts();
            LoadingScreen.Load(ScreenManager, true, Control.ControllingPlayer, new GameplayScreen(null, false, true));
        }

        private void advScreenMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.buttonComponent.ReleasePrompts();
            this.ScreenManager.AddScreen(new AdvertisingScreen(), null);
        }

        private void optionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.buttonComponent.ReleasePrompts();
            this.ScreenManager.AddScreen(new OptionsMenuScreen(), null);
        }

        private void awardsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.buttonComponent.ReleasePrompts();
            AwardComponent.ShowAwardsScreen(ScreenManager);
        }

        private void InstructionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
           
            this.ScreenManager.AddScreen(new InstructionManualScreen(), null);
        }

        /// <summary>
        /// Reloads a BackgroundScreen and a new MainMenuScreen through the loading screen, so the
        /// entry list is rebuilt for the current trial state; the new menu reuses the static save
        /// result.
        /// </summary>
        void RefreshMainMenu(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(this.ScreenManager, false, ControllingPlayer, new BackgroundScreen(), new MainMenuScreen());
        }

        /// <summary>
        /// If the player buys from the nag screen, OnPurchase runs RefreshMainMenu so the greyed
        /// entries are replaced by working ones.
        /// </summary>
        private void NagScreen(object sender, PlayerIndexEventArgs e)
        {
            BuyMeNagScreen nagScreen = new BuyMeNagScreen();
            nagScreen.OnPurchase += this.RefreshMainMenu;
            this.ScreenManager.AddScreen(nagScreen, e.PlayerIndex);
        }

        private void BuyMe(object sender, PlayerIndexEventArgs e)
        {
            BuyMeComponent.BeginPurchase(e.PlayerIndex);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // if the game has been closed... not
            bool exists = true;
            int howMany = 0;
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is GameplayScreen)
                {
                    exists = false;
                    howMany++;
                }
            }
            // Keeps the first GameplayScreen and exits the rest; with three on the stack, the
            // second and third are exited.
            if (howMany > 1)
            {
                int found = 0;
                foreach (GameScreen screen in ScreenManager.GetScreens())
                {
                    if (screen is GameplayScreen)
                    {
                        found++;
                        if (found > 1)
                        {
                            screen.ExitScreen();
                        }
                    }
                }
            }

            if (exists)
            {
                // This background GameplayScreen is the one Update later turns into the idle demo.
                ScreenManager.AddScreen(new GameplayScreen(null, true), Control.ControllingPlayer);
            }
            ScreenManager.buttonComponent.ReleasePrompts();
            AddButtonPrompts(ScreenManager);
        }

        public static void AddButtonPrompts(ScreenManager screenManager)
        {
            screenManager.buttonComponent.AddPrompt("leftthumbstick", "Move Up / Down", new Vector2(40, 40), screenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            screenManager.buttonComponent.AddPrompt("a", "Select", new Vector2(40, 40), screenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            this.ScreenManager.buttonComponent.ReleasePrompts();
        }
        /// <summary>
        /// Returns the FinishedLoading flag of the first GameplayScreen on the stack, or false if
        /// there is none.
        /// </summary>
        bool DemoHasLoaded
        {
            get
            {
                bool val = false;
                foreach (GameScreen gs in ScreenManager.GetScreens())
                {
                    if (gs is GameplayScreen)
                    {
                        val = ((GameplayScreen)gs).FinishedLoading;
                        break;
                    }
                }
                return val;
            }
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                // While the menu is active, every screen other than a main menu or a gameplay
                // screen is asked to exit.
                foreach (GameScreen screen in this.ScreenManager.GetScreens())
                {
                    if (!(screen is MainMenuScreen) && !(screen is GameplayScreen))
                    {
                        screen.ExitScreen();
                    }
                }
                // The flag is cleared before the message box is added, so the error is shown only
                // once.
                if (ShowErrorLoadingMessage && this.Millisecs > TimeSinceStart + 5)
                {
                    ShowErrorLoadingMessage = false;
                    MessageBoxScreen loadErrorMessageBox = new MessageBoxScreen("There was an error loading the saved game.", "continue", "");
                    this.ScreenManager.AddScreen(loadErrorMessageBox, Control.ControllingPlayer);
                }

                // Start the demo if we've been idling.
                if (this.TimeSinceActive > TimeSpan.FromSeconds(15).TotalMilliseconds && DemoHasLoaded)
                {
                    foreach (GameScreen gs in this.ScreenManager.GetScreens())
                    {
                        if (gs is GameplayScreen)
                        {
                            ScreenManager.buttonComponent.ReleasePrompts();
                            ScreenManager.buttonComponent.AddPrompt("b", "Back", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
                            ((GameplayScreen)gs).IsFullScreen = true;
                            ExitScreen();
                        }
                    }
                }
            }

            // make sure we have the proper default buttons
            if (this.ScreenManager.GetScreens().Length == 2 && this.ScreenManager.buttonComponent.NumPrompts == 0)
            {
                AddButtonPrompts(ScreenManager);
            }
            // haverefreshed limits this to one rebuild after a trial that started in this menu
            // becomes the full version.
            if (!haverefreshed && startedInTrial)
            {
                if (!Guide.IsTrialMode)
                {
                    // refresh, if we bought the game!
                    haverefreshed = true;
                    RefreshMainMenu(null, null);
                }
            }
            // When CheckForSaveOurself is false, UpdateSave doesn't set HaveCheckedOnce, so it
            // runs again on each later Update; UpdateSaveGame's HaveContinue guards make those
            // repeats change nothing.
            if (Environment.TickCount >= TimeSinceSaveCheck + TimeBetweenSaveChecks.TotalMilliseconds)
            {
                if (!HaveCheckedOnce)
                    UpdateSave();
            }
        }


        private void UpdateSave()
        {
            if (!CheckForSaveOurself)
            {
                UpdateSaveGame(IsSaveThere);
            }
            else
            {
                // Time and flag are set before the screen is added, so later Updates don't start a
                // second check; input is disabled for up to 10 seconds and turned back on in the
                // completion callback.
                TimeSinceSaveCheck = Environment.TickCount;
                HaveCheckedOnce = true;
                DisableInput(TimeSpan.FromSeconds(10));
                // Both anonymous delegates capture this local: the first stores SaveGameExists()
                // in it, and the second passes it to UpdateSaveGame, so the second relies on
                // running after the first.
                bool exists = false;
                ScreenManager.AddScreen(new SaveGameScreen(new EventHandler(delegate(object s, EventArgs a)
                {
                    exists = SaveGameComponent.SaveGameExists();
                }), new EventHandler(delegate(object s, EventArgs a)
                {
                    this.UpdateSaveGame(exists);
                    EnableInput();
                }), null, "Save completed!", "An error has occured. Please check your storage device.", false, true, "Checking for saved game", "Please do not remove\n the storage device"), Control.ControllingPlayer);
            }
        }

        /// <summary>
        /// With a save present and no Continue entry, renames the play entry and inserts Continue
        /// above it. With no save but a Continue entry shown, removes index 0. The static
        /// IsSaveThere follows each change.
        /// </summary>
        public void UpdateSaveGame(bool saveThere)
        {
            if (saveThere)
            {
                if (!HaveContinue)
                {
                    // With HaveContinue false, index 0 is still the play entry, so it is this
                    // entry that gets renamed before Continue is pushed above it.
                    this.MenuEntries[0].Text = "Start a new Adventure";
                    MenuEntry cont = CreateTheContinueMenuEntry();
                    this.MenuEntries.Insert(0, cont);
                    this.HaveContinue = true;
                    IsSaveThere = true;
                }
            }
            else
            {
                if (HaveContinue)
                {
                    HaveContinue = false;
                    this.MenuEntries.RemoveAt(0);
                    IsSaveThere = false;
                }
            }
            CheckForSaveOurself = false;

        }

        #region Handle Input

        private void TaF_menuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            TellAFriend.BeginPrompt(Control.ControllingPlayer, "Check out Dungeon Adventure on the Indie Games channel!");
        }

        void creditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.buttonComponent.ReleasePrompts();
            ScreenManager.AddScreen(new CreditScreen(e.PlayerIndex), e.PlayerIndex);
        }

        void controlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.buttonComponent.ReleasePrompts();
            ScreenManager.AddScreen(new HowToPlayScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Continue menu entry is selected.
        /// </summary>
        void continueMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
			GameplayScreen.Kill ();
			ScreenManager.buttonComponent.ReleasePrompts();
                // The flag is set before the GameplayScreen is created and handed to the loading
                // screen.
                SaveGameComponent.LoadGameOnStart = true; // continue
                LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(null));
        }


        void HighscoreMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.buttonComponent.ReleasePrompts();
            ScreenManager.AddScreen(new HighScoreScreen(e.PlayerIndex, false), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void SinglePlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // With a save present, a confirmation box appears first; accepting it starts the game
            // for the player who chose the entry.
            if (!cancontinue)
            {
                StartGame(e.PlayerIndex);
            }
            else
            {
                MessageBoxScreen confirmNewGameMessageBox = new MessageBoxScreen("You have a previous adventure in progress!\nIf you start a new one, the old adventure will be lost!", "Start new adventure", "cancel");
                confirmNewGameMessageBox.Accepted += delegate(object a, PlayerIndexEventArgs b)
                {
                    StartGame(e.PlayerIndex);
                };
                this.ScreenManager.AddScreen(confirmNewGameMessageBox, ControllingPlayer);
            }
        }

        /// <summary>
        /// The first time, shows the Options tip. Accepting it records and saves
        /// ShownOptionsPlugMenu, then calls StartGame again, which now skips the tip. The loading
        /// calls use Control.ControllingPlayer rather than idx.
        /// </summary>
        private void StartGame(PlayerIndex idx)
        {
            if (!ColorPref.ShownOptionsPlugMenu)
            {
                MessageBoxScreen optionsTipMessageBox = new MessageBoxScreen("Check out the Options menu to change from \ngraphical to ASCII mode, along with many\nother cool options!", "continue", "");
                optionsTipMessageBox.Accepted += delegate(object a, PlayerIndexEventArgs b)
                {
                    ColorPref.ShownOptionsPlugMenu = true;
                    ColorPref.Save();
                    StartGame(idx);
                };
                this.ScreenManager.AddScreen(optionsTipMessageBox, idx);
                return;
            }
            this.ScreenManager.buttonComponent.ReleasePrompts();

			// remove last panel
			try
			{
				// Any exception here, such as when no IMessageDisplay service is registered and
				// the lookup gives null, is ignored, so the new game still starts.
				IMessageDisplay messageService = (IMessageDisplay)ScreenManager.Game.Services.GetService(typeof(IMessageDisplay));
				messageService.RemoveMessages();
			}
			catch
			{
			}

            // start a new game
			GameplayScreen.Kill ();
            // A player who has been through the tutorial goes straight to character creation;
            // otherwise the tutorial comes first and leads to character creation.
            if (ColorPref.TutorialState==TutorialState.Completed)
            {
                LoadingScreen.Load(ScreenManager, true, Control.ControllingPlayer, new CharacterCreationScreen());
            }
            else
            {
                LoadingScreen.Load(ScreenManager, true, Control.ControllingPlayer, new GameplayScreen(null, false, true, true));
            }
        }

        /// <summary>
        /// Event handler for when the Player Match menu entry is selected.
        /// </summary>
        void LiveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.PlayerMatch, e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the System Link menu entry is selected.
        /// </summary>
        void SystemLinkMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.SystemLink, e.PlayerIndex);
        }

        /// <summary>
        /// The session screen is added only from the ProfileSignedIn callback, so it opens after
        /// sign-in succeeds, for the same player index.
        /// </summary>
        private void CreateOrFindSession(NetworkSessionType sessionType,
                                         PlayerIndex playerIndex)
        {
            ProfileSignInScreen profileSignin = new ProfileSignInScreen(sessionType);
            profileSignin.ProfileSignedIn += delegate(object a, EventArgs b)
            {
                CreateOrFindSessionScreen screen = new CreateOrFindSessionScreen(sessionType);
                ScreenManager.AddScreen(screen, playerIndex);
            };
            ScreenManager.AddScreen(profileSignin, playerIndex);
        }

        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the sample.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Reached by backing out of the menu; the Exit entry is also wired to OnCancel, so
            // both ways go through this confirmation.
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(Resources.ConfirmExit);
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // In the full version, accepting exits the game; in a trial, it loads BuyMeExitScreen
            // instead.
            if (!Guide.IsTrialMode)
            {
                ScreenManager.Game.Exit();
            }
            else
            {
                LoadingScreen.Load(this.ScreenManager, false, ControllingPlayer, new BuyMeExitScreen());
            }
        }

        #endregion
    }
}
