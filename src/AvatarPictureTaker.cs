/*
 * Renders the controlling player's avatar, posed holding a sword model, into a 128x128 texture for
 * use as the player sprite, and makes a black-and-white copy of it. Initialize must run first: it
 * stores the graphics device, loads a default player sprite with its monochrome copy, and loads
 * the sword. CreateAvatar starts a capture when the gamer has a valid avatar. Update then waits
 * for the avatar renderer to load, and after that for at least one more second with the Guide
 * hidden. Only then does it call TakePicture and hand both textures to PlayerSprites[0]. All state
 * is static, so only one avatar capture is tracked at a time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace rogue
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    class AvatarPictureTaker : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// True from CreateAvatar until the picture has been taken; Update does nothing with the
        /// capture while this is false.
        /// </summary>
        static bool WaitingToDrawAvatar = false;
        /// <summary>
        /// Stays true until Update first sees the renderer loaded, so the start tick is recorded
        /// only once.
        /// </summary>
        static bool waitingToDraw = false;
        /// <summary>
        /// True between the renderer loading and the picture being taken; it also gates the preview
        /// in Draw(SpriteBatch).
        /// </summary>
        static bool canDrawNow = false;
        static bool haveAvatarPicture = false;

        static public Texture2D AvatarPicture;
        static public Texture2D AvatarMonochromePicture;
        static GraphicsDevice graphicsDevice;
        public const int ImageWidth = 128;
        public const int ImageHeight = 128;
        static Model SwordModel;
        public AvatarPictureTaker(Game g)
            : base(g)
        {
            // A negative DrawOrder makes this draw before components left at the default order of
            // 0, and those then draw over its black clear.
            DrawOrder = -100;
        }

        public static void Initialize(GraphicsDevice gd, ContentManager content)
        {
            graphicsDevice = gd;
            AvatarPicture = new Texture2D(gd, ImageWidth, ImageHeight);
            AvatarMonochromePicture = new Texture2D(gd, ImageWidth, ImageHeight);
            AvatarPicture = content.Load<Texture2D>(@"sprites\player");
            // Passing false keeps the threshold result as it is, so bright pixels become white
            // rather than being swapped to black.
            AvatarMonochromePicture = Texture2DExtensions.Invert(AvatarPicture, false);
            SwordModel = content.Load<Model>(@"Sword");
        }

        public static void CreateAvatar()
        {
            // GetGamer returns null when no gamer is signed in on that index, so each step is
            // checked before the avatar description is used.
            if (Control.ControllingPlayer.GetGamer() != null && Control.ControllingPlayer.GetGamer().Avatar != null && Control.ControllingPlayer.GetGamer().Avatar.IsValid)
            {
                avatar = new Avatar(Control.ControllingPlayer.GetGamer().Avatar);
                WaitingToDrawAvatar = true;
                waitingToDraw = true;
            }
        }
        static Avatar avatar;
        static long TimeSinceGotAvatar;
        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (avatar != null)
                avatar.Update(gameTime);
            if (WaitingToDrawAvatar)
            {
                if (avatar != null && avatar.IsRendererLoaded)
                {
                    if (waitingToDraw)
                    {
                        // Records the tick at which the renderer was first seen loaded, which
                        // starts the one-second delay.
                        TimeSinceGotAvatar = Environment.TickCount;
                        waitingToDraw = false;
                        canDrawNow = true;
                    }
                }
                if (canDrawNow && WaitingToDrawAvatar && !Guide.IsVisible)
                {
                    // For example, if the renderer loaded at tick 50000, the picture is taken on
                    // the first Update at or after tick 51000 in which the Guide is hidden.
                    if (Environment.TickCount >= (TimeSinceGotAvatar + TimeSpan.FromSeconds(1).TotalMilliseconds))
                    {
                        WaitingToDrawAvatar = false;
                        TakePicture();
                        canDrawNow = false;
                        Player.PlayerSprites[0].texture = AvatarPicture;
                        Player.PlayerSprites[0].MonochromeTexture = AvatarMonochromePicture;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            if (avatar != null)
                avatar.Draw(gameTime);

			// The clear comes after the avatar draw, so the avatar drawn here does not remain on
			// the current target.
			graphicsDevice.Clear(Color.Black);
        }

        /// <summary>
        /// Becomes true the first time TakePicture runs and is never reset.
        /// </summary>
        public static bool HaveAvatarPicture
        {
            get { return haveAvatarPicture; }
        }
        public static void TakePicture()
        {
			bool HackLive = false;
			haveAvatarPicture = true;
			HackLive = true;
			if (HackLive)
			{
				avatar.StartAnimation(AvatarAnimationPreset.Celebrate, true);
				avatar.SetBoneTransforms_HoldSword();
				avatar.View = Matrix.CreateLookAt(new Vector3(0, 1, -1), new Vector3(0, 1, 0), Vector3.Up);
				// An aspect ratio of 1 matches the square 128x128 target. The camera sits one unit
				// behind the avatar at height 1 and looks straight at it.
				avatar.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(90f), 1f, .01f, 100f);
				// A zero time step applies the pose without advancing the animation. The update
				// pair is repeated once the renderer is loaded so the pose is applied to the
				// loaded renderer.
				avatar.UpdateManual(TimeSpan.Zero);
				avatar.Update(new GameTime());
				while (!avatar.IsRendererLoaded)
				{
					System.Threading.Thread.Sleep(0);
				}
				avatar.UpdateManual(TimeSpan.Zero);
				avatar.Update(new GameTime());
				// Depth24 lets the avatar and the sword depth-test against each other.
				RenderTarget2D rt = new RenderTarget2D(graphicsDevice, ImageWidth, ImageHeight, false, SurfaceFormat.Color, DepthFormat.Depth24);
				graphicsDevice.SetRenderTarget(rt);
				// A transparent clear leaves the background at alpha 0. Invert changes only pixels
				// with alpha above 0, so the background stays transparent in the monochrome copy
				// as well.
				graphicsDevice.Clear(Color.Transparent);
				avatar.Draw(new GameTime());
				// The sword is tilted 90 degrees about X and 25 degrees about Z, then moved to a
				// point near the avatar's hand. It uses the avatar's view and projection so the
				// two line up.
				Matrix swordMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(-90f)) *
					Matrix.CreateRotationZ(MathHelper.ToRadians(-25f)) *
					Matrix.CreateTranslation(0.0825f, 0.85f, -0.35f);
				DrawModel(SwordModel, Color.White, avatar.View, avatar.Projection, swordMatrix);
				// The target has to be unbound before it can be read as a texture.
				graphicsDevice.SetRenderTarget(null);

				// A RenderTarget2D is itself a Texture2D, so the rendered target is used directly
				// as the picture.
				AvatarPicture = rt;

				CreateMonochromePicture();
            }
        }
        private static void DrawModel(Model model, Color color, Matrix view, Matrix proj, Matrix world)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                // The foreach cast requires every effect on the model to be a BasicEffect. Every
                // mesh receives the same world, view and projection matrices.
                foreach (BasicEffect e in mesh.Effects)
                {
                    e.World = world;
                    e.View = view;
                    e.Projection = proj;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Convert the avatar picture into a monochrome picture we can use for spelunker sprites
        /// </summary>
        private static void CreateMonochromePicture()
        {
            AvatarMonochromePicture = Texture2DExtensions.Invert(AvatarPicture, false);
        }

        /// <summary>
        /// While a capture is pending, this redraws the live avatar and previews both pictures, the
        /// colour one at (200,200) and the monochrome one at (200,400).
        /// </summary>
        public static void Draw(SpriteBatch sb)
        {
            if (canDrawNow)
            {
                spb = sb;
                graphicsDevice.Clear(Color.Black);
                avatar.Update(new GameTime());
                avatar.Draw(new GameTime());
                sb.Begin();
                sb.Draw(AvatarPicture, new Vector2(200, 200), Color.White);
                sb.Draw(AvatarMonochromePicture, new Vector2(200, 400), Color.White);
                sb.End();
            }
        }
        static SpriteBatch spb;
    }
}
