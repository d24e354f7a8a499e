/*
 * Declares a serializable Unity event that passes one Color to its listeners.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UI.ColorPicker
{
    [System.Serializable]
    public class ColorChangedEvent : UnityEvent<Color>
    {}
}
