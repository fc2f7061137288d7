/*
 * Star-timer display with two stars, which is the default, or three stars.
 */
namespace GenieInBottle
{
    public enum StarsTimerDisplayMode
    {
        TwoStars,
        ThreeStars
    }
}
