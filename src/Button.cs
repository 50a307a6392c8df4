/*
 * Holds the data for one on-screen button prompt and makes field-by-field copies of single buttons
 * or whole lists. Copy assigns every field to a fresh instance, so the struct fields such as size
 * and overridePosition are duplicated, while the font and texture references stay shared with the
 * source button.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using rogue;

namespace rogue
{
    public class Button
    {
        public ButtonPromptsComponent.ButtonPromptPosition position;
        public string text;
        public int kind;
        public int id;
        public Vector2 size;
        public SpriteFont font;
        public Texture2D texture;
        public Vector2 overridePosition;
        public float Alpha;
        public bool Alive;

        public static Button Copy(Button b)
        {
            Button o =new Button();
            o.position = b.position;
            o.text = b.text;
            o.kind = b.kind;
            o.id = b.id;
            o.size = b.size;
            o.font = b.font;
            o.texture = b.texture;
            o.overridePosition = b.overridePosition;
            o.Alive = b.Alive;
            o.Alpha = b.Alpha;
            return o;
        }

        /// <summary>
        /// Returns a new list with the same length and order, each element built by Copy from the
        /// matching source element. A null list, or a null element passed on to Copy, throws.
        /// </summary>
        public static List<Button> CopyList(List<Button> list)
        {
            List<Button> copies = new List<Button>();
            foreach (Button b in list)
            {
                copies.Add(Copy(b));
            }
            return copies;
        }
    }
}
