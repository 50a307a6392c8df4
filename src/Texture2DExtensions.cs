/*
 * Clone copies a texture's pixels into a new texture of the same size. Invert builds on Clone: it
 * reduces each non-transparent pixel to pure black or white and can swap the two. Alpha is never
 * changed, and fully transparent pixels are left as they were.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
    static class Texture2DExtensions
    {
        public static Texture2D Clone(Texture2D source)
        {
            Texture2D target = new Texture2D(source.GraphicsDevice, source.Width, source.Height);
            Color[] data = new Color[source.Width * source.Height];
            source.GetData<Color>(
            data);
            target.SetData(data);
            return target;
        }

        public static Texture2D Invert(this Texture2D source, bool invert)
        {
            Texture2D output = Clone(source);
            for (int x = 0; x < output.Width; x++)
            {
                for (int y = 0; y < output.Height; y++)
                {
                    // The preset white is overwritten by GetData, which reads this single pixel.
                    Color[] pixel = new Color[1] { Color.White };
                    output.GetData<Color>(0, new Rectangle(x, y, 1, 1),
                    pixel, 0, 1);
                    // Pixels with alpha 0 are skipped, so transparent areas stay exactly as they
                    // were.
                    if (pixel[0].A > 0)
                    {
                        // The brightest channel decides the result. For example, (200,50,30) has a
                        // maximum of 200, which is above 128, so it becomes white. (128,128,128)
                        // is not above 128, so it becomes black.
                        byte g = Math.Max(Math.Max(pixel[0].R,
                        pixel[0].G), pixel[0].B);
                        if (g > 128)
                        {
                            g = 1;
                        }
                        else
                        {
                            g = 0;
                        }
                        if (invert)
                        {
                            //Flip from black to white, and vice versa
                            if (g == 1)
                            {
                                g = 0;
                            }
                            else if (g == 0)
                            {
                                g = 1;
                            }
                        }
                        // g is 0 or 1 here, so each channel ends up at either 0 or 255.
                        pixel[0].R = (byte)(g * 255);
                        pixel[0].G = (byte)(g * 255);
                        pixel[0].B = (byte)(g * 255);
                        output.SetData<Color>(0, new Rectangle(x, y, 1, 1),
                        pixel, 0, 1);
                    }
                }
            }
            return output;
        }
    }
}
