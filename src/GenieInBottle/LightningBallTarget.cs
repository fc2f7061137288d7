/*
 * A lightning ball's target: None by default, GasMonster or Bottlecap.
 */
namespace GenieInBottle
{
    public enum LightningBallTarget
    {
        None,
        GasMonster,
        Bottlecap
    }
}
