/*
 * Level states: Playing (default), won and lost sequences, won and lost screens.
 */
namespace GenieInBottle
{
    public enum LevelState
    {
        Playing,
        PlayingLevelWonSequence,
        PlayingLevelLostSequence,
        LevelWonScreen,
        LevelLostScreen
    }
}
