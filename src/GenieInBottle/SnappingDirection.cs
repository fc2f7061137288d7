/*
 * Snapping axis: Horizontal, which is the default, or Vertical.
 */
namespace GenieInBottle
{
    public enum SnappingDirection
    {
        Horizontal,
        Vertical
    }
}
