/*
 * Turns gamepad input into a snapped direction and draws eight arrows around a point, enlarging
 * the arrow that matches it. Update uses the left stick when any axis reaches 0.1 in either
 * direction, and otherwise the D-pad. It then snaps each axis to -1, 0 or 1, and Draw compares
 * each arrow's vector with that result. All state is static, so Load must run before Draw, and
 * Update before Draw each frame for the highlight to follow input.
 */
namespace rogue
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Content;

    public class RadialMoveMenu 
    {
        private static Vector2 curDir = Vector2.Zero;
        public static float Size = 0.25f;
        private static float alpha = 1f;
        /// <summary>
        /// Y points up, as the stick reports it; DirectionNormalized returns the same vector with Y
        /// negated, matching screen coordinates.
        /// </summary>
        public static Vector2 Direction
        {
            get { return curDir; }
        }

        public static Vector2 DirectionNormalized
        {
            get { return new Vector2(curDir.X, -curDir.Y); }
        }
        private static Texture2D arrow;
        private static Vector2 arrow_center;
        public static void Load(ContentManager content)
        {
            arrow = content.Load<Texture2D>("arrow");
            arrow_center = new Vector2(arrow.Width / 2, arrow.Height / 2);
        }
        public static void Update(GamePadState gamePad)
        {
            // Example: a stick at (0.12, 0.05) passes the 0.1 test and replaces the D-pad, but
            // snapping at 0.15 then turns it into zero.
            float thumb_stick_threshold = 0.1f;

            // if the thumbstick is engaged then it will override the dpad.
            if (gamePad.ThumbSticks.Left.X >= thumb_stick_threshold
                || gamePad.ThumbSticks.Left.X <= -thumb_stick_threshold
                || gamePad.ThumbSticks.Left.Y >= thumb_stick_threshold
                || gamePad.ThumbSticks.Left.Y <= -thumb_stick_threshold)
                curDir = gamePad.ThumbSticks.Left;
            else
                curDir = GetDirFromDPad(gamePad);
            NormalizeDir();
        }
        private static Vector2 GetDirFromDPad(GamePadState gamePad)
        {
            // Opposite D-pad presses cancel, for example Up and Down together give Y = 0.
            Vector2 dpad_dir = Vector2.Zero;
            if (gamePad.DPad.Up == ButtonState.Pressed)
                dpad_dir.Y += 1;
            if (gamePad.DPad.Down == ButtonState.Pressed)
                dpad_dir.Y -= 1;
            if (gamePad.DPad.Left == ButtonState.Pressed)
                dpad_dir.X -= 1;
            if (gamePad.DPad.Right == ButtonState.Pressed)
                dpad_dir.X += 1;
            return dpad_dir;
        }
        private static void NormalizeDir()
        {
            // Each axis snaps on its own, so (0.6, -0.3) becomes the diagonal (1, -1).
            float threshold = .15f;
            Vector2 new_dir = Vector2.Zero;
            if (curDir.X < -threshold)
                new_dir.X += -1;

            if (curDir.X > threshold)
                new_dir.X += 1;

            if (curDir.Y < -threshold)
                new_dir.Y += -1;

            if (curDir.Y > threshold)
                new_dir.Y += 1;

            curDir = new_dir;
        }
        public static void Draw(SpriteBatch spriteBatch, Vector2 position, float alpha2)
        {
            alpha = alpha2;
            float s = Size;
            // With Size 0.25, side arrows sit 55 pixels out and diagonal ones 38.5 pixels along
            // each axis, about 54 pixels away. Positions use screen Y-down, while the last
            // argument is the Y-up direction compared with curDir.
            float far = 220 * s;
            float corner_far = far * .7f;
            DrawArrow(spriteBatch, position + Vector2.UnitY * far, MathHelper.ToRadians(180), s, -Vector2.UnitY);
            DrawArrow(spriteBatch, position + Vector2.UnitX * corner_far + -Vector2.UnitY * corner_far, MathHelper.ToRadians(45), s, Vector2.UnitX + Vector2.UnitY);
            DrawArrow(spriteBatch, position + Vector2.UnitX * far, MathHelper.ToRadians(90), s, Vector2.UnitX);
            DrawArrow(spriteBatch, position + Vector2.UnitX * corner_far + Vector2.UnitY * corner_far, MathHelper.ToRadians(135), s, Vector2.UnitX + -Vector2.UnitY);
            DrawArrow(spriteBatch, position + -Vector2.UnitY * far, MathHelper.ToRadians(0), s, Vector2.UnitY);
            DrawArrow(spriteBatch, position - Vector2.UnitX * corner_far + Vector2.UnitY * corner_far, MathHelper.ToRadians(225), s, -Vector2.UnitX + -Vector2.UnitY);
            DrawArrow(spriteBatch, position - Vector2.UnitX * far, MathHelper.ToRadians(270), s, -Vector2.UnitX);
            DrawArrow(spriteBatch, position - Vector2.UnitX * corner_far + -Vector2.UnitY * corner_far, MathHelper.ToRadians(-45), s, -Vector2.UnitX + Vector2.UnitY);
        }

        private static void DrawArrow(SpriteBatch spriteBatch, Vector2 pos, float radians, float arrow_scale, Vector2 unitVector)
        {
            // Exact equality works because curDir components are snapped to whole numbers; a zero
            // direction highlights no arrow.
            if (unitVector == curDir)
                arrow_scale *= 1.5f;
            spriteBatch.Draw(arrow, pos, null, new Color(Color.White, alpha), radians, arrow_center, arrow_scale, SpriteEffects.None, 0);
        }
    }
}
