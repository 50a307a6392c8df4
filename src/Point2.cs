/*
 * Mutable integer point whose X and Y can be shifted in place with Offset.
 */
namespace rogue
{
    public class Point2
    {
        public int X;
        public int Y;

        public Point2(int x, int y)
        {
            X = x;
            Y = y;
        }

        public Point2()
        {
        }

        public void Offset(int x, int y)
        {
            X += x;
            Y += y;
        }
    }
}
