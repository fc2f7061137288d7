/*
 * UI state: nothing shown by default, the win screen, or the lost screen.
 */
namespace GenieInBottle
{
    public enum UiState
    {
        ShowingNothing,
        ShowingWinScreen,
        ShowingLostScreen
    }
}
