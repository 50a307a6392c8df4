/*
 * Gamepad extension methods that read a Buttons value as a mix of digital buttons and at most one
 * analog direction or trigger. The digital flags go through the built-in state check. The first
 * analog flag found in a fixed order is compared against a tolerance the caller passes in, and the
 * press counts only if both parts hold. IsButtonUp repeats the same computation and returns its
 * negation, so for the same state and tolerance the two methods are always opposites.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace rogue
{
    public static class ExtensionMethods
    {
       
        /// <summary>
        /// perTolerance is the deflection or trigger pull an analog flag needs. Directions toward a
        /// negative axis pass at or below -perTolerance, and positive directions and triggers pass
        /// at or above +perTolerance. With 0.5, a left stick X of -0.6 satisfies LeftThumbstickLeft
        /// but -0.4 does not.
        /// </summary>
        public static bool IsButtonDown(this GamePadState gamePadState, Buttons button, float perTolerance)
        {
          
      
            // Masks out every analog flag, so only the face, shoulder, stick-click, D-pad, Start,
            // Back and BigButton bits reach the digital check.
            Buttons extractedButton = button & (Buttons.A |
                                    Buttons.B |
                                    Buttons.BigButton |
                                    Buttons.DPadDown |
                                    Buttons.DPadLeft |
                                    Buttons.DPadRight |
                                    Buttons.DPadUp |
                                    Buttons.LeftShoulder |
                                    Buttons.LeftStick |
                                    Buttons.Start |
                                    Buttons.Back |
                                    Buttons.X |
                                    Buttons.Y |
                                    Buttons.RightShoulder |
                                    Buttons.RightStick);
            // Resolves to GamePadState's own one-argument IsButtonDown, not to this extension,
            // because the extension needs a tolerance argument.
            bool IsDown = gamePadState.IsButtonDown(extractedButton);

            // numInput counts the analog flags tested and inputPresent counts how many passed. The
            // if/else chain tests at most one, so both stay within 0..1. With no analog flag both
            // stay 0 and the result rests on the digital check alone.
            int numInput = 0;
            int inputPresent = 0;

            // The order of this chain decides which analog flag wins when several are set: a value
            // holding both LeftThumbstickLeft and RightTrigger tests only the left stick X axis.
            if ((button & Buttons.LeftThumbstickLeft) == Buttons.LeftThumbstickLeft)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Left.X <= -perTolerance);
            }
            else if ((button & Buttons.LeftThumbstickRight) == Buttons.LeftThumbstickRight)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Left.X >= perTolerance);
            }
            else if ((button & Buttons.LeftThumbstickDown) == Buttons.LeftThumbstickDown)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Left.Y <= -perTolerance);
            }
            else if ((button & Buttons.LeftThumbstickUp) == Buttons.LeftThumbstickUp)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Left.Y >= perTolerance);
            }
            else if ((button & Buttons.RightThumbstickLeft) == Buttons.RightThumbstickLeft)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Right.X <= -perTolerance);
            }
            else if ((button & Buttons.RightThumbstickRight) == Buttons.RightThumbstickRight)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Right.X >= perTolerance);
            }
            else if ((button & Buttons.RightThumbstickDown) == Buttons.RightThumbstickDown)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Right.Y <= -perTolerance);
            }
            else if ((button & Buttons.RightThumbstickUp) == Buttons.RightThumbstickUp)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Right.Y >= perTolerance);
            }
            else if ((button & Buttons.LeftTrigger) == Buttons.LeftTrigger)
            {
                // Trigger values are compared only against +perTolerance, never against a negative
                // bound.
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.Triggers.Left >= perTolerance);
            }
            else if ((button & Buttons.RightTrigger) == Buttons.RightTrigger)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.Triggers.Right >= perTolerance);
            }
            // Example: button = A | RightTrigger, tolerance 0.5, A held and trigger at 0.7 gives
            // numInput 1 and inputPresent 1, so true. At a trigger of 0.3 inputPresent stays 0 and
            // the result is false.
            return IsDown && numInput == inputPresent;
        }
        /// <summary>
        /// Uses the same masking and analog test as IsButtonDown. The movement handlers check the
        /// current frame with one method and the previous frame with the other, so any rule changed
        /// here must change in both.
        /// </summary>
        public static bool IsButtonUp(this GamePadState gamePadState, Buttons button, float perTolerance)
        {
            Buttons extractedButton = button & (Buttons.A |
                                   Buttons.B |
                                   Buttons.BigButton |
                                   Buttons.DPadDown |
                                   Buttons.DPadLeft |
                                   Buttons.DPadRight |
                                   Buttons.DPadUp |
                                   Buttons.LeftShoulder |
                                   Buttons.LeftStick |
                                   Buttons.Start |
                                   Buttons.Back |
                                   Buttons.X |
                                   Buttons.Y |
                                   Buttons.RightShoulder |
                                   Buttons.RightStick);
            bool IsDown = gamePadState.IsButtonDown(extractedButton);

            int numInput = 0;
            int inputPresent = 0;

            if ((button & Buttons.LeftThumbstickLeft) == Buttons.LeftThumbstickLeft)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Left.X <= -perTolerance);
            }
            else if ((button & Buttons.LeftThumbstickRight) == Buttons.LeftThumbstickRight)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Left.X >= perTolerance);
            }
            else if ((button & Buttons.LeftThumbstickDown) == Buttons.LeftThumbstickDown)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Left.Y <= -perTolerance);
            }
            else if ((button & Buttons.LeftThumbstickUp) == Buttons.LeftThumbstickUp)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Left.Y >= perTolerance);
            }
            else if ((button & Buttons.RightThumbstickLeft) == Buttons.RightThumbstickLeft)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Right.X <= -perTolerance);
            }
            else if ((button & Buttons.RightThumbstickRight) == Buttons.RightThumbstickRight)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Right.X >= perTolerance);
            }
            else if ((button & Buttons.RightThumbstickDown) == Buttons.RightThumbstickDown)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Right.Y <= -perTolerance);
            }
            else if ((button & Buttons.RightThumbstickUp) == Buttons.RightThumbstickUp)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.ThumbSticks.Right.Y >= perTolerance);
            }
            else if ((button & Buttons.LeftTrigger) == Buttons.LeftTrigger)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.Triggers.Left >= perTolerance);
            }
            else if ((button & Buttons.RightTrigger) == Buttons.RightTrigger)
            {
                numInput++;
                inputPresent += Convert.ToInt32(gamePadState.Triggers.Right >= perTolerance);
            }
            // Negates the whole combined test, so a partly met input, such as the digital part
            // down with the stick short of the tolerance, counts as up.
            return !(IsDown && numInput == inputPresent);
        }
    }
}
