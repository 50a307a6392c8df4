using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace rogue
{
    #region NetworkStateManagementGame
    /// <summary>
    /// The main game class.
    /// </summary>
    public class NetworkStateManagementGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Number of floors in the trial.
        /// </summary>
        public const int FloorsInTrial = 2;
        public static Game game;
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;
        public static ButtonPromptsComponent buttonComponent;

        /// <summary>
        /// Constructs a new instance of the NetworkStateManagementGame class.
        /// </summary>
        public NetworkStateManagementGame()
        {
            // Static reference so other code can reach the game instance.
            game = this;
            Content.RootDirectory = "Content";
            
            graphics = new GraphicsDeviceManager(this);
            Components.Add(new VirtualGamePad(this));

            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            screenManager = new ScreenManager(this);
            
            Components.Add(screenManager);
            
            MessageDisplayComponent messageDisplayComponent = new MessageDisplayComponent(this);
            // A high draw order puts messages above the other components.
            messageDisplayComponent.DrawOrder = 1001;
            Components.Add(messageDisplayComponent);
            Components.Add(new GamerServicesComponent(this));

            // Add the button component.
            buttonComponent = new ButtonPromptsComponent(this, screenManager, Content, screenManager.SpriteBatch);
            Components.Add(buttonComponent);

            // Add the vignette manager.
            Components.Add(new VignetteManager(this));

            // Add the highscores component.
            Components.Add(new HighscoreComponent(this, null, "Dungeon Adventure - Highscores"));

            // Add the storage component.
            Components.Add(new StorageComponent(this));

            // Add the directional input manager
            Components.Add(new OctoDirectionalInputManager(this));

            // Add the tell a friend component
            Components.Add(new TellAFriendComponent(this));

            // Add the buy me component.
            Components.Add(new BuyMeComponent(this));

            // Add the control manager.
            Components.Add(new ControlManager(this, screenManager));

            // Add the Awardment manager.
            Components.Add(new AwardComponent(this));

            // Add the Sound component.
            Components.Add(new SoundComponent(this));

            // Add the rumble component.
            Components.Add(new RumbleComponent(this));

            // Add the Avatar picture taker.
            Components.Add(new AvatarPictureTaker(this));

            // The screen manager is handed the button component after both exist.
            screenManager.buttonComponent = buttonComponent;

            // Activate the first screens.
            screenManager.AddScreen(new SplashScreen(), null);
        }

        /// <summary>
        /// Loads the shared content and starts the level loader thread.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();

            Control.Init();

            ThreadedLevelLoader.Init();
            ThreadedLevelLoader.StartThread();

            SpriteFont genericFont = Content.Load<SpriteFont>("Fonts\\CharacterFont");

            CharBindingComponent.Init();
            FontTextureGenerator.CreateFont(genericFont, screenManager.SpriteBatch,
                GraphicsDevice);

            AwardComponent.LoadContent(screenManager.SpriteBatch);
            SoundComponent.Load(Content);
            AvatarPictureTaker.Initialize(GraphicsDevice, Content);
            BackgroundASCIIFireworksScreen.Load(Content);
            Avatar.Initialize(GraphicsDevice, Content);

            Player.LoadPlayerSprites(Content);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            // Call the base class
            base.OnExiting(sender, args);
            // The loader thread is stopped on exit so it does not keep running after the game
            // closes.
            ThreadedLevelLoader.Kill();
            GameplayScreen.Kill();
        }

        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
    #endregion

    #region Entry Point
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            try
            {
                // Disposed only after a normal end: MonoGame cannot start another Game in this
                // process once one has been disposed, and the crash screen below is another Game.
                NetworkStateManagementGame game = new NetworkStateManagementGame();
                game.Run();
                game.Dispose();
            }
            catch (Exception e)
            {
                // Any unhandled exception starts a separate game that shows the error.
                using (CrashDebugGame game = new CrashDebugGame(e))
                {
                    game.Run();
                }
            }
        }
    }
    #endregion
}
