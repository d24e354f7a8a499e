/*
 * Keeps Unity UI elements and C# fields or properties in step, linked by a name string. Each Bind
 * method stores the element with a SolviraDataBindingItem holding the name and format. It also
 * compiles the member-access lambda into a SolviraDataBindingAccessor, filed under that name in
 * the dictionary for its value type. FixedUpdate pushes variable values out to texts, sliders,
 * dropdowns, toggles and input fields unless syncing is paused. The On...Changed handlers, wired
 * as listeners when AutoAddEvents is set, carry user edits back through the setters. Because the
 * link is only the name, several elements can share one variable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using UnityEngine.UI;
using UnityEngine;

namespace LorreNix
{
    public class SolviraDataBinding : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last instance to wake is the one reachable here; OnDestroy clears
        /// it only if it still points at this instance.
        /// </summary>
        public static SolviraDataBinding Instance;

        /// <summary>
        /// Read only inside the Bind methods, so changing it later leaves the listeners of existing
        /// bindings as they are.
        /// </summary>
        [SerializeField]
        private bool autoAddEvents = true;
        public bool AutoAddEvents
        {
            get { return autoAddEvents; }
            set { autoAddEvents = value; }
        }

        /// <summary>
        /// Keyed by UI component, so each element has at most one binding. A repeated Bind for the
        /// same element is logged and ignored, keeping the first name and format.
        /// </summary>
        private Dictionary<Text, SolviraDataBindingItem> textDataBindings = new Dictionary<Text, SolviraDataBindingItem>();
        private Dictionary<Dropdown, SolviraDataBindingItem> dropdownDataBindings = new Dictionary<Dropdown, SolviraDataBindingItem>();
        private Dictionary<LorreNix.Parameters.SliderBlockV2, SolviraDataBindingItem> sliderDataBindings = new Dictionary<LorreNix.Parameters.SliderBlockV2, SolviraDataBindingItem>();
        private Dictionary<InputField, SolviraDataBindingItem> inputfieldDataBindings = new Dictionary<InputField, SolviraDataBindingItem>();
        private Dictionary<Toggle, SolviraDataBindingItem> toggleDataBindings = new Dictionary<Toggle, SolviraDataBindingItem>();

        /// <summary>
        /// Keyed by variable name, and the indexer overwrites. Binding another element under a name
        /// already present replaces that name's accessor, so every element using the name follows
        /// the latest expression. A name can also sit in more than one of these dictionaries; each
        /// sync step checks them in a fixed order.
        /// </summary>
        private Dictionary<string, SolviraDataBindingAccessor<string>> stringVariables = new Dictionary<string, SolviraDataBindingAccessor<string>>();
        private Dictionary<string, SolviraDataBindingAccessor<int>> intVariables = new Dictionary<string, SolviraDataBindingAccessor<int>>();
        private Dictionary<string, SolviraDataBindingAccessor<float>> floatVariables = new Dictionary<string, SolviraDataBindingAccessor<float>>();
        private Dictionary<string, SolviraDataBindingAccessor<bool>> boolVariables = new Dictionary<string, SolviraDataBindingAccessor<bool>>();

        private void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        void Start()
        {
        }

        void Update()
        {
        }

        void FixedUpdate()
        {
            // Pauses all syncing while a SolviraGenerator instance exists and its GpLoaded is
            // false; with no generator instance, syncing runs.
            if (SolviraGenerator.Instance != null && SolviraGenerator.Instance.GpLoaded == false)
                return;

            // For texts the first matching dictionary wins: string, then int, then float. A name
            // held only as a bool leaves the text untouched. Format goes to ToString, so "" gives
            // the general format (0.5f shows "0.5") and "F2" gives two decimals.
            foreach (var i in textDataBindings)
            {
                var varname = i.Value.VariableName;
                if (stringVariables.ContainsKey(varname))
                {
                    i.Key.text = GetString(varname);
                } else
                if (intVariables.ContainsKey(varname))
                {
                    i.Key.text = GetInt(varname).ToString(i.Value.Format);
                } else
                if (floatVariables.ContainsKey(varname))
                {
                    i.Key.text = GetFloat(varname).ToString(i.Value.Format);
                }
                
            }

            foreach (var i in sliderDataBindings)
            {
                // In the scene at build index 0 the direction flips. The slider re-fires its
                // listeners with its own RawValue, which reaches OnSliderChanged and writes into
                // the variable, instead of the variable overwriting the slider.
                if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0)
                    i.Key.OnValueChanged.Invoke(i.Key.RawValue);
                else
                {
                    // int is checked before float, so a name registered in both drives the slider
                    // from the int value.
                    var varname = i.Value.VariableName;
                    if (intVariables.ContainsKey(varname))
                    {
                        i.Key.RawValue = GetInt(varname);
                    }
                    else
                if (floatVariables.ContainsKey(varname))
                    {
                        i.Key.RawValue = GetFloat(varname);
                    }
                }

                // A slider whose Min and Max are both 50 gets its Max raised to 100, checked again
                // on every pass.
                if(i.Key.Min == 50f && i.Key.Max == 50)
                    i.Key.Max = 100f;
            }

            // Assigning value or isOn through the Unity UI setters raises onValueChanged when the
            // value differs. That runs the handlers below, which write the same value straight
            // back.
            foreach (var i in dropdownDataBindings)
            {
                var varname = i.Value.VariableName;
                if (intVariables.ContainsKey(varname))
                {
                    i.Key.value = GetInt(varname);
                }
            }

            foreach (var i in toggleDataBindings)
            {
                var varname = i.Value.VariableName;
                if (boolVariables.ContainsKey(varname))
                {
                    i.Key.isOn = GetBool(varname);
                }
            }

            // String variables are copied into the field on every pass. Numbers are rewritten only
            // when the typed text parses to a different value, so partial input such as "1.50" for
            // 1.5 survives while the user types.
            foreach (var i in inputfieldDataBindings)
            {
                var varname = i.Value.VariableName;
                if (stringVariables.ContainsKey(varname))
                {
                    i.Key.text = GetString(varname);
                }
                else if (floatVariables.ContainsKey(varname))
                {
                    // Text that parses neither way, such as "" or "-", is left exactly as typed.
                    var floatvalue = GetFloat(varname);
                    float typedFloat;
                    // float.TryParse uses the current culture and takes no group separators. If
                    // "1.5" fails under a comma-decimal culture, it is retried as "1,5".
                    if (float.TryParse(i.Key.text, NumberStyles.Float, null, out typedFloat))
                    {
                        // Example: the variable is 2.5 and the text "2.50" parses to 2.5, so the
                        // difference is 0 and the text is kept. If the variable becomes 3
                        // elsewhere, the difference is 0.5 and the text becomes "3" with format
                        // "". Commas in the output become dots, which the retry branch can read
                        // back.
                        if (Mathf.Abs(floatvalue - typedFloat) > 0.0001f)
                            i.Key.text = GetFloat(varname).ToString(i.Value.Format).Replace(",", ".");
                    }
                    else if (float.TryParse(i.Key.text.Replace(".", ","), NumberStyles.Float, null, out typedFloat))
                    {
                        if (Mathf.Abs(floatvalue - typedFloat) > 0.0001f)
                            i.Key.text = GetFloat(varname).ToString(i.Value.Format).Replace(",", ".");
                    }
                }
                else if (intVariables.ContainsKey(varname))
                {
                    var intvalue = GetInt(varname);
                    int typedInt;
                    // NumberStyles.Number with the current culture accepts a sign and group
                    // separators, so "1,000" reads as 1000 under en-US. Text that fails to parse
                    // is left untouched.
                    if (int.TryParse(i.Key.text, NumberStyles.Number, null, out typedInt))
                    {
                        // Both ints are widened to float for the difference, so any two differing
                        // whole numbers exceed the threshold and trigger a rewrite.
                        if (Mathf.Abs(intvalue - typedInt) > 0.0001f)
                            i.Key.text = GetInt(varname).ToString(i.Value.Format);
                    }
                }
            }
        }

        /// <summary>
        /// Registers the Text for display only; no listener is added here, because a Text has no
        /// edit event.
        /// </summary>
        public void BindTextToInt(string n, Expression<Func<int>> expr, Text text, string f = "")
        {
            if (!textDataBindings.ContainsKey(text))
            {
                var item = new SolviraDataBindingItem(n, f, "int");
                textDataBindings[text] = item;
                var accessor = new SolviraDataBindingAccessor<int>(expr);
                intVariables[n] = accessor;
            }
            else
            {
                Debug.Log("UI element already binded: " + text.name, text);
            }
        }

        public void BindTextToFloat(string n, Expression<Func<float>> expr, Text text, string f = "")
        {
            if (!textDataBindings.ContainsKey(text))
            {
                var item = new SolviraDataBindingItem(n, f, "float");
                textDataBindings[text] = item;
                var accessor = new SolviraDataBindingAccessor<float>(expr);
                floatVariables[n] = accessor;
            }
            else
            {
                Debug.Log("UI element already binded: " + text.name, text);
            }
        }

        public void BindTextToString(string n, Expression<Func<string>> expr, Text text, string f = "")
        {
            if (!textDataBindings.ContainsKey(text))
            {
                var item = new SolviraDataBindingItem(n, f, "string");
                textDataBindings[text] = item;
                var accessor = new SolviraDataBindingAccessor<string>(expr);
                stringVariables[n] = accessor;
            }
            else
            {
                Debug.Log("UI element already binded: " + text.name, text);
            }
        }

        /// <summary>
        /// The listener ignores x and passes the slider itself, so OnSliderChanged reads sl.Value
        /// directly. BindSliderToInt adds the identical listener.
        /// </summary>
        public void BindSliderToFloat(string n, Expression<Func<float>> expr, LorreNix.Parameters.SliderBlockV2 sl, string f = "")
        {
            if (!sliderDataBindings.ContainsKey(sl))
            {
                var item = new SolviraDataBindingItem(n, f, "float");
                sliderDataBindings[sl] = item;
                var accessor = new SolviraDataBindingAccessor<float>(expr);
                floatVariables[n] = accessor;

                if (autoAddEvents)
                    sl.OnValueChanged.AddListener((float x) => OnSliderChanged(sl));
            }
            else
            {
                Debug.Log("UI element already binded: " + sl.name, sl);
            }
        }

        public void BindSliderToInt(string n, Expression<Func<int>> expr, LorreNix.Parameters.SliderBlockV2 sl, string f = "")
        {
            if (!sliderDataBindings.ContainsKey(sl))
            {
                var item = new SolviraDataBindingItem(n, f, "int");
                sliderDataBindings[sl] = item;
                var accessor = new SolviraDataBindingAccessor<int>(expr);
                intVariables[n] = accessor;

                if (autoAddEvents)
                    sl.OnValueChanged.AddListener((float x) => OnSliderChanged(sl));
            }
            else
            {
                Debug.Log("UI element already binded: " + sl.name, sl);
            }
        }

        public void BindToggleToBool(string n, Expression<Func<bool>> expr, Toggle tg, string f = "")
        {
            if (!toggleDataBindings.ContainsKey(tg))
            {
                var item = new SolviraDataBindingItem(n, f, "bool");
                toggleDataBindings[tg] = item;
                var accessor = new SolviraDataBindingAccessor<bool>(expr);
                boolVariables[n] = accessor;

                // The lambda captures tg, so OnToggleChanged looks the toggle up again in
                // toggleDataBindings on every change.
                if (autoAddEvents)
                    tg.onValueChanged.AddListener((bool x) => OnToggleChanged(tg) );
            }
            else
            {
                Debug.Log("UI element already binded: " + tg.name, tg);
            }
        }

        public void BindDropdownToInt(string n, Expression<Func<int>> expr, Dropdown dd, string f = "")
        {
            if (!dropdownDataBindings.ContainsKey(dd))
            {
                var item = new SolviraDataBindingItem(n, f, "int");
                dropdownDataBindings[dd] = item;
                var accessor = new SolviraDataBindingAccessor<int>(expr);
                intVariables[n] = accessor;

                // The selected option index is what flows back, through OnDropdownChanged into
                // SetInt.
                if (autoAddEvents)
                    dd.onValueChanged.AddListener((int x) => OnDropdownChanged(dd));
            }
            else
            {
                Debug.Log("UI element already binded: " + dd.name, dd);
            }
        }

        public void BindInputfieldToInt(string n, Expression<Func<int>> expr, InputField inp, string f = "")
        {
            if (!inputfieldDataBindings.ContainsKey(inp))
            {
                var item = new SolviraDataBindingItem(n, f, "int");
                inputfieldDataBindings[inp] = item;
                var accessor = new SolviraDataBindingAccessor<int>(expr);
                intVariables[n] = accessor;
                // The field is filled from the variable at once so it starts in step. The
                // listeners are attached only after this write, so the write does not call back
                // into OnInputfieldChanged through them.
                inp.text = accessor.Get().ToString(f);

                if (autoAddEvents)
                {
                    inp.onValueChanged.AddListener((string x) => OnInputfieldChanged(inp));
                    // onValueChanged writes to the variable on every keystroke; onEndEdit then
                    // normalises the text once editing finishes.
                    inp.onEndEdit.AddListener((string x) => OnInputfieldEndEdit(inp));
                }
            }
            else
            {
                Debug.Log("UI element already binded: " + inp.name, inp);
            }
        }

        public void BindInputfieldToFloat(string n, Expression<Func<float>> expr, InputField inp, string f = "")
        {
            if (!inputfieldDataBindings.ContainsKey(inp))
            {
                var item = new SolviraDataBindingItem(n, f, "float");
                inputfieldDataBindings[inp] = item;
                var accessor = new SolviraDataBindingAccessor<float>(expr);
                floatVariables[n] = accessor;

                Debug.Log("BindInputfieldToFloat " + inp.name + " = " + inp.text + " => " + accessor.Get().ToString(f));
                // Same ordering as the int binder: text is set before any listener is attached.
                inp.text = accessor.Get().ToString(f);

                if (autoAddEvents)
                {
                    inp.onValueChanged.AddListener((string x) => OnInputfieldChanged(inp));
                    inp.onEndEdit.AddListener((string x) => OnInputfieldEndEdit(inp));
                }
            }
            else
            {
                Debug.Log("UI element already binded: " + inp.name, inp);
            }
        }

        public void BindInputfieldToString(string n, Expression<Func<string>> expr, InputField inp, string f = "")
        {
            if (!inputfieldDataBindings.ContainsKey(inp))
            {
                var item = new SolviraDataBindingItem(n, f, "string");
                inputfieldDataBindings[inp] = item;
                var accessor = new SolviraDataBindingAccessor<string>(expr);
                stringVariables[n] = accessor;
                // String fields take the value unformatted; f is stored in the item but never
                // applied to strings.
                inp.text = accessor.Get();

                if (autoAddEvents)
                {
                    inp.onValueChanged.AddListener((string x) => OnInputfieldChanged(inp));
                    inp.onEndEdit.AddListener((string x) => OnInputfieldEndEdit(inp));
                }
            }
            else
            {
                Debug.Log("UI element already binded: " + inp.name, inp);
            }
        }

        public void OnDropdownChanged(Dropdown dd)
        {
            if (dropdownDataBindings.ContainsKey(dd))
            {
                var n = dropdownDataBindings[dd].VariableName;
                SetInt(n, dd.value);
            }
        }

        public void OnSliderChanged(LorreNix.Parameters.SliderBlockV2 sl)
        {
            if (sliderDataBindings.ContainsKey(sl))
            {
                var n = sliderDataBindings[sl].VariableName;
                // Both setters are tried because the slider may be bound as int or float; each
                // does nothing for a name missing from its dictionary. Example: Value 3.7 gives
                // SetInt 3 (the cast truncates toward zero) and SetFloat 3.7.
                SetInt(n, (int)sl.Value);
                SetFloat(n, sl.Value);
            }
        }

        /// <summary>
        /// Checks int, then float, then string. Numeric text that fails parsing writes 0, so
        /// clearing the field or typing only "-" sets the variable to 0 immediately.
        /// </summary>
        public void OnInputfieldChanged(InputField inp)
        {
            if (inputfieldDataBindings.ContainsKey(inp))
            {
                var n = inputfieldDataBindings[inp].VariableName;
                if (intVariables.ContainsKey(n))
                {
                    var v = GetInt(n);
                    if (int.TryParse(inp.text, NumberStyles.Number, null, out v))
                    {
                        SetInt(n, v);
                    }
                    else
                    {
                        SetInt(n, 0);
                    }
                }
                else if (floatVariables.ContainsKey(n))
                {
                    var v = GetFloat(n);
                    if (float.TryParse(inp.text, NumberStyles.Float, null, out v))
                    {
                        Debug.Log("oninputfieldchanged " + v);
                        SetFloat(n, v);
                    }
                    else if (float.TryParse(inp.text.Replace(".", ","), NumberStyles.Float, null, out v))
                    {
                        SetFloat(n, v);
                    }
                    else
                    {
                        SetFloat(n, 0f);
                    }
                }
                else if (stringVariables.ContainsKey(n))
                {
                    SetString(n, inp.text);
                }
            }
        }

        public void OnInputfieldEndEdit(InputField inp)
        {
            // Empty text on a numeric binding is replaced by a formatted zero and pushed through
            // OnInputfieldChanged. An empty string binding stays empty.
            if (inp.text == "")
            {
                if (inputfieldDataBindings.ContainsKey(inp))
                {
                    var n = inputfieldDataBindings[inp].VariableName;
                    if (!stringVariables.ContainsKey(n))
                    {
                        // Int names get 0 in the item's format, and any other name gets 0.0f; with
                        // format "F2" the field shows "0.00".
                        inp.text = intVariables.ContainsKey(n) ? 0.ToString(inputfieldDataBindings[inp].Format) : (0.0f).ToString(inputfieldDataBindings[inp].Format);
                        OnInputfieldChanged(inp);
                    }
                }
            }else if (inputfieldDataBindings.ContainsKey(inp))
            {
                // Non-empty text is replaced by the variable's current value in the binding's
                // format, then parsed again; for an int, typed "007" becomes "7". String bindings
                // keep their text, which is written to the variable once more.
                var n = inputfieldDataBindings[inp].VariableName;
                if (floatVariables.ContainsKey(n))
                {
                    var v = GetFloat(n);
                    inp.text = v.ToString(inputfieldDataBindings[inp].Format);
                    
                }else if (intVariables.ContainsKey(n))
                {
                    int v = GetInt(n);
                    inp.text = v.ToString(inputfieldDataBindings[inp].Format);
                }
                OnInputfieldChanged(inp);
            }
        }

        public void OnToggleChanged(Toggle tg)
        {
            if(toggleDataBindings.ContainsKey(tg))
            {
                var n = toggleDataBindings[tg].VariableName;
                SetBool(n, tg.isOn);
            }
        }

        /// <summary>
        /// These helpers act only on names present in the dictionary of their type. Setters ignore
        /// unknown names silently; getters log and return "", 0, 0f or false.
        /// </summary>
        void SetString(string name, string v)
        {
            if (stringVariables.ContainsKey(name))
                stringVariables[name].Set(v);
        }

        string GetString(string name)
        {
            if (stringVariables.ContainsKey(name))
                return stringVariables[name].Get();
            Debug.Log("Can't find variable " + name);
            return "";
        }

        void SetInt(string name, int v)
        {
            if (intVariables.ContainsKey(name))
                intVariables[name].Set(v);
        }

        int GetInt(string name)
        {
            if (intVariables.ContainsKey(name))
                return intVariables[name].Get();
            Debug.Log("Can't find variable " + name);
            return 0;
        }

        void SetFloat(string name, float v)
        {
            if (floatVariables.ContainsKey(name))
                floatVariables[name].Set(v);
        }

        float GetFloat(string name)
        {
            if (floatVariables.ContainsKey(name))
                return floatVariables[name].Get();
            Debug.Log("Can't find variable " + name);
            return 0f;
        }

        void SetBool(string name, bool v)
        {
            if (boolVariables.ContainsKey(name))
                boolVariables[name].Set(v);
        }

        bool GetBool(string name)
        {
            if (boolVariables.ContainsKey(name))
                return boolVariables[name].Get();
            Debug.Log("Can't find variable " + name);
            return false;
        }
    }

    /// <summary>
    /// Turns a member-access lambda such as () =&gt; obj.Speed into compiled get and set delegates,
    /// letting the binder read and write that member through a name.
    /// </summary>
    public class SolviraDataBindingAccessor<T>
    {
        Action<T> Setter;
        Func<T> Getter;

        public SolviraDataBindingAccessor(Expression<Func<T>> expr)
        {
            // The cast throws InvalidCastException unless the lambda body is a plain member
            // access, so () => a + b is rejected. The instance expression is built into the
            // compiled delegates and evaluated on every call, so () => model.Settings.Speed
            // follows a replaced Settings object.
            var body = (MemberExpression)expr.Body;
            var instance = body.Expression;
            var value = Expression.Parameter(typeof(T));

            // A property needs a public getter here; one without a public setter leaves Setter
            // null. Members that are neither property nor field leave both delegates null.
            if (body.Member is System.Reflection.PropertyInfo)
            {
                var property = (System.Reflection.PropertyInfo)body.Member;
                if (property.GetSetMethod() != null)
                    Setter = Expression.Lambda<Action<T>>(Expression.Call(instance, property.GetSetMethod(), value), value)
                        .Compile();
                Getter = Expression.Lambda<Func<T>>(Expression.Call(instance, property.GetGetMethod())).Compile();
            }
            else if (body.Member is System.Reflection.FieldInfo)
            {
                var field = (System.Reflection.FieldInfo)body.Member;
                // Assigning to the member expression itself writes into the same object, or
                // captured variable holder, that the getter reads from.
                Setter = Expression.Lambda<Action<T>>(Expression.Assign(body, value), value).Compile();
                Getter = Expression.Lambda<Func<T>>(Expression.Field(instance, field)).Compile();
            }
        }

        /// <summary>
        /// Throws NullReferenceException when no setter was built, such as for a property without a
        /// public setter.
        /// </summary>
        public void Set(T value)
        {
            Setter(value);
        }

        /// <summary>
        /// Like Set, this throws NullReferenceException when the constructor built no getter.
        /// </summary>
        public T Get()
        {
            return Getter();
        }
    }

    /// <summary>
    /// Per-element record holding the name it links to, the .NET format string used when rendering
    /// numbers, and a type tag that the Bind method sets.
    /// </summary>
    public class SolviraDataBindingItem
    {
        public string VariableName;
        public string Format;
        public string VariableType;

        public SolviraDataBindingItem(string n, string f, string t)
        {
            VariableName = n;
            Format = f;
            VariableType = t;
        }
    }
}
