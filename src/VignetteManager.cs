/*
 * Fades a full-screen vignette texture in while an activation period runs and fades it out once
 * that period ends. Load must run before Draw, because it supplies the texture and the shared
 * sprite batch. Enable starts a period only when the vignette preference is on. Update moves the
 * alpha each frame, and Draw uses it as the tint.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace rogue
{
    internal class VignetteManager : GameComponent
    {
        #region Fields
        static Texture2D vignette;
        static SpriteBatch spriteBatch;
        static float alpha = 0;
        
        static int timeSinceActivated = 0;
        static TimeSpan Duration;
        /// <summary>
        /// The texture is stretched to this fixed 1280x720 area, whatever its own size.
        /// </summary>
        static Rectangle screenRect = new Rectangle(0, 0, 1280, 720);
        #endregion

        #region Initialization Methods
        public VignetteManager(Game game)
            : base(game)
        {
        }
        public static void Load(ContentManager content, SpriteBatch sBatch)
        {
            vignette = content.Load<Texture2D>("vignette");
            spriteBatch = sBatch;
        }
        #endregion

        #region Static Methods
        public static void Enable(TimeSpan duration)
        {
            if (ColorPref.Vignette == Vignette.On)
            {
                Duration = duration;
                timeSinceActivated = Environment.TickCount;
            }
        }
        #endregion

        #region Component Methods
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (Environment.TickCount >= timeSinceActivated + Duration.TotalMilliseconds)
            {
                // Alpha changes by 0.075 per update and is clamped to between 0 and 1, so a full
                // fade from 0 to 1 takes 14 updates (14 × 0.075 = 1.05, clamped to 1).
                alpha -= 0.075f;
            }
            else
            {
                alpha += 0.075f;
            }

            if (alpha > 1)
            {
                alpha = 1;
            }
            if (alpha < 0)
            {
                alpha = 0;
            }
        }
        public static void Draw(GameTime gameTime)
        {
            spriteBatch.Draw(vignette, screenRect, new Color(Color.White, alpha));
        }
        #endregion
    }
}
