/*
 * Loads one sprite font and draws strings with it, scaled by size times 0.025, so size 40 draws at
 * the font's own size and size 20 at half; Load must run before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SpriteSheetRuntime;

namespace rogue
{
    public class LevelFontRenderingComponent
    {
        private static SpriteFont font;

        public static void Load(ContentManager content)
        {
            font = content.Load<SpriteFont>(@"Fonts\LevelFonts\fnt17");        
        }

        public static void Draw(SpriteBatch spriteBatch, Vector2 startPos, string chr, Color color, int size)
        {
            spriteBatch.DrawString(font, chr, startPos, color, 0.0f, Vector2.Zero, size * 0.025f, SpriteEffects.None, 0.0f); 
        }

    }
}
