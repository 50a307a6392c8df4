/*
 * Mutable integer width and height pair; Offset grows or shrinks both in place, by two separate
 * amounts or by another Size.
 */
namespace rogue
{
    public class Size
    {
        public int Width;
        public int Height;

        public Size(int w, int h)
        {
            Width = w;
            Height = h;
        }

        public Size()
        {
        }

        public void Offset(int x, int y)
        {
            Width += x;
            Height += y;
        }

        public void Offset(Size s)
        {
            Width += s.Width;
            Height += s.Height;
        }
    }
}
