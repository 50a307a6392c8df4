// Stand-in for the runtime half of the XNA sprite sheet sample (SpriteSheetRuntime), which no package
// serves here: one texture holding many named sprites, loaded with Content.Load<SpriteSheet>.
// The .xnb payload names the reader "SpriteSheetRuntime.SpriteSheetReader, DungeonAdventure" and holds:
// the texture (written as an object), an int count, then count times: string name, int x, y, width, height.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    /// <summary>
    /// A texture and the named rectangles of the sprites packed into it.
    /// </summary>
    public class SpriteSheet
    {
        private readonly Dictionary<string, Rectangle> sprites;

        internal SpriteSheet(Texture2D texture, Dictionary<string, Rectangle> sprites)
        {
            Texture = texture;
            this.sprites = sprites;
        }

        public Texture2D Texture { get; private set; }

        /// <summary>
        /// Where the named sprite lies in Texture. Names are case-sensitive; an unknown name throws
        /// KeyNotFoundException.
        /// </summary>
        public Rectangle SourceRectangle(string name)
        {
            Rectangle rectangle;
            if (!sprites.TryGetValue(name, out rectangle))
                throw new KeyNotFoundException("The sprite sheet has no sprite named \"" + name + "\".");
            return rectangle;
        }
    }

    /// <summary>
    /// Reads a SpriteSheet from an .xnb file. MonoGame finds it by the name written in the file,
    /// "SpriteSheetRuntime.SpriteSheetReader, DungeonAdventure", and needs the public parameterless
    /// constructor.
    /// </summary>
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            Texture2D texture = input.ReadObject<Texture2D>();
            int count = input.ReadInt32();
            Dictionary<string, Rectangle> sprites = new Dictionary<string, Rectangle>(count);
            for (int i = 0; i < count; i++)
            {
                string name = input.ReadString();
                int x = input.ReadInt32();
                int y = input.ReadInt32();
                int width = input.ReadInt32();
                int height = input.ReadInt32();
                sprites[name] = new Rectangle(x, y, width, height);
            }
            return new SpriteSheet(texture, sprites);
        }
    }
}
