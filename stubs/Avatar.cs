// Stand-in for the wrapper over the console's avatar renderer, a host that can't be had here:
// the renderer counts as loaded at once and draws nothing.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
    public class Avatar
    {
        public Matrix View = Matrix.Identity;
        public Matrix Projection = Matrix.Identity;

        public static void Initialize(GraphicsDevice device, ContentManager content) { }

        public Avatar(AvatarDescription description) { }

        public bool IsRendererLoaded { get { return true; } }

        public void StartAnimation(AvatarAnimationPreset preset, bool loop) { }

        public void SetBoneTransforms_HoldSword() { }

        public void UpdateManual(System.TimeSpan elapsed) { }

        public void Update(GameTime gameTime) { }

        public void Draw(GameTime gameTime) { }
    }
}
