namespace rogue
{
    /// <summary>
    /// Where a screen is in its life on the ScreenManager's stack. Only TransitionOn and Active
    /// screens receive input and cover the screens beneath them; Hidden screens are not drawn.
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// Fading in: TransitionPosition is moving from 1 towards 0.
        /// </summary>
        TransitionOn,

        /// <summary>
        /// Fully on (TransitionPosition is 0).
        /// </summary>
        Active,

        /// <summary>
        /// Fading out, either because the screen is exiting or because a non-popup screen covers
        /// it.
        /// </summary>
        TransitionOff,

        /// <summary>
        /// Fully covered by another screen (TransitionPosition is 1); not drawn.
        /// </summary>
        Hidden,
    }
}
