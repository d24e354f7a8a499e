/*
 * Wraps one parameter as an untyped object plus a ParameterType tag, and the tag decides how the
 * object is read. Each getter switches on the tag and casts Value to match, converting between
 * compatible kinds such as numbers, sliders, dropdowns and 2D or 3D vectors, and returning a
 * neutral default for any other tag. The casts are unchecked, so Value must hold the boxed type
 * its tag implies or the cast throws. Compare and CompareValues order numeric parameters through
 * CompareNumber, which treats nearly equal floats as equal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.DataModel
{
    public class ParameterValue
    {
        private ParameterType type;
        private object value;
        private object defaultValue;
        private string suffix;
        private string format;

        /// <summary>
        /// Within this class only Format is read, as the numeric format string in GetStringValue;
        /// DefaultValue and Suffix are just stored.
        /// </summary>
        public ParameterValue(object v, ParameterType t, object dv = null, string f = "", string suffix = "")
        {
            Value = v;
            Type = t;
            DefaultValue = dv;
            Format = f;
            Suffix = suffix;
        }

        public int GetIntValue()
        {
            switch (Type)
            {
                case ParameterType.Int: return (int)Value;
                // A Float is unboxed as float first and then truncated toward zero, so 2.9f gives
                // 2 and -2.9f gives -2.
                case ParameterType.Float: return (int)(float)Value;
                case ParameterType.Slider: return (int)((ParameterSlider)Value).Value;
                case ParameterType.Dropdown: return ((ParameterDropdown)Value).Value;
                default: return 0;
            }
        }

        public float GetFloatValue()
        {
            switch (Type)
            {
                // An Int is unboxed as int and widened, and a dropdown yields its selected index,
                // e.g. 3 becomes 3f.
                case ParameterType.Int: return (int)Value;
                case ParameterType.Float: return (float)Value;
                case ParameterType.Slider: return ((ParameterSlider)Value).Value;
                case ParameterType.Dropdown: return ((ParameterDropdown)Value).Value;
                default: return 0f;
            }
        }

        public bool GetBoolValue()
        {
            return Type == ParameterType.Bool ? (bool)Value : false;
        }

        public string GetStringValue()
        {
            switch (Type)
            {
                // Format goes to the numeric ToString, so a Float of 3.14159f with Format "F2"
                // gives "3.14" in an English culture, while an empty Format uses default
                // formatting.
                case ParameterType.Int: return ((int)Value).ToString(Format);
                case ParameterType.Float: return ((float)Value).ToString(Format);
                // Bool ignores Format and yields "True" or "False".
                case ParameterType.Bool: return ((bool)Value).ToString();
                case ParameterType.String: return (string)Value;
                case ParameterType.Slider: return ((ParameterSlider)Value).Value.ToString(Format);
                case ParameterType.Dropdown: return ((ParameterDropdown)Value).Value.ToString(Format);
                case ParameterType.ImagePath: return (string)Value;
                default: return "";
            }
        }

        public ParameterSlider GetSliderValue()
        {
            // Returns the stored slider object itself, so changes made to it change this
            // parameter; any other tag gives null.
            return Type == ParameterType.Slider ? (ParameterSlider)Value : null;
        }

        public ParameterDropdown GetDropdownValue()
        {
            return Type == ParameterType.Dropdown ? (ParameterDropdown)Value : null;
        }

        public Vector2 GetVector2Value()
        {
            switch (Type)
            {
                case ParameterType.Vector2:
                    return (Vector2)Value;
                case ParameterType.Vector3:
                    // A Vector3 loses its z, so (1, 2, 3) becomes (1, 2).
                    Vector3 v = (Vector3)Value;
                    return new Vector2(v.x, v.y);
                default:
                    return Vector2.zero;
            }
        }

        public Vector3 GetVector3Value()
        {
            switch (Type)
            {
                case ParameterType.Vector2:
                    // A Vector2 is extended with a z of 0, so (1, 2) becomes (1, 2, 0).
                    Vector2 v = (Vector2)Value;
                    return new Vector3(v.x, v.y, 0);
                case ParameterType.Vector3:
                    return (Vector3)Value;
                default:
                    return Vector3.zero;
            }
        }

        public List<string> GetStringListValue()
        {
            // A matching tag returns the stored list itself; any other tag gets a fresh empty
            // list, so adding to it does not change the parameter.
            return Type == ParameterType.ListString ? (List<string>)Value : new List<string>();
        }

        public List<float> GetFloatListValue()
        {
            return Type == ParameterType.ListFloat ? (List<float>)Value : new List<float>();
        }

        public string GetImagePathValue()
        {
            return Type == ParameterType.ImagePath ? (string)Value : "";
        }

        /// <summary>
        /// Replaces Value without touching Type, so the new object must fit the current tag; the
        /// two-argument overload sets the tag first.
        /// </summary>
        public void Set(object v)
        {
            Value = v;
        }

        public void Set(object v, ParameterType t)
        {
            Type = t;
            Set(v);
        }

        /// <summary>
        /// Changes the stored slider in place without clamping to Min or Max; any other tag ignores
        /// the call.
        /// </summary>
        public void SetSliderValue(float v)
        {
            if (Type == ParameterType.Slider)
                ((ParameterSlider)Value).Value = v;
        }

        public void SetDropdownValue(int v)
        {
            if (Type == ParameterType.Dropdown)
                ((ParameterDropdown)Value).Value = v;
        }

        /// <summary>
        /// Parameters of different types, and types with no numeric reading, compare as equal (0).
        /// </summary>
        public static int Compare(ParameterValue a, ParameterValue b)
        {
            if (a.type != b.type)
            {
                return 0;
            }
            switch (a.type)
            {
                case ParameterType.Int: return CompareNumber((int)a.value, (int)b.value);
                case ParameterType.Float: return CompareNumber((float)a.value, (float)b.value);
                case ParameterType.Slider: return CompareNumber(((ParameterSlider)a.value).Value, ((ParameterSlider)b.value).Value);
                case ParameterType.Dropdown: return CompareNumber(((ParameterDropdown)a.value).Value, ((ParameterDropdown)b.value).Value);
                default: return 0;
            }
        }

        /// <summary>
        /// Compares a stored value of kind t against a plain float threshold, returning -1, 0 or 1
        /// in the same way as Compare.
        /// </summary>
        public static int CompareValues(ParameterType t, object a, float b)
        {
            switch (t)
            {
                case ParameterType.Int: return CompareNumber((int)a, b);
                case ParameterType.Float: return CompareNumber((float)a, b);
                case ParameterType.Slider: return CompareNumber(((ParameterSlider)a).Value, b);
                case ParameterType.Dropdown: return CompareNumber(((ParameterDropdown)a).Value, b);
                default: return 0;
            }
        }

        /// <summary>
        /// Near-equality is tested before ordering, so an Int of 5 against a threshold of 5f gives
        /// 0, 4 against 5f gives -1, and 6 against 5f gives 1.
        /// </summary>
        private static int CompareNumber(float a, float b)
        {
            if (Mathf.Approximately(a, b))
            {
                // Avoid imprecision between floats or int
                return 0;
            }
            else if (a < b)
            {
                return -1;
            }
            return 1;
        }

        public ParameterType Type { get => type; set => type = value; }
        public object Value { get => value; set => this.value = value; }
        public object DefaultValue { get => defaultValue; set => defaultValue = value; }
        public string Suffix { get => suffix; set => suffix = value; }
        public string Format { get => format; set => format = value; }
    }
}
