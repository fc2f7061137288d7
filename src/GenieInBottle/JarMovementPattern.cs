/*
 * A jar's movement pattern: None, which is the default, or PingPong.
 */
namespace GenieInBottle
{
    public enum JarMovementPattern
    {
        None,
        PingPong
    }
}
