/*
 * Empty message class with no members, so its type is its only content.
 */
namespace GenieInBottle
{
    public class SettingsChangedMessage
    {
    }
}
