/*
 * Builds glyph textures and one atlas texture from a SpriteFont. CreateFont first calls
 * CreateIndivTextures. That renders each name in CharBindingComponent.name and each capital letter
 * into its own 120-by-120 render target, kept in char_textures. CreateFont then sizes one large
 * texture, copies each glyph into consecutive cells and records each cell's top-left corner in
 * index. GetTexture reads the per-glyph dictionary, and FromName turns an index entry into a
 * source rectangle inside texture. All state is static, so CreateFont must run before FromName is
 * used.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace rogue
{
    static class FontTextureGenerator
    {
        /// <summary>
        /// Pixel size of one glyph cell, used both for each per-glyph render target and for each
        /// cell of the atlas.
        /// </summary>
        public const int width = 120, height = 120;
        public static Texture2D texture;
        /// <summary>
        /// Maps each tile name, and each letter in lowercase, to the top-left pixel of its cell in
        /// texture; filled by CreateFont.
        /// </summary>
        public static Dictionary<string, Vector2> index;
        /// <summary>
        /// Maps each tile name, and each letter in uppercase, to its own glyph texture. Keys must
        /// be distinct across both lists, since Dictionary.Add throws on a duplicate key.
        /// </summary>
        public static Dictionary<string, Texture2D> char_textures;
        public static List<string> alphabet = new List<string> 
        {
            "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", 
            "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", 
            "U", "V", "W", "X", "Y", "Z"
        };
        public class Chr 
        {
            public string name;
            public string chr;
            public Texture2D tex;
            public Chr(string name, string chr) { this.name = name; this.chr = chr; }
        }
        public static List<Chr> otherChars = new List<Chr>()
        {
            new Chr("stair", "%")
        };
        public static void CreateIndivTextures(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch, SpriteFont font)
        {
            char_textures = new Dictionary<string, Texture2D>();

            foreach (string name in CharBindingComponent.name)
            {
                bool invert = false;
                // The stair glyph is drawn black on a white cell instead of white on a transparent
                // one.
                if (name == "stair")
                    invert = true;
                Texture2D glyph = TextureFromString(graphicsDevice, font, spriteBatch, CharBindingComponent.GetCharFromTile(name), invert);
                char_textures.Add(name, glyph);
            }
            foreach (string name in alphabet)
            {
                Texture2D glyph = TextureFromString(graphicsDevice, font, spriteBatch, name, false);
                char_textures.Add(name, glyph);
            }
        }

        private static Texture2D TextureFromString(GraphicsDevice graphicsDevice, SpriteFont font, SpriteBatch spriteBatch, string s, bool invert)
        {
            // Each call makes a new render target, and that target itself is returned as the glyph
            // texture; setting the target back to null restores drawing to the back buffer.
            RenderTarget2D render_target = new RenderTarget2D(graphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.None);
            graphicsDevice.SetRenderTarget(render_target);
            if(!invert)
                graphicsDevice.Clear(Color.Transparent);
            else
                graphicsDevice.Clear(Color.White);
            spriteBatch.Begin();
            if(!invert)
                spriteBatch.DrawString(font, s, Vector2.Zero, Color.White);
            else
                spriteBatch.DrawString(font, s, Vector2.Zero, Color.Black);
            spriteBatch.End();
            graphicsDevice.SetRenderTarget(null);
            return render_target;
        }

        public static Texture2D GetTexture(string tileName)
        {
            Texture2D tex = null;
            // Linear search; returns null when tileName has no glyph.
            foreach (KeyValuePair<string, Texture2D> entry in char_textures)
            {
                if (entry.Key == tileName)
                {
                    tex = entry.Value;
                    break;
                }
            }
            return tex;
        }
        public static Rectangle FromName(string tileName)
        {
            // An unknown name keeps (0, 0), which is the first glyph's cell, so it yields that
            // glyph rather than an error.
            int x = 0, y = 0;
            foreach (KeyValuePair<string, Vector2> entry in index)
            {
                if (entry.Key == tileName)
                {
                    x = (int)entry.Value.X;
                    y = (int)entry.Value.Y;
                    break;
                }
            }
            return new Rectangle(x, y, width, height);
        }

        public static void CreateFont(SpriteFont fontToUse, SpriteBatch spriteBatch, GraphicsDevice graphicsDevice)
        {
            CreateIndivTextures(graphicsDevice, spriteBatch, fontToUse);

            index = new Dictionary<string, Vector2>();
            int max_width = 20, cur_width = 0, cur_height = 0;

            // Sizing pass: with n = names + 26 letters the loop runs n + 1 times, wrapping every
            // 20 steps and adding two rows per wrap. For example, with 4 tile names it runs 31
            // times and ends with cur_width 11 and cur_height 2. The padding below then gives a 14
            // by 22 cell atlas of 1680 by 2640 pixels.
            for (int i = 0; i <= CharBindingComponent.name.Length + alphabet.Count; i++)
            {
                cur_width++;
                if (cur_width >= max_width)
                {
                    cur_width = 0;
                    cur_height += 2;
                }
            }
            cur_width += 3;
            cur_height += 20;

            Vector2 size = new Vector2(cur_width * width, cur_height * height);

            texture = new Texture2D(graphicsDevice, (int)size.X, (int)size.Y);

            Vector2 cur_pos = Vector2.Zero;
            // Starting one cell to the left lets the first increment place the first glyph at (0,
            // 0).
            cur_pos.X -= width;
            for (int i = 0; i < CharBindingComponent.name.Length; i++)
            {
                cur_pos.X += width;
                // Rows wrap when X reaches the atlas width, so each row holds size.X / width
                // cells, 14 in the example above.
                if (cur_pos.X >= size.X)
                {
                    cur_pos.X = 0;
                    cur_pos.Y += height;
                }
                CopyRect(GetTexture(CharBindingComponent.name[i]), texture, new Vector2(width, height), Vector2.Zero, cur_pos);
                index.Add(CharBindingComponent.name[i], cur_pos);
            }
            // Letters continue from the last tile cell and are indexed in lowercase, while
            // char_textures keeps them uppercase.
            for (int i = 0; i < alphabet.Count; i++)
            {
                cur_pos.X += width;
                if (cur_pos.X >= size.X)
                {
                    cur_pos.X = 0;
                    cur_pos.Y += height;
                }
                CopyRect(GetTexture(alphabet[i]), texture, new Vector2(width, height), Vector2.Zero, cur_pos);
                index.Add(alphabet[i].ToLower(), cur_pos);
            }
        }
        /// <summary>
        /// Copies a size-sized block of pixels from source at src_pos into dest at dest_pos through
        /// a CPU-side array; both rectangles must lie inside their textures.
        /// </summary>
        private static void CopyRect(Texture2D source, Texture2D dest, Vector2 size, Vector2 src_pos, Vector2 dest_pos)
        {
            Rectangle surface_source = new Rectangle((int)src_pos.X, (int)src_pos.Y, (int)size.X, (int)size.Y);
            Color[] source_color = new Color[(int)(size.X * size.Y)];
            source.GetData<Color>(0, surface_source, source_color, 0, source_color.Length);

            Rectangle surface_dest = new Rectangle((int)dest_pos.X, (int)dest_pos.Y, (int)size.X, (int)size.Y);
            dest.SetData<Color>(0, surface_dest, source_color, 0, source_color.Length);
        }
    }
}
