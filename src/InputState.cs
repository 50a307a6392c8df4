using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace rogue
{
    /// <summary>
    /// Reads the keyboard and the four gamepads once per frame for the ScreenManager, keeping this
    /// frame's and last frame's states, indexed by (int)PlayerIndex. The screens mostly read the
    /// shared Control input instead; GameplayScreen uses this to notice a controller that was
    /// unplugged.
    /// </summary>
    public class InputState
    {
        #region Fields

        public const int MaxInputs = 4;

        /// <summary>
        /// A stick or trigger must move past this before it counts as player activity.
        /// </summary>
        const float ActivityThreshold = 0.25f;

        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        /// <summary>
        /// Set once a pad has been seen connected and never cleared, so a pad that is not connected
        /// now but was before reads as unplugged.
        /// </summary>
        public readonly bool[] GamePadWasConnected;

        /// <summary>
        /// Environment.TickCount of the last frame in which any key, button, stick or trigger was
        /// in use. GameScreen.TimeSinceActive measures idling from it.
        /// </summary>
        internal static int LastActivityTick = Environment.TickCount;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
        }

        #endregion

        #region Update

        /// <summary>
        /// Reads the latest state of the keyboard and gamepads. A desktop has a single keyboard, so
        /// its state is stored for every player index.
        /// </summary>
        public void Update()
        {
            KeyboardState keyboardState = Keyboard.GetState();
            bool activity = keyboardState.GetPressedKeyCount() > 0;

            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = keyboardState;
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                {
                    GamePadWasConnected[i] = true;

                    if (IsInUse(CurrentGamePadStates[i]))
                        activity = true;
                }
            }

            if (activity)
                LastActivityTick = Environment.TickCount;
        }

        /// <summary>
        /// True while any button or D-pad direction is down, or a stick or trigger is pushed past
        /// ActivityThreshold.
        /// </summary>
        static bool IsInUse(GamePadState state)
        {
            return state.Buttons != new GamePadButtons() ||
                   state.DPad != new GamePadDPad() ||
                   state.ThumbSticks.Left.Length() > ActivityThreshold ||
                   state.ThumbSticks.Right.Length() > ActivityThreshold ||
                   state.Triggers.Left > ActivityThreshold ||
                   state.Triggers.Right > ActivityThreshold;
        }

        #endregion
    }
}
