using System.Collections.Generic;
using LorreNix.DataModel;
using UnityEngine;
using Xunit;

public class ParameterValueTests
{
    [Fact]
    public void ConvertsComparesAndSetsSlidersAndDropdowns()
    {
        // A float read as an int truncates, so 2.9 gives 2. Its string follows the "F2" format
        // passed in.
        ParameterValue f = new ParameterValue(2.9f, ParameterType.Float, null, "F2");
        Assert.Equal(2, f.GetIntValue());
        Assert.Equal("2.90", f.GetStringValue());
        Assert.False(f.GetBoolValue());
        Assert.Null(f.GetSliderValue());

        ParameterValue slider = new ParameterValue(new ParameterSlider(3f, 0f, 10f, 1f), ParameterType.Slider);
        slider.SetSliderValue(7f);
        Assert.Equal(7f, slider.GetFloatValue());
        // A dropdown setter called on a slider leaves the value at 7.
        slider.SetDropdownValue(1);
        Assert.Equal(7, slider.GetIntValue());

        ParameterValue dropdown = new ParameterValue(new ParameterDropdown(0, new List<LocalizedString>()), ParameterType.Dropdown);
        dropdown.SetDropdownValue(2);
        Assert.Equal(2, dropdown.GetDropdownValue().Value);

        Assert.Equal(-1, ParameterValue.Compare(new ParameterValue(1, ParameterType.Int), new ParameterValue(2, ParameterType.Int)));
        // 0.1f + 0.2f is not exactly 0.3f as a float, so Compare must allow a tolerance to return
        // 0 here.
        Assert.Equal(0, ParameterValue.Compare(new ParameterValue(0.1f + 0.2f, ParameterType.Float), new ParameterValue(0.3f, ParameterType.Float)));
        // An Int 1 against the Float 2.9 compares as 0.
        Assert.Equal(0, ParameterValue.Compare(new ParameterValue(1, ParameterType.Int), f));
        Assert.Equal(1, ParameterValue.CompareValues(ParameterType.Slider, slider.Value, 5f));

        ParameterValue v2 = new ParameterValue(new Vector2(1f, 2f), ParameterType.Vector2);
        Assert.Equal(new Vector3(1f, 2f, 0f), v2.GetVector3Value());
        Assert.Empty(v2.GetStringListValue());
        // Set replaces the type along with the value.
        v2.Set("a.png", ParameterType.ImagePath);
        Assert.Equal("a.png", v2.GetImagePathValue());
    }
}
