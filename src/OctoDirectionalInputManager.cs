/*
 * Turns a gamepad's left stick and D-pad into one eight-way direction and publishes it through the
 * static fields of OctoDirectionalInput. Each Update sums the pressed directions, then takes a
 * move in two stages at least 100 ms apart. The first stage opens a pending move and clears
 * NewInput. The second stage adds the input again, clamps each axis, publishes the direction and
 * sets NewInput. A pending move that is not confirmed within 200 ms is dropped.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace rogue
{
    public class OctoDirectionalInputManager : GameComponent 
    {
	    public OctoDirectionalInputManager(Game g) : 
		    base(g) {

	    }

        /// <summary>
        /// Tick count in milliseconds when the pending move began, or 0 when none is pending, so
        /// the first press passes the wait check at once.
        /// </summary>
        private long TimeSinceFirstMove = 0;
        private bool HasStartedTimer = false;
        private PlayerIndex IndexToWatch = PlayerIndex.One;
        private TimeSpan TimeToWaitForConfirmMove = TimeSpan.FromSeconds(0.1);
        /// <summary>
        /// Directions summed over both stages of one move, so a diagonal can form when the second
        /// axis arrives late: Left (-1,0) then UpLeft (-1,-1) gives (-2,-1), which is clamped to
        /// (-1,-1).
        /// </summary>
        private Vector2 curDirection = Vector2.Zero;

	    public override void Update(GameTime gameTime)
	    {
		    base.Update(gameTime);
            IndexToWatch = OctoDirectionalInput.ControllingPlayer;
            GamePadState gpState = GamePad.GetState(IndexToWatch);

            // Stick and D-pad are both added, so holding Up on each gives (0,-2) until the clamp
            // at confirmation.
            Vector2 newInput = Vector2.Zero;

            if (gpState.IsButtonDown(Buttons.LeftThumbstickUp))
                newInput += Vector2Constants.Up;
            if (gpState.IsButtonDown(Buttons.LeftThumbstickLeft))
                newInput += Vector2Constants.Left;
            if (gpState.IsButtonDown(Buttons.LeftThumbstickRight))
                newInput += Vector2Constants.Right;
            if (gpState.IsButtonDown(Buttons.LeftThumbstickDown))
                newInput += Vector2Constants.Down;
            
            if (gpState.IsButtonDown(Buttons.DPadUp))
                newInput += Vector2Constants.Up;
            if (gpState.IsButtonDown(Buttons.DPadLeft))
                newInput += Vector2Constants.Left;
            if (gpState.IsButtonDown(Buttons.DPadRight))
                newInput += Vector2Constants.Right;
            if (gpState.IsButtonDown(Buttons.DPadDown))
                newInput += Vector2Constants.Down;

            if (newInput != Vector2.Zero)
            {
                // Environment.TickCount64 is in milliseconds; nothing is taken until 100 ms have
                // passed since the first press.
                if (Environment.TickCount64 > TimeSinceFirstMove + TimeToWaitForConfirmMove.TotalMilliseconds)
                {
                    if (!HasStartedTimer)
                    {
                        OctoDirectionalInput.NewInput = false;
                        HasStartedTimer = true;                        
                        TimeSinceFirstMove = Environment.TickCount64;
                        curDirection += newInput;
                    }
                    else
                    {
                        HasStartedTimer = false;
                        TimeSinceFirstMove = 0;
                        curDirection += newInput;

                        // Keeps each axis within -1..1; opposite presses such as Left plus Right
                        // cancel to 0 on that axis.
                        if (curDirection.X > 1)
                            curDirection.X = 1;
                        if (curDirection.X < -1)
                            curDirection.X = -1;
                        if (curDirection.Y > 1)
                            curDirection.Y = 1;
                        if (curDirection.Y < -1)
                            curDirection.Y = -1;

                        OctoDirectionalInput.NewInput = true;
                        OctoDirectionalInput.CurrentDirection = curDirection;
                        // Cleared so the next move starts from zero.
                        curDirection = Vector2.Zero;
                    }
                }
            }

            if (HasStartedTimer)  // Fixes an error where you just wiggle your stick and it keeps going left
            {
                // A wait of twice the confirm time, 200 ms: a first stage still pending by then is
                // discarded so it cannot merge into a later press.
                if (Environment.TickCount64 > TimeSinceFirstMove + TimeToWaitForConfirmMove.TotalMilliseconds * 2)
                {
                    curDirection = Vector2.Zero;
                    HasStartedTimer = false;
                    TimeSinceFirstMove = 0;
                }                
            }
        }
    }
}
