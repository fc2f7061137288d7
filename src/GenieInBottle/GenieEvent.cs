/*
 * Genie events from Started to CollectedAllRunes, with None pinned to zero.
 */
namespace GenieInBottle
{
    public enum GenieEvent
    {
        None = 0,
        Started,
        EnteredJar,
        Launched,
        Bounced,
        RanOutOfSpeed,
        Died,
        CollectedAllRunes
    }
}
