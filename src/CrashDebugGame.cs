/*
 * Shows an exception's message and stack trace as white text on a black 1280x720 screen, and exits
 * when player one presses Back. The constructor keeps the exception and sets up graphics and
 * input; LoadContent creates the font and sprite batch that Draw uses every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;  
    
namespace rogue 
{
    public class CrashDebugGame : Game 
    {
        private SpriteBatch spriteBatch;
        private SpriteFont font;
        private readonly Exception exception;

        public CrashDebugGame(Exception exception)
        {
            this.exception = exception;

            // Created in the constructor so that the graphics device exists by the time
            // LoadContent builds the SpriteBatch.
            GraphicsDeviceManager graphicsDeviceManager = new GraphicsDeviceManager(this);
            // Back comes from a controller, or from the keyboard's stand-in for one (Tab).
            Components.Add(new VirtualGamePad(this));
            
            graphicsDeviceManager.PreferredBackBufferWidth = 1280;
            graphicsDeviceManager.PreferredBackBufferHeight = 720;
            
            Content.RootDirectory = "Content";
        }
        
        protected override void LoadContent()
        { 
            font = Content.Load<SpriteFont>("CrashFont");

            spriteBatch = new SpriteBatch(GraphicsDevice);
        } 

        protected override void Update(GameTime gameTime)
        {
            // Only controller one is read; other players' Back buttons are ignored.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                Exit();
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();
            spriteBatch.DrawString(font, "", new Vector2(100, 80), Color.White);
            spriteBatch.DrawString(font, "**** CRASH LOG ****", new Vector2(100, 100), Color.White);
            spriteBatch.DrawString(font, "Press Back to Exit", new Vector2(100, 120), Color.White);
            
            // Lines sit 20 pixels apart starting at y=80; the newline in the format string and
            // those inside the stack trace push the trace down from y=160.
            spriteBatch.DrawString(font, string.Format("Exception: {0}", exception.Message), new Vector2(100, 140), Color.White);
            spriteBatch.DrawString(font, string.Format("Stack Trace:\n{0}", exception.StackTrace), new Vector2(100, 160), Color.White);
            
			spriteBatch.End();

            base.Draw(gameTime);
        } 
    }
}
