/*
 * Turns held gamepad buttons, keys and two-button chords into auto-repeating input pulses. A
 * handler fires on the frame a press starts and stays quiet until the first delay has passed since
 * that press. After that it fires again each time the second delay has passed since its last
 * repeat, with both delays read from Control at every check. ShowAnyActivity switches what a
 * handler reports from these pulses to simply being held. MovementHandlerWrapper owns the
 * handlers; its Update methods must run once per frame before IsActive is read, and it clears
 * single-button pulses for buttons taken by an active chord.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;


namespace rogue
{
    //for buttons
    class MovementHandler_Buttons
    {
        Buttons button;
        GamePadState prevGamePadState;
        /// <summary>
        /// activeThisFrame is the repeat pulse, while activeAtAll is true on every frame the button
        /// is held; each Update recomputes both.
        /// </summary>
        bool activeThisFrame;
        public bool ShowAnyActivity;

        int firstTime;
        bool setFirstTime;
        long secondTime;

        public MovementHandler_Buttons(Buttons ButtonToHandle, TimeSpan FirstDelay, TimeSpan SecondDelay)
        {
            button = ButtonToHandle;
        }
    
        public Buttons Button
        {
            get { return button; }
        }

        bool activeAtAll;

        public bool IsActive
        {
            get
            {
                if (ShowAnyActivity)
                    return activeAtAll;
                else
                    return activeThisFrame;
            }
            // The setter writes only the pulse, not activeAtAll, so clearing it changes IsActive
            // only while ShowAnyActivity is false.
            set { activeThisFrame = value; }
        }
        TimeSpan firstDelay { get { return Control.Delay_FirstPressed; } }
        TimeSpan secondDelay { get { return Control.Delay_SecondPressed; } }

        public void Update(GamePadState gamePad)
        {
            activeThisFrame = false;
            activeAtAll = false;
            // With 0.5, an analog direction or trigger counts as held from half deflection onward.
            if (gamePad.IsButtonDown(button, 0.5f))
            {
                if (!setFirstTime)
                {
                    firstTime = Environment.TickCount;
                    setFirstTime = true;
                }
                // Comparing against last frame's state makes the first frame of a press fire at
                // once, before any delay.
                if (prevGamePadState.IsButtonUp(button, 0.5f))
                {
                    activeThisFrame = true;
                }
                else if (Environment.TickCount >= firstTime + firstDelay.TotalMilliseconds)
                {
                    // Example with delays of 500 ms and 100 ms: pressed at tick 1000, the button
                    // pulses at 1000, stays quiet while held until 1500, then pulses whenever 100
                    // ms have passed since its last repeat.
                    if (Environment.TickCount64 >= secondTime + secondDelay.TotalMilliseconds)
                    {
                        secondTime = Environment.TickCount64;
                        activeThisFrame = true;
                    }
                }
                activeAtAll = true;
            }
            else
            {
                // Releasing clears setFirstTime, so the next press starts a fresh first delay.
                setFirstTime = false;
                activeThisFrame = false;
                activeAtAll = false;
            }
            // Stored after the checks so that the next Update compares against this frame.
            prevGamePadState = gamePad;

        }
    }

    //for keys
    class MovementHandler_Keys
    {
        Keys key;
        KeyboardState prevKeyboardState;
        bool activeThisFrame;
        public bool ShowAnyActivity;

        int firstTime;
        bool setFirstTime;
        long secondTime;

        public MovementHandler_Keys(Keys KeyToHandle, TimeSpan FirstDelay, TimeSpan SecondDelay)
        {
            key = KeyToHandle;
        }
        public Keys Key
        {
            get { return key; }
        }

        bool activeAtAll;

        public bool IsActive
        {
            get
            {
                if (ShowAnyActivity)
                    return activeAtAll;
                else
                    return activeThisFrame;
            }
        }

        TimeSpan firstDelay { get { return Control.Delay_FirstPressed; } }
        TimeSpan secondDelay { get { return Control.Delay_SecondPressed; } }

        /// <summary>
        /// Uses the same timing as the button handler but reads keyboard state; activeAtAll is set
        /// as soon as the key is found down.
        /// </summary>
        public void Update(KeyboardState keyboard)
        {
            activeThisFrame = false;
            activeAtAll = false;
            if (keyboard.IsKeyDown(Key))
            {
                activeAtAll = true;
                if (!setFirstTime)
                {
                    firstTime = Environment.TickCount;
                    setFirstTime = true;
                }
                if (prevKeyboardState.IsKeyUp(Key))
                {
                    activeThisFrame = true;
                }
                else if (Environment.TickCount >= firstTime + firstDelay.TotalMilliseconds)
                {
                    if (Environment.TickCount64 >= secondTime + secondDelay.TotalMilliseconds)
                    {
                        secondTime = Environment.TickCount64;
                        activeThisFrame = true;
                    }
                }
            }
            else
            {
                setFirstTime = false;
                activeThisFrame = false;
                activeAtAll = false;
            }
            prevKeyboardState = keyboard;
        }

    }

    /// <summary>
    /// Gives each button its own sub-handler, and fires the pair from their combined state with its
    /// own first-delay and repeat timing.
    /// </summary>
    class MovementHandler_DualButtons
    {
        public Buttons Button1, Button2;


        MovementHandler_Buttons mh1, mh2;

        bool haveCanceled;

        int firstTime;
        bool setFirstTime;
        long secondTime;

        bool activeThisFrame;

        bool activeAtAll;

        public bool ShowAnyActivity;

        public MovementHandler_DualButtons(Buttons b1, Buttons b2)
        {
            Button1 = b1;
            Button2 = b2;

            mh1 = new MovementHandler_Buttons(Button1, TimeSpan.FromSeconds(.5), TimeSpan.FromSeconds(.1));
            mh2 = new MovementHandler_Buttons(Button2, TimeSpan.FromSeconds(.5), TimeSpan.FromSeconds(.1));
        }

        public bool ActiveThisFrame
        {
            get
            {
                if (ShowAnyActivity)
                    return activeAtAll;
                else
                    return activeThisFrame;
            }
        }
        TimeSpan firstDelay { get { return Control.Delay_FirstPressed; } }
        TimeSpan secondDelay { get { return Control.Delay_SecondPressed; } }

        bool pairInactiveLastFrame;

        public bool Update(GamePadState gamePad)
        {
            // Copying ShowAnyActivity down decides what the sub-handlers report. In pulse mode
            // both must pulse on the same frame for the pair to count; in activity mode both need
            // only be held.
            mh1.ShowAnyActivity = this.ShowAnyActivity;
            mh2.ShowAnyActivity = this.ShowAnyActivity;
            bool bothDown = false;
            activeThisFrame = false;
            activeAtAll = false;

            mh1.Update(gamePad);
            mh2.Update(gamePad);
            // activeAtAll comes straight from the raw state at half tolerance, whatever the
            // sub-handlers report.
            activeAtAll = gamePad.IsButtonDown(Button1, 0.5f) && gamePad.IsButtonDown(Button2, 0.5f);

            if (mh1.IsActive && mh2.IsActive)
            {
                bothDown = true;
                if (!haveCanceled)
                {
                    haveCanceled = true;
                }
                if (!setFirstTime)
                {
                    firstTime = Environment.TickCount;
                    setFirstTime = true;
                }
                // pairInactiveLastFrame is true after any frame in which the pair was not both active.
                // That makes the first frame of the combination fire.
                if (pairInactiveLastFrame)
                {
                    activeThisFrame = true;
                }
                else if (Environment.TickCount >= firstTime + firstDelay.TotalMilliseconds)
                {
                    if (Environment.TickCount64 >= secondTime + secondDelay.TotalMilliseconds)
                    {
                        secondTime = Environment.TickCount64;
                        activeThisFrame = true;
                    }
                }
                // Cleared only after the check, so the frame that starts the combination still
                // sees true and fires.
                pairInactiveLastFrame = false;
            }
            else
            {
                haveCanceled = false;
                bothDown = false;
                pairInactiveLastFrame = true;
            }

            // Returns whether both sub-handlers were active, not whether the pair pulsed; the
            // wrapper uses this to suppress single-button pulses.
            return bothDown;
        }

    }

    class MovementHandlerWrapper
    {
        TimeSpan fDelay { get { return Control.Delay_FirstPressed; } }
        TimeSpan nDelay { get { return Control.Delay_SecondPressed; } }

        List<MovementHandler_Buttons> button_handlers = new List<MovementHandler_Buttons>();
        List<MovementHandler_Keys> key_handlers = new List<MovementHandler_Keys>();

        List<MovementHandler_DualButtons> dualButtons = new List<MovementHandler_DualButtons>();
        public MovementHandlerWrapper()
        {
        }
        public MovementHandlerWrapper(TimeSpan firstDelay, TimeSpan secondDelay)
        {
        }

        public void Add(Buttons button, TimeSpan firstDelay, TimeSpan secondDelay)
        {
            button_handlers.Add(new MovementHandler_Buttons(button, firstDelay, secondDelay));
        }
        public void Add(Buttons button)
        {
            Add(button, fDelay, nDelay);
        }

        public void Add(Buttons button1, Buttons button2)
        {
            dualButtons.Add(new MovementHandler_DualButtons(button1, button2));
        }

        /// <summary>
        /// Returns the state of the first handler registered for the button; a button with no
        /// handler reads as false.
        /// </summary>
        public bool IsActive(Buttons button)
        {
            foreach (MovementHandler_Buttons handler in button_handlers)
                if (handler.Button == button)
                    return handler.IsActive;

            return false;
        }
        /// <summary>
        /// Matches a chord in either order, so (A, B) finds a handler added as (B, A).
        /// </summary>
        public bool IsActive(Buttons button1, Buttons button2)
        {
            foreach (MovementHandler_DualButtons handler in dualButtons)
                if ((handler.Button1 == button1 && handler.Button2 == button2) || (handler.Button1 == button2 && handler.Button2 == button1))
                    if (handler.ActiveThisFrame)
                        return true;

            return false;
        }


        //the keys stuff
        public void Add(Keys key, TimeSpan firstDelay, TimeSpan secondDelay)
        {
            key_handlers.Add(new MovementHandler_Keys(key, firstDelay, secondDelay));
        }

        public void Add(Keys key)
        {
            Add(key, fDelay, nDelay);
        }

        public bool IsActive(Keys key)
        {
            foreach (MovementHandler_Keys handler in key_handlers)
                if (handler.Key == key)
                    return handler.IsActive;

            return false;
        }


        /// <summary>
        /// Reaches only handlers already added; handlers added afterwards start with
        /// ShowAnyActivity false.
        /// </summary>
        public bool ShowAnyActivity
        {
            set
            {

                foreach (MovementHandler_Buttons handler in button_handlers)
                    handler.ShowAnyActivity = value;
                foreach (MovementHandler_Keys handler in key_handlers)
                    handler.ShowAnyActivity = value;
                foreach (MovementHandler_DualButtons handler in dualButtons)
                    handler.ShowAnyActivity = value;
            }
        }
        /// <summary>
        /// Single handlers update before the chords, so their own Update does not overwrite the
        /// pulse clearing below in the same frame.
        /// </summary>
        public void Update(GamePadState gamePad)
        {
            foreach (MovementHandler_Buttons handler in button_handlers)
                handler.Update(gamePad);
            foreach (MovementHandler_DualButtons handler in dualButtons)
            {
                bool dualActive = handler.Update(gamePad);
                if (dualActive)
                {
                    // While a chord is active, the single pulses of both its buttons are cleared,
                    // so one press does not fire both the chord and the single-button action.
                    foreach (MovementHandler_Buttons handler2 in button_handlers)
                    {
                        if (handler2.Button == handler.Button1 || handler2.Button == handler.Button2)
                            handler2.IsActive = false;
                    }
                }
            }


        }
        /// <summary>
        /// Keys update separately, so callers need both Update overloads each frame for the
        /// handlers of both devices to advance.
        /// </summary>
        public void Update(KeyboardState keyboard)
        {
            foreach (MovementHandler_Keys handler in key_handlers)
                handler.Update(keyboard);
        }

    }
}
