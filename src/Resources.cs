namespace rogue
{
    /// <summary>
    /// Fixed user-facing strings of the menus, the loading screens and the network error box.
    /// </summary>
    internal static class Resources
    {
        #region Menus

        /// <summary>
        /// Asked when the main menu is cancelled or its Exit entry is chosen.
        /// </summary>
        public const string ConfirmExit = "Are you sure you want to exit?";

        public const string Exit = "Exit";

        public const string Paused = "Paused";

        public const string ResumeGame = "Resume Game";

        public const string PlayerMatch = "Player Match";

        public const string SystemLink = "System Link";

        public const string ReturnToLobby = "Return to Lobby";

        public const string EndSession = "End Session";

        public const string LeaveSession = "Leave Session";

        /// <summary>
        /// Without trailing dots: the loading screens append an animated run of them.
        /// </summary>
        public const string Loading = "Loading";

        #endregion

        #region Network Errors

        public const string ErrorTrialMode = "This feature is not available in the trial version.";

        public const string ErrorGamerPrivilege = "Your profile does not have permission to play online.";

        public const string ErrorSessionFull = "This game session is full.";

        public const string ErrorSessionNotFound = "The game session could not be found.";

        public const string ErrorSessionNotJoinable = "This game session can no longer be joined.";

        public const string ErrorNetworkNotAvailable = "The network is not available.";

        public const string ErrorNetwork = "A network error occurred.";

        public const string ErrorUnknown = "An unknown error occurred.";

        #endregion
    }
}
