/*
 * Serializable parameterless UnityEvent that SnapScrollRect raises when a snap begins.
 */
using UnityEngine.Events;
using System;

namespace GenieInBottle
{
    [Serializable]
    public class SnapScrollRectScreenChangingEvent : UnityEvent
    {
    }
}
