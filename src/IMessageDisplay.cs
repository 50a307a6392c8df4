using Microsoft.Xna.Framework;

namespace rogue
{
    /// <summary>
    /// Service that shows short notification messages over the game. MessageDisplayComponent
    /// implements it and registers itself in Game.Services under this type; callers fetch it with
    /// GetService(typeof(IMessageDisplay)).
    /// </summary>
    public interface IMessageDisplay
    {
        /// <summary>
        /// Queues a message. The text is formatted with string.Format(message, parameters).
        /// </summary>
        void ShowMessage(string message, params object[] parameters);

        /// <summary>
        /// Makes every message on show start fading out.
        /// </summary>
        void RemoveMessages();

        /// <summary>
        /// Advances the messages' fades and positions. Called by the game loop through the
        /// component, and directly by LoadingScreen's background thread while a slow load runs.
        /// </summary>
        void Update(GameTime gameTime);

        /// <summary>
        /// Draws the messages; begins and ends its own SpriteBatch.
        /// </summary>
        void Draw(GameTime gameTime);
    }
}
