/*
 * Power-up state: Normal, which is the default, or PowerSurgeMode.
 */
namespace GenieInBottle
{
    public enum PowerUpState
    {
        Normal,
        PowerSurgeMode
    }
}
