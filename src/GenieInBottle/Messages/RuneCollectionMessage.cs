/*
 * Empty message class that Rune publishes through TinyPubSub each time a rune is hit.
 */
namespace GenieInBottle.Messages
{
    public class RuneCollectionMessage
    {
    }
}
