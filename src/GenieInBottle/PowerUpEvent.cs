/*
 * Power-up events: surge mode entered or exited, ghost genie launched, or None.
 */
namespace GenieInBottle
{
    public enum PowerUpEvent
    {
        None,
        EnteredPowerSurgeMode,
        ExitedPowerSurgeMode,
        LaunchedGhostGenie
    }
}
