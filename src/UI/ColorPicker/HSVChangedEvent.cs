/*
 * Declares a Unity event that passes three float values to its listeners.
 */
using UnityEngine.Events;

namespace UI.ColorPicker
{
    public class HSVChangedEvent : UnityEvent<float, float, float>
    {}
}
