/*
 * Message carrying a UiState that is set once in the constructor, for hub subscribers.
 */
using UnityEngine;

namespace GenieInBottle
{
    public class UiStateChangedMessage {
        public UiStateChangedMessage(UiState state )
        {
            UiState = state;
        }

        public UiState UiState { get; private set; }
    }
}
