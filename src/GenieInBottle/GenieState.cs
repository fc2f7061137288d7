/*
 * The genie's nine states; the first, StartingPosition, is the enum's default.
 */
namespace GenieInBottle
{
    public enum GenieState
    {
        StartingPosition,
        EnteringLevel,
        InJar,
        Launching,
        Bouncing,
        Won,
        Lost,
        AtTarget,
        InBottle
    }
}
