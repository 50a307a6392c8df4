#region Using Statements
using System;
using System.Threading;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
#endregion

namespace rogue
{
    /// <summary>
    /// This screen runs the actual game, either in normal play,
    /// in tutorial mode or as an attract-mode demo.
    /// </summary>
    public class GameplayScreen : GameScreen
    {
        #region Fields

        Vector2 playerPosition = new Vector2(100, 100);
        Vector2 enemyPosition = new Vector2(100, 100);

        Random random = new Random();

        const int screenWidth = 1067;
        const int screenHeight = 600;

        const int maxGamers = 16;
        const int maxLocalGamers = 4;

        public Main main { get; private set; }

        NetworkSession networkSession;
        PacketWriter packetWriter = new PacketWriter();
        PacketReader packetReader = new PacketReader();
        ContentManager content;
        SpriteFont gameFont;
        SpriteFont font;
        public static CharacterCreationScreen.Stats lastStats;

        KeyboardState currentKeyboardState;
        GamePadState currentGamePadState;
        KeyboardState previousKeyboardState;
        GamePadState previousGamePadState;

        SpriteBatch spriteBatch;
        string errorMessage;

        // Various properties can be tweaked to modify the behavior
        // of the network session.
        enum NetworkQuality
        {
            Typical,
            Poor,
            Perfect
        }

        NetworkQuality networkQuality;
        int framesBetweenPackets = 6;
        int framesSinceLastSend;
        bool enablePrediction = true;
        bool enableSmoothing = true;
        byte alpha = 255;
        bool AttractMode = false;
        bool tutorialMode = false;
        private bool LaunchGameAfterTutorial = false;
        private bool finishedLoading = false;
        private static Main sMain;
        public static Thread loadContentThread;



        #endregion
        #region Initialization


        /// <summary>
        /// Constructor for when the game starts its own session.
        /// </summary>
        public GameplayScreen(NetworkSession session)
        {
            networkSession = session;

            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public GameplayScreen(NetworkSession session, bool IsInAttractMode)
        {
            networkSession = session;

            // This overload sets attract mode. Transitions are zero and the screen starts Active,
            // so the demo shows at once.
            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(0);

            AttractMode = true;

            this.ScreenState = ScreenState.Active;
        }

        public GameplayScreen(NetworkSession session, bool IsInAttractMode, bool IsInTutorialMode)
        {
            networkSession = session;

            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // This overload sets tutorial mode. The next one also starts the game once the
            // tutorial ends.
            tutorialMode = true;

        }

        public GameplayScreen(NetworkSession session, bool IsInAttractMode, bool IsInTutorialMode, bool launchGameAfterTutorial)
        {
            networkSession = session;  

            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            tutorialMode = true; 
            LaunchGameAfterTutorial = true;

        }



        public override void LoadContent()
        {


            base.LoadContent();
            gameFont = Content.Load<SpriteFont>("gamefont");
            spriteBatch = ScreenManager.SpriteBatch;
            font = Content.Load<SpriteFont>("gamefont");

            CharBindingComponent.Load();
            TimeSinceLastGameStart = Environment.TickCount;


            // Normal and tutorial play load the world on the calling thread. The demo loads on a
            // background thread, so attract mode can keep drawing while it loads.
            if (!AttractMode)
            {
                SoundComponent.IsInGame = true;
                // The first run is forced into the tutorial once. The state is saved as Completed
                // before play starts, so quitting the tutorial does not bring it back.
                if (ColorPref.TutorialState == TutorialState.Uncompleted)
                {
                    ColorPref.TutorialState = TutorialState.Completed;
                    ColorPref.Save();
                    tutorialMode = true;
                }


                main = new Main();
                main.Initialize(ScreenManager.Game, Content, this.ScreenManager, this, AttractMode, tutorialMode);
                main.LoadContent();
                // The flag is passed to Main only after its LoadContent has run.
                if (this.LaunchGameAfterTutorial == true)
                {
                    main.LaunchGameAfterTutorial = true;
                }
                if (networkSession != null) HookSessionEvents();
                // This resets the game clock after the long load, so the game does not run
                // catch-up updates for the time spent loading.
                ScreenManager.Game.ResetElapsedTime();
                finishedLoading = true;
            }
            else
            {
                StartLoadThread();
            }
        }

        private void StartLoadThread()
        {
            // Message drawing stays off while the demo loads. UnloadContent turns it back on.
            MessageDisplayComponent.EnableDraw = false;
            loadContentThread = new Thread(LoadContentThreadMethod);
            loadContentThread.Start();

        }

        public bool FinishedLoading
        {
            get { return finishedLoading; }
        }

        /// <summary>
        /// Hooks events fired by the NetworkSession.
        /// </summary>
        void HookSessionEvents()
        {

            networkSession.GamerJoined += GamerJoinedEventHandler;
            networkSession.SessionEnded += SessionEndedEventHandler;
        }

        /// <summary>
        /// Aborts the demo load thread and the player's AI destination thread, then nulls both
        /// references. Any exception raised while aborting is swallowed, so callers get no error
        /// from this method.
        /// </summary>
        public static void Kill()
        {            
            try
            {
                if (loadContentThread != null)
                {
                    loadContentThread.Abort();
                    loadContentThread = null;
                }

                if (sMain != null)
                {
                    if (sMain.player != null)
                        if (sMain.player.AI_GetDestinationThread != null)
                        {
                            sMain.player.AI_GetDestinationThread.Abort();
                            sMain.player.AI_GetDestinationThread = null;
                            
                        }
                }
            }
            catch {

            }
        }

        /// <summary>
        /// This event handler is fired when a new local gamer joins the session.
        /// </summary>
        void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
        {
            int gamerIndex = networkSession.AllGamers.IndexOf(e.Gamer);
            // A tank's index is the gamer's position in AllGamers at the moment of joining.
            e.Gamer.Tag = new Tank(gamerIndex, Content, screenWidth, screenHeight);
        }

        void LoadContentThreadMethod()
        {
            // finishedLoading is set false first and true only after LoadContent and
            // ResetElapsedTime. Until then, Update and Draw never touch main.
            finishedLoading = false;
            main = new Main();
            // The static copy lets the static Kill reach this world's player without an instance
            // of the screen.
            sMain = main;
            main.Initialize(ScreenManager.Game, Content, this.ScreenManager, this, AttractMode, false);
            main.LoadContent();
            ScreenManager.Game.ResetElapsedTime();
            finishedLoading = true;
            TimeSinceLastGameStart = Millisecs;
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            MessageDisplayComponent.EnableDraw = true;
            if (networkSession != null)
            {
                networkSession.GamerJoined -= GamerJoinedEventHandler;
                networkSession.SessionEnded -= SessionEndedEventHandler;
            }
        }

        /// <summary>
        /// This event handler is called when a session ends.
        /// It just records the reason, and lets the Update method
        /// quit the game next time it gets called.
        /// </summary>
        void SessionEndedEventHandler(object sender, NetworkSessionEndedEventArgs e)
        {
            // The session is disposed and nulled here. Update and Draw rely on the null checks to
            // stop all network work.
            errorMessage = e.EndReason.ToString();
            networkSession.Dispose();
            networkSession = null;
        }
        #endregion

        #region Update and Draw

        public bool IsFullScreen = false;

        /// <summary>
        /// With a network session, the game keeps updating while another screen covers it, such as
        /// the pause menu. It stops only when this screen exits. Without a session, the base
        /// IsActive rule applies.
        /// </summary>
        private bool IsActive
        {
            get
            {
                    if (networkSession == null)
                    {
                        return base.IsActive;
                    }
                    else
                    {
                        return !IsExiting;
                    }
                
            }

        }

        private long FullscreenCounter = 0;
        long TimeSinceLastGameStart = 0;

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!IsExiting)
            {
                if (finishedLoading)
                {
                    if (!AttractMode)
                    {
                        // The scan keeps Start from stacking a second pause menu when one is
                        // already open.
                        if (Control.Input.buttonhit_start == true)
                        {
                            bool gotpausemenu = false;

                            foreach (GameScreen gs in ScreenManager.GetScreens())
                            {
                                if (gs is PauseMenuScreen)
                                {
                                    gotpausemenu = true;
                                }
                            }

                            if (!gotpausemenu)
                            {
                                ScreenManager.AddScreen(new PauseMenuScreen(networkSession, tutorialMode), Control.ControllingPlayer);
                            }

                        }
                        // An open pause menu also blocks the world map, and so does the map
                        // itself: the Back press that closes it reaches this screen too.
                        if (Control.Input.buttonhit_select)
                        {                            
                            bool gotpausemenu = false;

                            foreach (GameScreen gs in ScreenManager.GetScreens())
                            {
                                if (gs is PauseMenuScreen || gs is GlobalMapScreen)
                                {
                                    gotpausemenu = true;
                                }
                            }

                            if (!gotpausemenu)
                            {
                                ScreenManager.AddScreen(new GlobalMapScreen(main), Control.ControllingPlayer);
                            }
                        }


                        // The world only updates once 500 ms of tick count have passed since
                        // TimeSinceStart.
                        if (IsActive && Environment.TickCount >= this.TimeSinceStart + 500)
                        {
                            // Message updates are paused while the Guide overlay is visible.
                            if (Guide.IsVisible)
                            {
                                MessageDisplayComponent.EnableUpdate = false;
                            }
                            else
                            {
                                MessageDisplayComponent.EnableUpdate = true;
                            }
                            main.Update(gameTime);

                            if (networkSession != null)
                                UpdateNetworkSession(gameTime);
                        }
                        
                        // If the session has returned to the lobby, go back to the lobby screen.
                        if ((networkSession != null) && !IsExiting && (networkSession.SessionState == NetworkSessionState.Lobby))
                        {
                            LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new LobbyScreen(networkSession));
                        }
                    }
                    else
                    {
                        // The demo forces its state to Active, so it keeps running even while
                        // another screen covers it.
                        main.UpdateAttract(gameTime);
                        this.ScreenState = ScreenState.Active;
                    }
                }

                if (AttractMode)
                {
                    // In full-screen demo, holding A, pressing B or moving the stick leaves full
                    // screen and opens the main menu. Message drawing is on only in that state.
                    if (IsFullScreen)
                    {
                        MessageDisplayComponent.EnableDraw = true;
                        if (Control.Input.buttondown_A == true || Control.Input.buttonhit_B == true || Control.Input.Velocity != Vector2.Zero)
                        {
                            ScreenManager.buttonComponent.ReleasePrompts();
                            IsFullScreen = false;
                            ScreenManager.AddScreen(new MainMenuScreen(), Control.ControllingPlayer);
                        }
                    }
                    else
                    {
                        MessageDisplayComponent.EnableDraw = false;
                    }

                    if (this.finishedLoading == true)
                    {
                        // The demo restarts once a minute of Millisecs has passed since the last
                        // start. For example, a start at 10000 triggers a reload after 70000. The
                        // check waits for finishedLoading, so the minute is counted only once a
                        // load has completed.
                        if (Millisecs > TimeSinceLastGameStart + TimeSpan.FromMinutes(1).TotalMilliseconds)
                        {
                            // Clearing finishedLoading and main before starting the thread makes
                            // Update and Draw skip the world until the new Main has finished
                            // loading.
                            TimeSinceLastGameStart = Environment.TickCount;
                            finishedLoading = false;
                            this.main = null;
                            StartLoadThread();
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Any player whose controller is disconnected pauses the game.
            if (ControllingPlayer != null)
            {
                // A screen with a controlling player checks only that player. Otherwise, every
                // local gamer of the session is checked.
                HandlePlayerInput(input, (PlayerIndex)ControllingPlayer);
            }
            else if (networkSession != null)
            {
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    // Checking stops at the first disconnected controller, so at most one pause
                    // menu is added per call.
                    if (!HandlePlayerInput(input, gamer.SignedInGamer.PlayerIndex)) break;
                }
            }
        }


        /// <summary>
        /// Reads input from the specified player, and opens the pause menu
        /// if his controller has been disconnected.
        /// </summary>
        bool HandlePlayerInput(InputState input, PlayerIndex playerIndex)
        {

            KeyboardState keyboardState = input.CurrentKeyboardStates[(int)playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];
            currentKeyboardState = keyboardState;
            currentGamePadState = gamePadState;

            // Detect when players are signed out or disconnected.
            bool signedOut = !gamePadState.IsConnected && input.GamePadWasConnected[(int)playerIndex];

            if (signedOut)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(networkSession, tutorialMode), playerIndex);
                return false;
            }
            else
                return true;
                

        }


        /// <summary>
        /// Updates the state of our network session, receiving and processing
        /// incoming packets and sending locally controlled tank updates.
        /// </summary>
        void UpdateNetworkSession(GameTime gameTime)
        {
            bool sendPacketThisFrame = false;
            // Packets go out on every framesBetweenPackets-th frame. With 6, the counter sends on
            // frames 6, 12, 18 and so on, then resets to 0.
            framesSinceLastSend++;

            if (framesSinceLastSend >= framesBetweenPackets)
            {
                sendPacketThisFrame = true;
                framesSinceLastSend = 0;
            }

            // Local tanks are updated and their packets queued before networkSession.Update, so
            // data written this frame goes out in this same update.
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                // Update the tank
                UpdateLocalGamer(gamer, gameTime, sendPacketThisFrame);
            }
            try
            {
                networkSession.Update();
            }
            catch (Exception e)
            {
                errorMessage = e.Message;

                networkSession.Dispose();
                networkSession = null;
                return;
            }

            // SessionEndedEventHandler can dispose and null the session while
            // networkSession.Update runs, so the session is checked again here.
            if (networkSession == null) return;
            // Read any packets available to locally controlled players.
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                ReadIncomingPackets(gamer, gameTime);
            }

            // Update the tanks that were sent from remote machines.
            foreach (NetworkGamer gamer in networkSession.RemoteGamers)
            {
                // The Tag is set by GamerJoinedEventHandler when the gamer joins.
                Tank tank = gamer.Tag as Tank;

                tank.UpdateRemote(this.framesBetweenPackets, enablePrediction);
            }

            // Check controls for the session options menu.
            UpdateOptions();
        }


        /// <summary>
        /// Helper method for updating a locally controlled gamer.
        /// </summary>
        void UpdateLocalGamer(LocalNetworkGamer gamer,
                             GameTime gameTime,
                             bool sendPacketThisFrame)
        {
            // Look up what tank this local player is controlling.
            Tank localTank = gamer.Tag as Tank;

            // Look up inputs for the active player profile.
            PlayerIndex playerIndex = gamer.SignedInGamer.PlayerIndex;

            Vector2 tankInput;
            Vector2 turretInput;
            ReadTankInputs(playerIndex, out tankInput, out turretInput);

            // Update the local tank.
            localTank.UpdateLocal(tankInput, turretInput);

            // Periodically send packets describing our latest tank state.
            if (sendPacketThisFrame)
            {
                localTank.WriteNetworkPacket(packetWriter, gameTime);

                // InOrder keeps packets in order without guaranteeing delivery, so a lost state
                // update is followed by a newer one.
                gamer.SendData(packetWriter, SendDataOptions.InOrder);
            }
        }


        /// <summary>
        /// Helper for reading incoming network packets.
        /// </summary>
        void ReadIncomingPackets(LocalNetworkGamer gamer, GameTime gameTime)
        {
            // Keep reading as long as incoming packets are available.
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;

                // ReceiveData fills packetReader for the ReadNetworkPacket call below. Latency is
                // the simulated latency plus half the round trip. For example, 100 ms plus half of
                // 80 ms gives 140 ms.
                gamer.ReceiveData(packetReader, out sender);

                // Discard packets sent locally.
                if (sender.IsLocal)
                    continue;

                // Look up the tank associated with whoever sent this packet.
                Tank remoteTank = sender.Tag as Tank;

                // Estimate how long this packet took to arrive.
                TimeSpan latency = networkSession.SimulatedLatency +
                                   TimeSpan.FromTicks(sender.RoundtripTime.Ticks / 2);

                // Read the state of this tank from the network packet.
                remoteTank.ReadNetworkPacket(packetReader, gameTime, latency,
                                             enablePrediction, enableSmoothing);
            }
        }


        /// <summary>
        /// Checks controls for the session options menu that can be changed
        /// while the game is running. This is only possible for the host player.
        /// </summary>
        void UpdateOptions()
        {
            // Only the host can change session options.
            if (networkSession.IsHost)
            {
                // Cycle through different network quality settings?
                if (IsPressed(Keys.A, Buttons.A))
                {
                    // Cycles Typical, Poor, Perfect, then back to Typical. Incrementing past
                    // Perfect wraps to the first value.
                    networkQuality = (NetworkQuality)((int)networkQuality + 1);

                    if (networkQuality > NetworkQuality.Perfect)
                        networkQuality = NetworkQuality.Typical;
                }

                // Toggle between different network send framerates?
                if (IsPressed(Keys.B, Buttons.B))
                {
                    // Cycles 6, 3, 1 frames between packets. Any other value returns to 6.
                    if (framesBetweenPackets == 6)
                        framesBetweenPackets = 3;
                    else if (framesBetweenPackets == 3)
                        framesBetweenPackets = 1;
                    else
                        framesBetweenPackets = 6;
                }

                // Toggle motion prediction?
                if (IsPressed(Keys.X, Buttons.X))
                {
                    enablePrediction = !enablePrediction;
                }

                // Toggle packet smoothing?
                if (IsPressed(Keys.Y, Buttons.Y))
                {
                    enableSmoothing = !enableSmoothing;
                }

                // Store the current options in the session. This will
                // send them to all the remote machines, so everyone is
                // always using the same network quality settings.
                networkSession.SessionProperties[0] = (int)networkQuality;
                // The host writes these properties on every frame it handles options, not only
                // when a setting changes.
                networkSession.SessionProperties[1] = framesBetweenPackets;
                networkSession.SessionProperties[2] = enablePrediction ? 1 : 0;
                networkSession.SessionProperties[3] = enableSmoothing ? 1 : 0;

                // Each press counts once, on the first options check after it.
                previousKeyboardState = currentKeyboardState;
                previousGamePadState = currentGamePadState;
            }
            else if (networkSession.SessionProperties[0] != null)
            {
                // Clients take the options the host stored, once the host has stored them.
                networkQuality = (NetworkQuality)networkSession.SessionProperties[0];
                framesBetweenPackets = (int)networkSession.SessionProperties[1];
                enablePrediction = networkSession.SessionProperties[2] != 0;
                enableSmoothing = networkSession.SessionProperties[3] != 0;
            }

            // Check the current network quality settings, and adjust the
            // simulated packet loss and latency to match.
            switch (networkQuality)
            {
                // The simulated latency and loss are applied on every call, from this screen's
                // networkQuality field, on host and clients alike.
                case NetworkQuality.Typical:
                    networkSession.SimulatedLatency = TimeSpan.FromMilliseconds(100);
                    networkSession.SimulatedPacketLoss = 0.1f;
                    break;

                case NetworkQuality.Poor:
                    networkSession.SimulatedLatency = TimeSpan.FromMilliseconds(200);
                    networkSession.SimulatedPacketLoss = 0.2f;
                    break;

                case NetworkQuality.Perfect:
                    networkSession.SimulatedLatency = TimeSpan.Zero;
                    networkSession.SimulatedPacketLoss = 0;
                    break;
            }
        }


        /// <summary>
        /// Helper for checking if a button was freshly pressed during the
        /// current call to the Update method, but not pressed last time.
        /// </summary>
        bool IsPressed(Keys key, Buttons button)
        {
            // True only on the frame a key or button goes down, not while it stays held.
            return (currentKeyboardState.IsKeyDown(key) &&
                    previousKeyboardState.IsKeyUp(key)) ||
                   (currentGamePadState.IsButtonDown(button) &&
                    previousGamePadState.IsButtonUp(button));
        }


        /// <summary>
        /// Draws the game from the perspective of the current player.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            if (finishedLoading && !IsExiting)
            {
                ScreenManager.GraphicsDevice.Clear(ClearOptions.Target,
                                                   Color.Black, 0, 0);

                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                main.Draw(gameTime);
                if (networkSession != null)
                    DrawNetworkSession();
                if (!AttractMode)
                {
                    // During the transition, the back buffer fades from black as TransitionAlpha
                    // rises.
                    if (TransitionPosition > 0)
                        ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
                }
                else
                {
                    // In the demo, alpha drops by one per draw from 255 and stops at 128. It
                    // reaches 128 after 127 draws, so the demo stays dimmed to about half while
                    // not full screen. The clamp also keeps the byte from wrapping below 0.
                    alpha--;
                    if (alpha < 128)
                    {
                        alpha = 128;
                    }
                    if (!IsFullScreen)
                    {
                        ScreenManager.FadeBackBufferToBlack(alpha);
                    }
                }
            }
        }


        /// <summary>
        /// Shows the contents of the network session, used for debugging the multiplayer code.
        /// </summary>
        void DrawNetworkSession()
        {
            spriteBatch.Begin();

            // Draw network quality options.    
                DrawOptions();

                float labelWidth = 100;
                // Draw the tanks of each individual gamer.
                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {
                    Tank tank = gamer.Tag as Tank;

                    tank.Draw(spriteBatch);

                    spriteBatch.DrawString(font, gamer.Gamertag, tank.Position,
                                           Color.Black, 0, new Vector2(labelWidth, 150), .6f,
                                           SpriteEffects.None, 0);
                }
            


            spriteBatch.End();
        }
        
        void DrawOptions()
        {
            string format = "Network simulation = {0} ms, {1}% packet loss";

            // Loss is stored as a fraction, so 0.1 is shown as 10%.
            string latencyMessage = String.Format(format,
                                           networkSession.SimulatedLatency.TotalMilliseconds,
                                           networkSession.SimulatedPacketLoss * 100);

            string packetsMessage = String.Format("Packets per second = {0}",
                                    60 / framesBetweenPackets);

            string predictionMessage = String.Format("Prediction = {0}",
                                    enablePrediction ? "on" : "off");

            string smoothingMessage = String.Format("Smoothing = {0}",
                                    enableSmoothing ? "on" : "off");

            // If we are the host, show which button changes each setting.
            if (networkSession.IsHost)
            {
                latencyMessage += " (A to change)";
                packetsMessage += " (B to change)";
                predictionMessage += " (X to toggle)";
                smoothingMessage += " (Y to toggle)";
            }

            string optionsMessage = latencyMessage + "\n" + packetsMessage + "\n" +
                                    predictionMessage + "\n" + smoothingMessage;

            // Draw a drop shadow.
            spriteBatch.DrawString(font, optionsMessage, new Vector2(161, 321), Color.Black);

            // Draw the main message text.
            spriteBatch.DrawString(font, optionsMessage, new Vector2(160, 320), Color.White);
        }


        /// <summary>
        /// Helper draws a message over a blue background.
        /// </summary>
        void DrawMessage(string message)
        {
            ScreenManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            // Draw the message, with a nasty drop shadow effect.
            spriteBatch.Begin();

            spriteBatch.DrawString(font, message, new Vector2(161, 161), Color.Black);
            spriteBatch.DrawString(font, message, new Vector2(160, 160), Color.White);

            spriteBatch.End();
        }

        #endregion

        #region Helpers


        /// <summary>
        /// Reads a Tank Wars input tank command from the specified player.
        /// The left stick controls the tank, while the right stick or keys rotate
        /// the turret, or the arrow keys control everything at once.
        /// </summary>
        static void ReadTankInputs(PlayerIndex playerIndex,
                                   out Vector2 tankInput,
                                   out Vector2 turretInput)
        {
            // Read the gamepad state.
            GamePadState gamePadState = GamePad.GetState(playerIndex);

            tankInput = gamePadState.ThumbSticks.Left;
            turretInput = gamePadState.ThumbSticks.Right;

            // Read the keyboard state.
            KeyboardState keyboardState = Keyboard.GetState(playerIndex);

            // Keys override the stick on each axis. Left wins over Right, and Up wins over Down.
            if (keyboardState.IsKeyDown(Keys.Left))
                tankInput.X = -1;
            else if (keyboardState.IsKeyDown(Keys.Right))
                tankInput.X = 1;

            if (keyboardState.IsKeyDown(Keys.Up))
                tankInput.Y = 1;
            else if (keyboardState.IsKeyDown(Keys.Down))
                tankInput.Y = -1;

            if (keyboardState.IsKeyDown(Keys.K))
                turretInput.X = -1;
            else if (keyboardState.IsKeyDown(Keys.OemSemicolon))
                turretInput.X = 1;

            if (keyboardState.IsKeyDown(Keys.O))
                turretInput.Y = 1;
            else if (keyboardState.IsKeyDown(Keys.L))
                turretInput.Y = -1;

            // Make sure the input has a maximum length of 1.
            if (tankInput.Length() > 1)
                tankInput.Normalize();

            if (turretInput.Length() > 1)
                turretInput.Normalize();
        }

        public PlayerIndex? getControllingPlayer()
        {
            return this.ControllingPlayer;
        }

        #endregion
    }

}
