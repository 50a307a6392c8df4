/*
 * Stacks formatted text notifications down the screen, fading each one in, holding it, fading it
 * out and then dropping it. ShowMessage appends a message after the last one. Update ages every
 * message and eases its drawn position toward its current slot, and Draw renders each with a drop
 * shadow, taking the alpha from its age. Update, Draw and ShowMessage share one lock around the
 * list. The instance registers itself as the IMessageDisplay service, and UpdateFont can swap the
 * static font later.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
    internal class MessageDisplayComponent :
        DrawableGameComponent, IMessageDisplay
    {
        private readonly List<NotificationMessage> messages =
            new List<NotificationMessage>();

       /// <summary>
       /// Turning EnableUpdate off freezes ages and positions, so messages neither move nor expire;
       /// turning EnableDraw off hides them without changing them.
       /// </summary>
       public static bool EnableDraw = true;
       public static bool EnableUpdate = true;

        /// <summary>
        /// A message lives showTime + fadeOutTime, 5.5 s in all: it fades in over 0.25 s, stays
        /// fully opaque until 5 s, then fades out over 0.5 s.
        /// </summary>
        private static readonly TimeSpan fadeInTime = TimeSpan.FromSeconds(0.25);
        private static readonly TimeSpan showTime = TimeSpan.FromSeconds(5.0);
        private static readonly TimeSpan fadeOutTime = TimeSpan.FromSeconds(0.5);
        private static readonly Rectangle SafeArea =
            new Rectangle(128, 72, 1023, 575); 
            

        private SpriteBatch spriteBatch;
        private static SpriteFont font;
        private Texture2D blank;
        private static Game stgame;

        private readonly object syncObject = new object(); 

        public MessageDisplayComponent(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IMessageDisplay), this);
            stgame = game;
        }

        /// <summary>
        /// Needs an instance constructed first, since it loads through the static game reference
        /// the constructor sets. A preference other than the two handled leaves the current font in
        /// place.
        /// </summary>
        public static void UpdateFont()
        {
            switch (ColorPref.MessageDisplayFont)
            {
                case MessageDisplayFont.Retro:
                    font = stgame.Content.Load<SpriteFont>("menufont");
                    break;
                case MessageDisplayFont.Readable:
                    font = stgame.Content.Load<SpriteFont>("Fonts\\ControllerText");
                    break;
            }
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("Fonts\\ControllerText");
            blank = Game.Content.Load<Texture2D>("blank");
        }

        public override void Update(GameTime gameTime)
        {
            lock (syncObject) 
            {
                if(EnableUpdate) 
                {
                    int i = 0;
                    // position is the slot counter. It grows only for messages still within
                    // showTime, so a message that has begun fading gives up its slot and the
                    // messages after it slide up.
                    float position = 0;
                    while (i < messages.Count)
                    {
                        NotificationMessage message = messages[i];

                        float diff = position - message.Position;
                        // Each frame a message closes twice the elapsed seconds' share of its gap,
                        // capped at the whole gap. At 60 frames per second that is about 3.3% of
                        // the remaining distance per frame.
                        float moveby = (float)gameTime.ElapsedGameTime.TotalSeconds * 2;
                        message.Position += diff * Math.Min(moveby, 1);

                        message.Age += gameTime.ElapsedGameTime;

                        // Expired messages are removed in place without advancing i, so the next
                        // message shifts into index i and is still handled in this pass.
                        if (message.Age < showTime + fadeOutTime)
                        {
                            i++;
                            if (message.Age < showTime)
                            {
                                position++;
                            }
                        }
                        else
                            messages.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Setting every age to showTime starts each message's fade-out now, so they all vanish
        /// over the next 0.5 s rather than at once.
        /// </summary>
        public void RemoveMessages() 
        {
            if (messages.Count == 0)
                return; //work pointlessly the rest of the time
            foreach (var message in messages) 
            {
                message.Age = showTime;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            lock (syncObject) 
            {
                if (EnableDraw) 
                {
                    if (messages.Count == 0)
                        return; //work pointlessly the rest of the time

                    
                    Vector2 position = new Vector2(SafeArea.Left,SafeArea.Top);

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    foreach (NotificationMessage message in messages)
                    {
                        byte alpha = 255; // opacity

                    
                        if (message.Age < fadeInTime)
                        {
                            // Example: at an age of 0.125 s, alpha is 255 * 0.125 / 0.25 = 127.
                            alpha =
                                (byte)
                                ((255 * message.Age.TotalSeconds) / fadeInTime.TotalSeconds);
                        }
                        else if (message.Age > showTime)
                        {
                        
                            // fadeAge is the time left before removal. At an age of 5.25 s it is
                            // 0.25 s, giving alpha 127, and it reaches 0 at 5.5 s.
                            TimeSpan fadeAge = showTime + fadeOutTime - message.Age;
                            alpha =
                                (byte)
                                ((255 * fadeAge.TotalSeconds) / fadeOutTime.TotalSeconds);
                        }

                        // Rows sit 0.75 line spacing apart to match the 0.75 draw scale, starting
                        // 80 pixels down. A fractional Position draws between rows while the
                        // message slides.
                        position.Y = 80 + message.Position * font.LineSpacing * .75f; 

                        Vector2 origin = Vector2.Zero;
                        origin.Y = 0;

                        spriteBatch.DrawString(font,
                            message.Text, position + new Vector2(1f, 1f),
                            new Color(0, 0, 0, (int)alpha), 0.0f, origin, 0.75f,
                            SpriteEffects.None, 0.0f); // drop the shadow

                        spriteBatch.DrawString(font,
                            message.Text, position,
                            new Color(255, 255, 255, (int)alpha), 0.0f, origin, 0.75f,
                            SpriteEffects.None, 0.0f); // message is brighter
                    }

                    spriteBatch.End();
                }
                     
            }
        }

        public void ShowMessage(string message, params object[] parameters)
        {
            string text = string.Format(message, parameters);

            lock (syncObject)
            {
                // The new message starts at an index equal to the list count, below every existing
                // message. If some are fading out, Update then eases it up into its real slot.
                var nextHighestPosition = messages.Count;
                messages.Add(new NotificationMessage(text, nextHighestPosition));
            }
        }

        private class NotificationMessage
        {
            public string Text;
            public float Position;
            public TimeSpan Age;

            public NotificationMessage(string text, float position)
            {
                Text = text;
                Position = position;
                Age = TimeSpan.Zero;
            }
        }

        
    }
}
