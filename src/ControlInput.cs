using Microsoft.Xna.Framework;

namespace rogue
{
    /// <summary>
    /// One frame of input, built by Control.Update. Velocity is the movement for this frame, dir
    /// the direction held; buttonhit_ flags are presses and buttondown_ flags are held buttons.
    /// </summary>
    public struct ControlInput
    {
        public Vector2 Velocity;
        public Vector2 dir;

        public bool buttondown_A;
        public bool buttondown_X;

        public bool buttonhit_A;
        public bool buttonhit_B;
        public bool buttonhit_X;
        public bool buttonhit_Y;
        public bool buttonhit_start;
        public bool buttonhit_select;
        public bool buttonhit_leftstick;
        public bool buttonhit_leftshoulder;
        public bool buttonhit_rightshoulder;
        public bool buttonhit_zoomin;
        public bool buttonhit_zoomout;
        public bool buttonhit_zoomdefault;
    }
}
