// Stand-in for the game engine (Unity): UnityEngine.Events (UnityEvent), UnityEngine.UI (graphics
// and widgets, which keep their values and send their events), UnityEngine.EventSystems (pointer
// handlers) and UnityEngine.XR (input devices, whose haptic impulses are recorded per hand).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        protected void Call(params object[] args)
        {
            foreach (Delegate d in listeners.ToArray())
            {
                d.DynamicInvoke(args);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => Call();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => Call(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void Invoke(T0 arg0, T1 arg1) => Call(arg0, arg1);
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => listeners.Add(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Call(arg0, arg1, arg2);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>
        /// onValueChanged is sent when the value changes.
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private int m_Value;

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        /// <summary>
        /// Kept within the options; onValueChanged is sent when it changes.
        /// </summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (v == m_Value)
                {
                    return;
                }
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            // Goes through the setter, so a nonzero value sends onValueChanged(0); Unity's
            // ClearOptions resets the value without sending it.
            value = 0;
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts)
            {
                options.Add(new OptionData(t));
            }
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            IntegerNumber,
            DecimalNumber,
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";

        public ContentType contentType;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        /// <summary>
        /// onValueChanged is sent when the text changes.
        /// </summary>
        public string text
        {
            get { return m_Text; }
            // contentType is never read: set text is kept as given, while Unity's InputField drops
            // characters its content type does not accept.
            set
            {
                string v = value ?? "";
                if (v == m_Text)
                {
                    return;
                }
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.XR
{
    public enum XRNode
    {
        LeftHand = 4,
        RightHand = 5,
    }

    public struct InputDevice
    {
        internal XRNode node;

        /// <summary>
        /// Always true, and channel and duration are ignored; Unity returns false for a device that
        /// cannot play the impulse.
        /// </summary>
        public bool SendHapticImpulse(uint channel, float amplitude, float duration = 1f)
        {
            InputDevices.Impulses(node).Add(amplitude);
            return true;
        }
    }

    public static class InputDevices
    {
        private static readonly Dictionary<XRNode, List<float>> impulses = new Dictionary<XRNode, List<float>>();

        public static InputDevice GetDeviceAtXRNode(XRNode node) => new InputDevice { node = node };

        /// <summary>
        /// Host side: the amplitudes of the haptic impulses sent to this hand.
        /// </summary>
        public static List<float> Impulses(XRNode node)
        {
            if (!impulses.TryGetValue(node, out List<float> list))
            {
                list = impulses[node] = new List<float>();
            }
            return list;
        }

        internal static void Clear() => impulses.Clear();
    }
}
