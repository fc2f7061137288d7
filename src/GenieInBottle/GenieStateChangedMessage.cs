/*
 * Data holder for a genie state change: the new state, the previous state and the triggering
 * event.
 */
namespace GenieInBottle
{
    public class GenieStateChangedMessage
    {
        public GenieState CurrentState { get; set; }

        public GenieState PreviousState { get; set; }

        public GenieEvent Trigger { get; set; }
    }
}
