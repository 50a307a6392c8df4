/*
 * Draws the menu backdrop as a particle effect: every half second a projectile starts in the lower
 * half of the title-safe area and moves up, dropping a small still sprite about every 30 ms, and
 * after 1.5 s it is removed and replaced by 20 larger sprites that fly outward. Each update moves
 * projectiles first and sprites second. Every sprite fades in, then fades and shrinks, and is
 * dropped once its scale or alpha reaches zero. Timing uses Environment.TickCount, while motion,
 * fading and spin are fixed steps per update. The static Load must run before the first update,
 * because every new sprite reads the texture size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using rogue;

namespace rogue
{
    class BackgroundScreen : GameScreen
    {

    }

    /// <summary>
    /// Background screen for the menus. It launches rising projectiles
    /// that leave a trail of small spinning sprites and burst into more
    /// of them when they expire.
    /// </summary>

    class BackgroundASCIIFireworksScreen : GameScreen
    {
        /// <summary>
        /// One sprite of the effect; alphaGoingUp is true while it fades in and false once alpha
        /// has reached 1.
        /// </summary>
        private class miniRogue
        {
            public Vector2 position;
            public Vector2 velocity;
            public float rotation, scale, alpha;
            public bool alphaGoingUp = true;
        }

        /// <summary>
        /// A launched point; TimeSinceDrop and TimeSinceBirth hold Environment.TickCount values for
        /// its last trail drop and for its launch, not durations.
        /// </summary>
        private class Projectile
        {
            public Vector2 position;
            public Vector2 velocity;
            public int TimeSinceDrop;
            public int TimeSinceBirth;
        }

        public static Texture2D backgroundTexture { get; private set; }
        public static Texture2D Gradient { get; private set; } 
        Random random = new Random();
        List<miniRogue> miniRogues = new List<miniRogue>();
        List<Projectile> projectiles = new List<Projectile>();
        TimeSpan TimeBetweenProjectiles = TimeSpan.FromSeconds(.5);
        TimeSpan TimeProjectileLife = TimeSpan.FromSeconds(1.5);
        /// <summary>
        /// TickCount of the last launch; it starts at 0, so the first update launches once
        /// TickCount is at least 500.
        /// </summary>
        int TimeSinceProjectile;
        /// <summary>
        /// Grows by 0.05 per update and sets each new sprite's starting rotation, so sprites made
        /// on later updates start at different angles.
        /// </summary>
        float startRotation = 0;
        ContentManager content;

        /// <summary>
        /// Filled in LoadContent and read by CreateProjectile, so LoadContent must run before the
        /// first update; the safe area must be wider than 200 pixels or the random range is invalid
        /// and Next throws.
        /// </summary>
        Rectangle safeRect;
        /// <summary>
        /// Origin used for drawing, set to the texture centre so sprites spin and scale about their
        /// middle.
        /// </summary>
        Vector2 RogueCenter;

        public static void Load(ContentManager content)
        {
            backgroundTexture = content.Load<Texture2D>("background_u");
            Gradient = content.Load<Texture2D>("gradient");
        }

        public BackgroundASCIIFireworksScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.50);
            TransitionOffTime = TimeSpan.FromSeconds(0.50);
        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // Creates the content manager only once, even if LoadContent runs again.
            if(content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passes false in place of coveredByOtherScreen, so the base update treats this
            // backdrop as uncovered while menus sit on top of it.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Projectiles go first, so burst sprites added here are already moved and faded once
            // in the same update.
            UpdateProjectiles();
            UpdateRogues();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            ScreenManager.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            DrawRogues(spriteBatch);

            spriteBatch.End();

            ScreenManager.FadeBackBufferToBlack(100);
        }

        void CreateProjectile()
        {
            Projectile projectile = new Projectile();
            // Worked example: with a safe area at (64, 36) of 1152 by 648, x is drawn from 164 to
            // 1115 and y from 360 to 683.
            projectile.position = new Vector2(random.Next(safeRect.Left + 100, safeRect.Right - 100), random.Next(safeRect.Center.Y, safeRect.Bottom));
            projectile.velocity = new Vector2((float)random.NextDouble() - .5f, 1);
            // The x part starts in [-0.5, 0.5) and y at 1; multiplied by -3.5 this gives a drift
            // of up to 1.75 pixels sideways and 3.5 pixels upward per update.
            projectile.velocity *= -3.5f;
            projectile.TimeSinceDrop = Environment.TickCount;
            projectile.TimeSinceBirth = Environment.TickCount;
            projectiles.Add(projectile);
        }

        void UpdateProjectiles()
        {
            startRotation += .05f;
            // Example: a launch at tick 10000 allows the next one once TickCount reaches 10500.
            if (Environment.TickCount >= TimeSinceProjectile + TimeBetweenProjectiles.TotalMilliseconds)
            {
                TimeSinceProjectile = Environment.TickCount;
                // make a new one!
                CreateProjectile();
            }
            for (int i = 0; i < projectiles.Count; ++i)
            {
                Projectile projectile = projectiles[i];
                if (projectile != null)
                {
                    projectile.position += projectile.velocity;
                    // At about 16 ms per update this drops a trail sprite roughly every second
                    // update.
                    if (Environment.TickCount > projectile.TimeSinceDrop + 30)
                    {
                        projectile.TimeSinceDrop = Environment.TickCount;
                        AddRogue(projectile.position, false);
                    }
                    // After 1500 ms the projectile bursts into 20 sprites at its last position and
                    // is removed; i is stepped back so the item that moves into slot i is not
                    // skipped.
                    if (Environment.TickCount >= projectile.TimeSinceBirth + TimeProjectileLife.TotalMilliseconds)
                    {
                        for (int j = 0; j < 20; ++j)
                        {
                            AddRogue(projectile.position, true);
                        }
                        projectile = null;
                        projectiles.RemoveAt(i);
                        --i;
                    }
                }
            }
        }

        /// <summary>
        /// Trail sprites (addVelocity false) start at scale 0.15 and stay put; burst sprites start
        /// at 0.3, with each velocity part in (-1, 1] after the multiply by -2. Every sprite starts
        /// invisible and fades in.
        /// </summary>
        void AddRogue(Vector2 position, bool addVelocity)
        {
            // Reads the static texture, so this throws if Load has not run.
            RogueCenter = new Vector2(backgroundTexture.Width / 2, backgroundTexture.Height / 2);
            miniRogue m = new miniRogue();
            m.position = position;
            m.rotation = startRotation;
            m.scale = .15f;
            if (addVelocity)
            {
                m.scale = .3f;
                m.velocity = new Vector2((float)random.NextDouble() - .5f, (float)random.NextDouble() - .5f);
                m.velocity *= -2;
            }
            else
            {
                m.velocity = Vector2.Zero;
            }
            m.alpha = 0;
            m.alphaGoingUp = true;
            miniRogues.Add(m);
        }

        /// <summary>
        /// Each update shrinks a sprite by 0.002, turns it by 0.1 and raises alpha by 0.03 until
        /// alpha passes 1, after which alpha falls by 0.002. Trace: alpha passes 1 on the 34th
        /// update, while a trail sprite reaches scale 0 after about 75 updates and a burst sprite
        /// after about 150, so scale, not alpha, ends both kinds.
        /// </summary>
        void UpdateRogues()
        {
            for (int i = 0; i < miniRogues.Count; ++i)
            {
                miniRogue m = miniRogues[i];
                if (m != null)
                {
                    m.position += m.velocity;
                    m.scale -= .002f;
                    m.rotation += .1f;
                    if (!m.alphaGoingUp)
                    {
                        m.alpha -= .002f;
                    }
                    else
                    {
                        m.alpha += .03f;
                    }
                    if (m.alphaGoingUp && m.alpha > 1)
                    {
                        m.alpha = 1;
                        m.alphaGoingUp = false;
                    }
                    if (m.scale <= 0 || m.alpha <= 0)
                    {
                        m = null;
                        // Stepping i back keeps the next sprite, now shifted into slot i, from
                        // being skipped.
                        miniRogues.RemoveAt(i);
                        --i;
                    }

                }
            }
        }

        void DrawRogues(SpriteBatch spriteBatch)
        {
            foreach (miniRogue m in miniRogues)
            {
                // Sprites are drawn in list order, so newer ones land on top of older ones.
                spriteBatch.Draw(backgroundTexture, m.position, null, new Color(Color.White, m.alpha),
                    m.rotation, RogueCenter, m.scale, SpriteEffects.None, 0);
            }
        }
    }
}
