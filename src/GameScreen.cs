using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
    /// <summary>
    /// A screen is a single layer on the ScreenManager's stack: a menu, the game itself, a popup
    /// message. It fades on over TransitionOnTime when added or uncovered, fades off over
    /// TransitionOffTime when covered or exiting, and is removed from the manager once it has
    /// finished fading off after ExitScreen.
    /// </summary>
    public abstract class GameScreen
    {
        #region Fields

        /// <summary>
        /// Kept from the last Update, for IsActive.
        /// </summary>
        bool otherScreenHasFocus;

        /// <summary>
        /// Environment.TickCount of the last Update in which this screen was not active; with
        /// InputState.LastActivityTick it gives TimeSinceActive.
        /// </summary>
        int inactiveTick = Environment.TickCount;

        /// <summary>
        /// While set, MenuScreen ignores input until inputDisabledUntil (a tick count) passes or
        /// EnableInput is called.
        /// </summary>
        bool inputDisabled;
        int inputDisabledUntil;

        Texture2D blank;

        #endregion

        #region Properties

        /// <summary>
        /// Popups leave the screens beneath them active and drawn instead of making them fade off.
        /// </summary>
        public bool IsPopup { get; protected set; }

        /// <summary>
        /// How long the screen takes to fade on. Zero means it is on at once.
        /// </summary>
        public TimeSpan TransitionOnTime { get; protected set; } = TimeSpan.Zero;

        /// <summary>
        /// How long the screen takes to fade off. With zero, ExitScreen removes it at once.
        /// </summary>
        public TimeSpan TransitionOffTime { get; protected set; } = TimeSpan.Zero;

        /// <summary>
        /// 0 when fully on, 1 when fully off. A new screen starts at 1 and fades on.
        /// </summary>
        public float TransitionPosition { get; protected set; } = 1f;

        /// <summary>
        /// The transition as an opacity from 0 (fully off) to 255 (fully on). An int rather than a
        /// byte: MonoGame's Color has both (int, int, int, int) and (byte, byte, byte, byte)
        /// constructors, and new Color(255, 255, 255, TransitionAlpha) is ambiguous with a byte.
        /// </summary>
        public int TransitionAlpha
        {
            get { return 255 - (int)Math.Round(MathHelper.Clamp(TransitionPosition, 0f, 1f) * 255f); }
        }

        /// <summary>
        /// The transition as an opacity from 0 (off) to 1 (fully on), for new Color(color, Alpha).
        /// </summary>
        public float Alpha
        {
            get { return 1f - MathHelper.Clamp(TransitionPosition, 0f, 1f); }
        }

        /// <summary>
        /// Set by Update from the transition. Subclasses may force it: the attract-mode game keeps
        /// itself Active so it runs and draws beneath the menus.
        /// </summary>
        public ScreenState ScreenState { get; protected set; } = ScreenState.TransitionOn;

        /// <summary>
        /// Set by ExitScreen. The screen fades off and removes itself when the fade ends.
        /// AddScreen clears it, so a screen that exited can be added again.
        /// </summary>
        public bool IsExiting { get; protected internal set; }

        /// <summary>
        /// True while the screen is on or fading on and no screen above it has taken the input
        /// focus (and the game window has the focus).
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (ScreenState == ScreenState.TransitionOn ||
                        ScreenState == ScreenState.Active);
            }
        }

        /// <summary>
        /// The manager this screen belongs to; set by ScreenManager.AddScreen.
        /// </summary>
        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The player the screen was opened for, or null when any player may use it. Set by
        /// ScreenManager.AddScreen.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        /// <summary>
        /// The ScreenManager's shared sprite batch.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return ScreenManager.SpriteBatch; }
        }

        /// <summary>
        /// The game's shared content manager. It is never unloaded by a screen: static content
        /// loaded through one screen (MainLoadingScreen loads the items, the player and the menus'
        /// textures) must outlive it.
        /// </summary>
        public ContentManager Content
        {
            get { return ScreenManager.Game.Content; }
        }

        /// <summary>
        /// The title-safe part of the viewport, where text and HUD are placed. Empty before the
        /// screen has a manager and a graphics device.
        /// </summary>
        public Rectangle SafeRect
        {
            get
            {
                if (ScreenManager == null || ScreenManager.GraphicsDevice == null)
                    return Rectangle.Empty;

                return ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            }
        }

        /// <summary>
        /// The current time in milliseconds, on the same clock as Environment.TickCount, so it can
        /// be compared with TimeSinceStart and with tick counts the screens store themselves. Safe
        /// to read from worker threads.
        /// </summary>
        public int Millisecs
        {
            get { return Environment.TickCount; }
        }

        /// <summary>
        /// Environment.TickCount when the screen was constructed, set again when its content loads
        /// (when it is added to the manager) and by ScreenManager.ResetGameScreenTime. Screens
        /// ignore input until some milliseconds past it.
        /// </summary>
        public int TimeSinceStart { get; set; } = Environment.TickCount;

        /// <summary>
        /// Milliseconds since the screen became active or the player last touched a key, button,
        /// stick or trigger, whichever is later. 0 while the screen is not active.
        /// </summary>
        public int TimeSinceActive
        {
            get
            {
                int now = Environment.TickCount;
                return Math.Min(unchecked(now - inactiveTick), unchecked(now - InputState.LastActivityTick));
            }
        }

        /// <summary>
        /// A white texture ("blank") to draw boxes and lines with, tinted by the draw colour.
        /// </summary>
        public Texture2D Blank
        {
            get
            {
                if (blank == null || blank.IsDisposed)
                    blank = Content.Load<Texture2D>("blank");
                return blank;
            }
        }

        /// <summary>
        /// When set, a MenuScreen shows the selected entry's ToolTip under the menu.
        /// </summary>
        public bool EnableToolTips { get; protected set; }

        /// <summary>
        /// False between DisableInput and either EnableInput or the end of the time given to
        /// DisableInput.
        /// </summary>
        protected bool IsInputEnabled
        {
            get
            {
                if (inputDisabled && unchecked(Environment.TickCount - inputDisabledUntil) >= 0)
                    inputDisabled = false;
                return !inputDisabled;
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Load graphics content for the screen. Called by ScreenManager.AddScreen, or by the
        /// manager's own LoadContent for screens added before the game initialized.
        /// </summary>
        public virtual void LoadContent()
        {
            TimeSinceStart = Environment.TickCount;
        }

        /// <summary>
        /// Unload content for the screen. Called when the screen is removed from the manager. The
        /// shared Content is left loaded.
        /// </summary>
        public virtual void UnloadContent() { }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Runs the transition. Unlike HandleInput, this is called for every screen on the stack,
        /// whether it is active, covered or fading off.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                // Fade off, then leave the manager.
                ScreenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // A non-popup screen above: fade off and stay hidden.
                if (UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenState = ScreenState.TransitionOff;
                else
                    ScreenState = ScreenState.Hidden;
            }
            else
            {
                // Uncovered: fade on and become active.
                if (UpdateTransition(gameTime, TransitionOnTime, -1))
                    ScreenState = ScreenState.TransitionOn;
                else
                    ScreenState = ScreenState.Active;
            }

            if (!IsActive)
                inactiveTick = Environment.TickCount;
        }

        /// <summary>
        /// Moves TransitionPosition towards 1 (direction 1) or 0 (direction -1) by the share of
        /// time this frame took. Returns false once the end has been reached.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            if (time <= TimeSpan.Zero)
                transitionDelta = 1f;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                                          time.TotalMilliseconds);

            TransitionPosition += transitionDelta * direction;

            if ((direction < 0 && TransitionPosition <= 0f) ||
                (direction > 0 && TransitionPosition >= 1f))
            {
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0f, 1f);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lets the screen respond to input. Called only for the topmost screen that is active or
        /// fading on, once per frame.
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        /// <summary>
        /// Draws the screen. Not called while the screen is Hidden.
        /// </summary>
        public virtual void Draw(GameTime gameTime) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Tells the screen to go away. With no TransitionOffTime it is removed at once; otherwise
        /// it is marked IsExiting, fades off and then removes itself. Calling it again while the
        /// screen is leaving, or after it has gone, does nothing more.
        /// </summary>
        public void ExitScreen()
        {
            IsExiting = true;

            if (TransitionOffTime <= TimeSpan.Zero && ScreenManager != null &&
                Array.IndexOf(ScreenManager.GetScreens(), this) >= 0)
            {
                ScreenManager.RemoveScreen(this);
            }
        }

        /// <summary>
        /// Makes the screen ignore input for the given time, or until EnableInput is called.
        /// </summary>
        public void DisableInput(TimeSpan duration)
        {
            inputDisabled = true;
            inputDisabledUntil = unchecked(Environment.TickCount + (int)duration.TotalMilliseconds);
        }

        /// <summary>
        /// Ends a DisableInput early.
        /// </summary>
        public void EnableInput()
        {
            inputDisabled = false;
        }

        /// <summary>
        /// Draws a filled box with an outline of outlineSize pixels inside its edge and a black
        /// shadow offset shadowSize pixels down and right. Call between SpriteBatch.Begin and End.
        /// The shadow is 30% as opaque as the background colour.
        /// </summary>
        public void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D texture, Rectangle rectangle,
                                    int outlineSize, int shadowSize,
                                    Color backgroundColor, Color outlineColor)
        {
            if (shadowSize > 0)
            {
                Rectangle shadow = rectangle;
                shadow.Offset(shadowSize, shadowSize);
                spriteBatch.Draw(texture, shadow, new Color(0, 0, 0, backgroundColor.A * 3 / 10));
            }

            spriteBatch.Draw(texture, rectangle, backgroundColor);

            if (outlineSize > 0)
            {
                // Left, right, top and bottom edges, all inside the rectangle.
                spriteBatch.Draw(texture, new Rectangle(rectangle.Left, rectangle.Top, outlineSize, rectangle.Height), outlineColor);
                spriteBatch.Draw(texture, new Rectangle(rectangle.Right - outlineSize, rectangle.Top, outlineSize, rectangle.Height), outlineColor);
                spriteBatch.Draw(texture, new Rectangle(rectangle.Left, rectangle.Top, rectangle.Width, outlineSize), outlineColor);
                spriteBatch.Draw(texture, new Rectangle(rectangle.Left, rectangle.Bottom - outlineSize, rectangle.Width, outlineSize), outlineColor);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The colour faded with the screen's transition: its own alpha times Alpha. The result is
        /// not premultiplied, like new Color(color, alpha).
        /// </summary>
        protected Color GetColor(Color color)
        {
            return new Color(color, (color.A / 255f) * Alpha);
        }

        /// <summary>
        /// An opacity (clamped to 0..1) faded with the screen's transition.
        /// </summary>
        protected float GetAlpha(float alpha)
        {
            return MathHelper.Clamp(alpha, 0f, 1f) * Alpha;
        }

        #endregion
    }
}
