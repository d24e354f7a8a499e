using System.Collections.Generic;
using LorreNix;
using LorreNix.Parameters;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules the menu rests on: SolviraDataBinding's two directions and its input fields,
/// SliderBlockV2's range and steps, UIEnabler's colours.
/// </summary>
public class BindingRuleTests
{
    /// <summary>
    /// Double has no setter, so a binding to it can only read.
    /// </summary>
    private class Store
    {
        public float Speed = 2.5f;
        public int Count = 7;
        public string Name = "a";
        public int Total = 3;
        public int Double => Count * 2;
    }

    [Fact]
    public void TheMenuPushesSliderValuesIntoVariablesAndTheGamePullsVariablesIntoItsWidgets()
    {
        // Scene 0 is the menu: there the widgets win, and the frame writes each slider's value
        // over the variable set before it.
        Host.Load(0);
        Variables.Instance.Distance = 1.5f;
        Variables.Instance.CurvatureAngle = 200;
        Player.Frame();
        Assert.Equal(0.9f, Variables.Instance.Distance);
        Assert.Equal(120, Variables.Instance.CurvatureAngle);
        Assert.Equal(0.9f, SolviraGenerator.Instance.Ui.Sliders["Distance"].RawValue);

        // In the game scene the variables win: the frame copies them into the widgets.
        Host.Load(1);
        SolviraGeneratorUI ui = SolviraGenerator.Instance.Ui;
        Variables.Instance.Distance = 1.5f;
        Variables.Instance.CurvatureAngle = 400;
        Variables.Instance.DisplayNotes = false;
        Variables.Instance.Music = Variables.Song.Kalinka;
        Player.Frame();
        Assert.Equal((int)Variables.Song.Kalinka, ui.Dropdowns["Music"].value);
        Assert.Equal(1.5f, ui.Sliders["Distance"].RawValue);
        Assert.Equal("1.50 m", ui.Sliders["Distance"].Text_Value.text);
        Assert.False(ui.Toggles["Display notes"].isOn);
        // A value past the slider's range is kept in it, and the kept value goes back.
        Assert.Equal(250f, ui.Sliders["Curvature angle"].RawValue);
        Assert.Equal(250, Variables.Instance.CurvatureAngle);
        // A widget changed in the game writes its value on the step grid.
        ui.Sliders["Beats per minute"].RawValue = 83;
        Assert.Equal(85, Variables.Instance.BeatsPerMinute);
    }

    [Fact]
    public void InputFieldsWriteWhatIsTypedAndEndOfEditReformatsOrFillsAnEmptyNumber()
    {
        Player.Reset();
        Store store = new Store();
        SolviraDataBinding binding = new GameObject("Binding").AddComponent<SolviraDataBinding>();
        InputField speed = new GameObject("Speed").AddComponent<InputField>();
        InputField count = new GameObject("Count").AddComponent<InputField>();
        InputField name = new GameObject("Name").AddComponent<InputField>();
        binding.BindInputfieldToFloat("speed", () => store.Speed, speed, "F2");
        binding.BindInputfieldToInt("count", () => store.Count, count);
        binding.BindInputfieldToString("name", () => store.Name, name);
        Assert.Equal(("2.50", "7", "a"), (speed.text, count.text, name.text));

        // Mimics typing: setting text sends onValueChanged, and leaving the field sends onEndEdit
        // with the current text.
        void Type(InputField field, string text, bool endEdit)
        {
            field.text = text;
            if (endEdit)
            {
                field.onEndEdit.Invoke(field.text);
            }
        }
        Type(speed, "1.5", false);
        Assert.Equal(1.5f, store.Speed);
        // Text that parses is written at once; end of edit rewrites it in the format, so "3."
        // becomes "3.00".
        Type(speed, "3.", true);
        Assert.Equal((3f, "3.00"), (store.Speed, speed.text));
        // Text that does not parse writes 0 but stays as typed until end of edit.
        Type(speed, "x", false);
        Assert.Equal(0f, store.Speed);
        Type(speed, "", true);
        Assert.Equal((0f, "0.00"), (store.Speed, speed.text));

        Type(count, "-12", false);
        Assert.Equal(-12, store.Count);
        // The stub's InputField keeps any character, so "4x" reaches the binding whole and reads
        // as 0.
        Type(count, "4x", false);
        Assert.Equal(0, store.Count);
        Type(count, "007", true);
        Assert.Equal((7, "7"), (store.Count, count.text));
        Type(count, "", true);
        Assert.Equal((0, "0"), (store.Count, count.text));

        // A string field keeps the empty text; only number fields are filled.
        Type(name, "", true);
        Assert.Equal(("", ""), (store.Name, name.text));

        // Each frame a field whose number differs from its variable is rewritten; one typed in
        // another form of the same number is left as typed.
        store.Speed = 4.25f;
        store.Count = 11;
        store.Name = "b";
        Player.Frame();
        Assert.Equal(("4.25", "11", "b"), (speed.text, count.text, name.text));
        Type(speed, "4.250", false);
        Player.Frame();
        Assert.Equal("4.250", speed.text);

        // A label bound to a property with no setter only reads it.
        Text twice = new GameObject("Twice").AddComponent<Text>();
        binding.BindTextToInt("twice", () => store.Double, twice);
        Player.Frame();
        Assert.Equal("22", twice.text);
    }

    [Fact]
    public void APointDecimalReadsTheSameUnderACommaCultureAndIntFieldsKeepTheirFormat()
    {
        Player.Reset();
        Store store = new Store();
        SolviraDataBinding binding = new GameObject("Binding").AddComponent<SolviraDataBinding>();
        InputField speed = new GameObject("Speed").AddComponent<InputField>();
        // Under a culture whose decimal separator is a comma, "1.5" still reads as 1.5 and 0.25 is
        // written with a point.
        Host.WithCulture("de-DE", () =>
        {
            binding.BindInputfieldToFloat("speed", () => store.Speed, speed, "F2");
            speed.text = "1.5";
            Assert.Equal(1.5f, store.Speed);
            store.Speed = 0.25f;
            Player.Frame();
            Assert.Equal((0.25f, "0.25"), (store.Speed, speed.text));
        });

        InputField count = new GameObject("Count").AddComponent<InputField>();
        InputField total = new GameObject("Total").AddComponent<InputField>();
        // An int field writes in its format: D2 gives "07" for 7, and F1 gives "3.0" for 3.
        binding.BindInputfieldToInt("count", () => store.Count, count, "D2");
        binding.BindInputfieldToInt("total", () => store.Total, total, "F1");
        Assert.Equal(("07", "3.0"), (count.text, total.text));
        // Each field is set to 5, then emptied: end of edit fills the 0 in the field's own format.
        foreach (InputField field in new[] { count, total })
        {
            field.text = "5";
            field.onEndEdit.Invoke(field.text);
            field.text = "";
            field.onEndEdit.Invoke(field.text);
        }
        Assert.Equal((0, "00", 0, "0.0"), (store.Count, count.text, store.Total, total.text));
        total.text = "4";
        total.onEndEdit.Invoke(total.text);
        // Both end of edit and the frame keep the format: 4 becomes "4.0", 9 becomes "09".
        store.Count = 9;
        Player.Frame();
        Assert.Equal((4, "4.0", "09"), (store.Total, total.text, count.text));
    }

    [Fact]
    public void SliderBlockV2KeepsItsRangeAndGivesItsValueOnTheStepGridFromMin()
    {
        Player.Reset();
        SliderBlockV2 slider = new GameObject("Slider").AddComponent<SliderBlockV2>();
        slider.Text_Value = new GameObject("Value").AddComponent<Text>();
        slider.Min = 0.5f;
        slider.Max = 2f;
        slider.DiscreteStep = 0.05f;
        slider.Format = "F2";
        slider.Suffixe = Parameter.Suffixe.UNITE_ARBITRAIRE;
        slider.CustomSuffixe = " m";
        List<float> sent = new List<float>();
        slider.OnValueChanged.AddListener(sent.Add);

        // (0.93 - 0.5) / 0.05 = 8.6, nearest step 9, so 0.5 + 9 × 0.05 = 0.95.
        slider.RawValue = 0.93f;
        Assert.Equal(0.95f, slider.Value);
        Assert.Equal("0.95 m", slider.Text_Value.text);
        // The same value again sends nothing: four sets, three values sent.
        slider.RawValue = 0.93f;
        // Out of range is clamped before the grid: 5 gives Max, -1 gives Min.
        slider.RawValue = 5f;
        Assert.Equal((2f, 2f), (slider.RawValue, slider.Value));
        slider.RawValue = -1f;
        Assert.Equal((0.5f, 0.5f), (slider.RawValue, slider.Value));
        Assert.Equal(new[] { 0.95f, 2f, 0.5f }, sent);

        // A step that does not divide the range: the nearest grid point past Max gives the one below.
        slider.Min = 0f;
        slider.Max = 1f;
        slider.DiscreteStep = 0.4f;
        // 1 / 0.4 = 2.5 steps; 1.2 would pass Max, so 0.8.
        slider.RawValue = 1f;
        Assert.Equal(0.8f, slider.Value, 5);
        // 0.5 / 0.4 = 1.25, nearest step 1, giving 0.4.
        slider.RawValue = 0.5f;
        Assert.Equal(0.4f, slider.Value, 5);

        slider.Min = -180f;
        slider.Max = 180f;
        // A step of 0 turns the grid off: the value is kept as set and only the label rounds.
        slider.DiscreteStep = 0f;
        slider.Suffixe = Parameter.Suffixe.ANGLE_DEG;
        slider.Format = "F1";
        slider.RawValue = -33.33f;
        Assert.Equal(-33.33f, slider.Value);
        Assert.Equal("-33.3°", slider.Text_Value.text);
    }

    [Fact]
    public void UIEnablerSetsItsColoursAndInteractableOnlyWhenItsStateChanges()
    {
        Player.Reset();
        GameObject go = new GameObject("Widget");
        UIEnabler enabler = go.AddComponent<UIEnabler>();
        Button button = go.AddComponent<Button>();
        Image fill = go.AddComponent<Image>();
        Text label = new GameObject("Label").AddComponent<Text>();
        enabler.selectables.Add(button);
        // Null entries in the lists are skipped.
        enabler.selectables.Add(null);
        enabler.fillImages.Add(fill);
        enabler.texts.Add(null);
        enabler.texts.Add(label);

        enabler.Interactable = false;
        Assert.False(button.interactable);
        Assert.Equal(new Color(156 / 255f, 156 / 255f, 156 / 255f, 1f), fill.color);
        Assert.Equal(new Color(225 / 255f, 225 / 255f, 225 / 255f, 1f), label.color);

        // Setting the same state again changes nothing, so a colour set meanwhile stays.
        label.color = Color.red;
        enabler.Interactable = false;
        Assert.Equal(Color.red, label.color);

        enabler.Interactable = true;
        Assert.True(button.interactable);
        Assert.Equal(new Color(0f, 232 / 255f, 232 / 255f, 1f), fill.color);
        Assert.Equal(Color.white, label.color);
    }
}
