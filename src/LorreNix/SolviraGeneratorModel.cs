using System.Collections.Generic;

using LorreNix.DataModel;

namespace LorreNix{
/// <summary>
/// Makes the ParameterValue of each kind of generated setting. The default value is a copy of the
/// starting value, so changing the value later leaves the default as it was.
/// </summary>
public class SolviraGeneratorModel {

	// Value is the selected index into options.
	public ParameterValue CreateDropdownParameter(LocalizedString label, int value, List<LocalizedString> options){
		return new ParameterValue(new ParameterDropdown(value, options), ParameterType.Dropdown, new ParameterDropdown(value, options));
	}

	public ParameterValue CreateBoolParameter(LocalizedString label, bool value){
		return new ParameterValue(value, ParameterType.Bool, value);
	}

	// Format is a .NET numeric format string for the shown value, e.g. "F2"; suffix follows it.
	public ParameterValue CreateSliderParameter(LocalizedString label, float value, float min, float max, float step, string format, string suffix){
		return new ParameterValue(new ParameterSlider(value, min, max, step), ParameterType.Slider, new ParameterSlider(value, min, max, step), format, suffix);
	}

	public ParameterValue CreateIntParameter(LocalizedString label, int value, string suffix){
		return new ParameterValue(value, ParameterType.Int, value, "", suffix);
	}
}
}
