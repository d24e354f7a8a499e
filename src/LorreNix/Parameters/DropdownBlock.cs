using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using I2.Loc;

namespace LorreNix.Parameters{
[ExecuteInEditMode]
/// <summary>
/// This script is used to manage a single dropdown parameter
/// </summary>
public class DropdownBlock : MonoBehaviour {
	[HideInInspector]
	public bool controlledByParameterManager = false; //Does the value of the dropdown is manage by the ParameterManager?

	[HideInInspector]
	public string parameterName = "";	//Parameter ID in the parameter manager

	/// <summary>
	/// -1 means not yet synced, which forces a push on the first Update. Start has already set the
	/// dropdown to the parameter's value, so that push keeps the stored choice.
	/// </summary>
	private int last_dropdownValue = -1; //Store the last modification

	public DropdownParameter dropdownParameter; //Contains the value of the dropdown

	public Dropdown Dropdown_AttachedDropdown; //Reference to the dropdown component in the Scene

	//Check for existing parameter, then initiate the dropdown options with the parameter values
	private void Start() {
		if(controlledByParameterManager)
		{
			if(ParametersManager.Exists(parameterName))
			{
				dropdownParameter = ParametersManager.GetParameter(parameterName).GetDropdown();
				Dropdown_AttachedDropdown.ClearOptions();
				Dropdown_AttachedDropdown.AddOptions(dropdownParameter.GetDropdownOptions(LocalizationManager.CurrentLanguage).ToList<string>());
				Dropdown_AttachedDropdown.value = dropdownParameter.value;
			}
		}
	}
	//Update the value of the dropdown and invokes the event OnValueChanged if the value has changed
	void Update () {
		// Widget to parameter: a change made in the dropdown is written to dropdownParameter and
		// announced.
		if(last_dropdownValue == -1 || last_dropdownValue != Dropdown_AttachedDropdown.value)
		{
			last_dropdownValue = Dropdown_AttachedDropdown.value;
			last_paramValue = Dropdown_AttachedDropdown.value; 
			// Throws NullReferenceException when dropdownParameter was never assigned, as when the
			// manager has no matching ID.
			dropdownParameter.value = Dropdown_AttachedDropdown.value;
			OnValueChanged.Invoke(Dropdown_AttachedDropdown.value);
		}

		// Parameter to widget: runs after the first branch, so when both sides changed in one
		// frame the widget value wins and this branch stays idle.
		if(last_paramValue == -1 || last_paramValue != dropdownParameter.value)
		{
			last_dropdownValue = dropdownParameter.value;
			last_paramValue = dropdownParameter.value; 
			Dropdown_AttachedDropdown.value = dropdownParameter.value;
			OnValueChanged.Invoke(dropdownParameter.value);
		}

		if(controlledByParameterManager)
		{
			if(ParametersManager.Exists(parameterName))
			{
				// The whole object is written back every frame, not just on change.
				ParametersManager.SetParameter(parameterName, dropdownParameter);
			}
		}
	}

	[System.Serializable]
	public class UnityEventInt : UnityEvent<int>{}

	//Event invoked when the states on the dropdown changes
	public UnityEventInt OnValueChanged;

	public int GetSelectedIndex() => Dropdown_AttachedDropdown.value;
	public void SetSelectedIndex(int index) => Dropdown_AttachedDropdown.value = index;

	internal int GetValue() => Dropdown_AttachedDropdown.value;
	internal string GetTextValue() => Dropdown_AttachedDropdown.options[Dropdown_AttachedDropdown.value].text;
	internal void SetValue(int v) => Dropdown_AttachedDropdown.value = v;

	int last_paramValue = -1;
}
}
