namespace GenieInBottle
{
        /// <summary>
        /// Used to save data between application restarts.
        /// </summary>
        public static class ApplicationState
        {
                /// <summary>
                /// The number of times the player has played through the game.
                /// </summary>
                public static int PlayThroughCount = 0;

                /// <summary>
                /// The index of the level select scene we were at before starting a level.
                /// Used for navigation when Exit button is pressed.
                /// </summary>
                public static int LevelSelectScreenIndex = 0;

                /// <summary>
                /// The name of the next level to load.
                /// </summary>
                public static string LevelToLoad = string.Empty;
        }
}
