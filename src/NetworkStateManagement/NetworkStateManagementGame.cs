using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Net;

namespace NetworkStateManagement
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class NetworkStateManagementGame : Game
    {
        // graphics; updated on resolution/screen size changes
        GraphicsDeviceManager graphics;

        // the game screens
        ScreenManager screenManager;

        // The first screen loads random content on initialization.
        static readonly string[] preloadAssets =
        {
            "Original&StartingContent\\gradient",
            "Original&StartingContent\\cat",
            "Original&StartingContent\\chat_ready",
            "Original&StartingContent\\chat_able",
            "Original&StartingContent\\chat_talking",
            "Original&StartingContent\\chat_mute",
        };

        public NetworkStateManagementGame()
        {
            // Asset names loaded through Content are relative to this folder.
            Content.RootDirectory = "Content";

            // Create the graphics provider.
            graphics = new GraphicsDeviceManager(this);

            // configure the back buffer size
            graphics.PreferredBackBufferWidth = 1280;
            // Grid coordinates and the piece start position assume this 1280x720 size.
            graphics.PreferredBackBufferHeight = 720;

            // Create the screen manager.
            screenManager = new ScreenManager(this);
            // Components with equal order update and draw in the order added, so messages draw
            // over the screens.
            Components.Add(screenManager);

            // Create the message display component.
            Components.Add(new MessageDisplayComponent(this));

            // Create the network session component.
            Components.Add(new GamerServicesComponent(this));
            // XNA networking needs the GamerServicesComponent added just above. Registering here
            // handles invitations accepted from startup.
            NetworkSession.InviteAccepted += delegate(object sender, InviteAcceptedEventArgs e)
            {
                NetworkSessionComponent.InviteAccepted(screenManager, e);
            };
        }

        /// <summary>
        /// Preload some random art assets to avoid having nothing but a black screen when peoeple boot up the game the first time.
        /// </summary>
        protected override void LoadContent()
        {
            foreach (string asset in preloadAssets)
            {
                // Loaded only to warm this Content manager's cache. Screens that use their own
                // ContentManager do not share it.
                Content.Load<object>(asset);
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            // The back buffer is cleared to black before any component draws.
            graphics.GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
