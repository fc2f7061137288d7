/*
 * Whether jumps are Limited, which is the default value, or Unlimited.
 */
namespace GenieInBottle
{
    public enum JumpCountType
    {
        Limited,
        Unlimited
    }
}
