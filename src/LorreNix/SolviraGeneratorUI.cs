/*
 * Builds UI widgets for generator items from prefabs held by the SolviraGenerator singleton. It
 * fills each widget with the parameter's current value and translated label, and can bind the
 * widget to data through SolviraDataBinding. GenerateUIItem is the single public entry: it picks a
 * title, separator, space or parameter widget to build. Each builder instantiates its prefab under
 * the container, writes named child Text elements through ApplyLabel and GetLabel, and records the
 * widget in a map keyed by its label in the current language. Each widget a builder returns is
 * also added to UiGroups under the item's group number, so all of a group's objects can be reached
 * together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using LorreNix.DataModel;
using LorreNix.Parameters;

using I2.Loc;

namespace LorreNix{
public class SolviraGeneratorUI {

	

	/// <summary>
	/// Like the widget maps below, this is keyed by the label translated into the language current
	/// at generation time. A later item with the same translated label replaces the earlier entry.
	/// </summary>
	private Dictionary<string, UnityEngine.UI.Text> texts = new Dictionary<string, UnityEngine.UI.Text>();
	public Dictionary<string, UnityEngine.UI.Text> Texts { get => texts; set => texts = value; }

	private Dictionary<string, UnityEngine.UI.Toggle> toggles = new Dictionary<string, UnityEngine.UI.Toggle>();
	public Dictionary<string, UnityEngine.UI.Toggle> Toggles { get => toggles; set => toggles = value; }

	private Dictionary<string, Parameters.SliderBlockV2> sliders = new Dictionary<string, Parameters.SliderBlockV2>();
	public Dictionary<string, Parameters.SliderBlockV2> Sliders { get => sliders; set => sliders = value; }

	private Dictionary<string, UnityEngine.UI.Dropdown> dropdowns = new Dictionary<string, UnityEngine.UI.Dropdown>();
	public Dictionary<string, UnityEngine.UI.Dropdown> Dropdowns { get => dropdowns; set => dropdowns = value; }

	private Dictionary<string, UnityEngine.UI.InputField> inputfields = new Dictionary<string, UnityEngine.UI.InputField>();
	public Dictionary<string, UnityEngine.UI.InputField> Inputfields { get => inputfields; set => inputfields = value; }

	/// <summary>
	/// Maps a group number to the objects generated for that group, in creation order.
	/// </summary>
	private Dictionary<int, List<GameObject>> uiGroups = new Dictionary<int, List<GameObject>>();
	public Dictionary<int, List<GameObject>> UiGroups { get => uiGroups; set => uiGroups = value; }

	/// <summary>
	/// Creates the list on first use, and also replaces a null list stored under the key.
	/// </summary>
	private void AddToGroup(GameObject obj, int group){
		if(!UiGroups.ContainsKey(group) || UiGroups[group] == null){
			UiGroups[group] = new List<GameObject>();
		}
		UiGroups[group].Add(obj);
	}

	

	// Instanciate the appropriate prefab depends of the item type
	public void GenerateUIItem(SolviraGeneratorItem item, Transform container, SolviraGenerator.ItemType type, bool generateBindings){
		// The title, separator and space flags are tested in this order, so the first one set wins
		// and Param is never read for these items.
		if(item.IsTitle){ //The object generate is a title
			UnityEngine.UI.Text ui_label = GenerateUITitle(item.LocalizedLabel, container);
			if(ui_label != null){
				AddToGroup(ui_label.gameObject, item.UiGroup);
				return;
			}

		}else if(item.IsSeparator){ //The object generate is a separator
			GameObject ui_separator = GenerateUISeparator(container);
			if(ui_separator != null){
				AddToGroup(ui_separator, item.UiGroup);
				return;
			}

		}else if(item.IsSpace){ //The object generate is a space
			GameObject ui_space = GenerateUISpace(container);
			if(ui_space != null){
				AddToGroup(ui_space, item.UiGroup);
				return;
			}

		}else {

			// Only Parameter items get interactive widgets. A Result item gets a read-only text
			// only for Int, Float and String. Every other combination creates nothing.
			switch (item.Param.Type) {
				case DataModel.ParameterType.Slider: //The object is a slider
					if(type == SolviraGenerator.ItemType.Parameter){
						Parameters.SliderBlockV2 slider = GenerateUISlider(item.Param, item.LocalizedLabel, container,  generateBindings);
						if(slider != null){
							AddToGroup(slider.gameObject, item.UiGroup);
							return;
						}
					}
				break;
				case DataModel.ParameterType.Bool: //The object is a toggle
					if(type == SolviraGenerator.ItemType.Parameter){
						UnityEngine.UI.Toggle toggle = GenerateUIToggle(item.Param, item.LocalizedLabel, container, generateBindings);
						if(toggle != null){
							AddToGroup(toggle.gameObject, item.UiGroup);
							return;
						}
					}
				break;
				case DataModel.ParameterType.Dropdown: //The object is a dropdown
					if(type == SolviraGenerator.ItemType.Parameter){
						UnityEngine.UI.Dropdown dropdown = GenerateUIDropdown(item.Param, item.LocalizedLabel, container, generateBindings);
						if(dropdown != null){
							AddToGroup(dropdown.gameObject, item.UiGroup);
							return;
						}
					}
				break;
				case DataModel.ParameterType.Int: //The object is an inputfield
				case DataModel.ParameterType.Float:
				case DataModel.ParameterType.String:
					if(type == SolviraGenerator.ItemType.Parameter){
						UnityEngine.UI.InputField inputfield = GenerateUIInputfield(item.Param, item.LocalizedLabel, container, generateBindings);
						if(inputfield != null){
							AddToGroup(inputfield.gameObject, item.UiGroup);
							return;
						}
					}else if(type == SolviraGenerator.ItemType.Result){
						UnityEngine.UI.Text text = GenerateUIText(item.Param, item.LocalizedLabel, container, generateBindings);
						if(text != null){
							AddToGroup(text.gameObject, item.UiGroup);
						}
					}
				break;
				default:
				break;
			}
		}
	}

	/// <summary>
	/// Returns null when the title prefab is unset or when the instance has no Text component on
	/// its root object.
	/// </summary>
	private UnityEngine.UI.Text GenerateUITitle(DataModel.LocalizedString label, Transform container){
		UnityEngine.UI.Text ui_label = null;

		if(SolviraGenerator.Instance.TitlePrefab != null){
			GameObject obj = MonoBehaviour.Instantiate(SolviraGenerator.Instance.TitlePrefab, container);
			// The object name is built from the label's ToString result, while the displayed text
			// comes from GetFromCurrentI2Language.
			obj.name = "Title - " + label;
			
			ui_label = obj.GetComponent<UnityEngine.UI.Text>();
		
			if(ui_label != null){
				ui_label.text = label.GetFromCurrentI2Language();
				ui_label.color = SolviraGenerator.Instance.ColorLabel;
			}
		}

	
		return ui_label;
	}

	private GameObject GenerateUISeparator(Transform container){
		GameObject obj = null;

		if(SolviraGenerator.Instance.SeparatorPrefab != null){
			obj = MonoBehaviour.Instantiate(SolviraGenerator.Instance.SeparatorPrefab, container);
			obj.name = "Separator";

			// Only the first Image found in the instance's hierarchy is recolored.
			UnityEngine.UI.Image ui_separator = obj.GetComponentInChildren<UnityEngine.UI.Image>();

			if(ui_separator != null){
				ui_separator.color = SolviraGenerator.Instance.ColorLabel;
			}
		}
		return obj;
	}

	private GameObject GenerateUISpace(Transform container){
		GameObject obj = null;

		if(SolviraGenerator.Instance.SpacePrefab != null){
			obj = MonoBehaviour.Instantiate(SolviraGenerator.Instance.SpacePrefab, container);
			obj.name = "Space";
		}

		return obj;
	}

	private Parameters.SliderBlockV2 GenerateUISlider(ParameterValue pv, LocalizedString label, Transform container, bool generateBindings){
		Parameters.SliderBlockV2 ui_slider = null;

		if(SolviraGenerator.Instance.SliderPrefab != null){
			GameObject slider = MonoBehaviour.Instantiate(SolviraGenerator.Instance.SliderPrefab, container);
			slider.name = "Slider - " + label;
			
			UnityEngine.UI.Text ui_label;
			ui_slider = slider.GetComponentInChildren<Parameters.SliderBlockV2>();

			if(ui_slider != null){

				// pv.Value must hold a DataModel.ParameterSlider. Any other value makes this cast
				// throw InvalidCastException.
				DataModel.ParameterSlider sv = (DataModel.ParameterSlider)pv.Value;

				ui_slider.Min = sv.Min;
				ui_slider.Max = sv.Max;
				ui_slider.DiscreteStep = sv.Step;
				ui_slider.Suffixe = Parameters.Parameter.Suffixe.UNITE_ARBITRAIRE;
				ui_slider.CustomSuffixe = pv.Suffix;
				ui_slider.Format = pv.Format;
				
				// Writes the suffix into the child Text whose name contains "Value" before
				// RawValue is assigned. ApplyLabel also recolors that Text.
				ui_label = ApplyLabel(slider, pv.Suffix, "Value");		
				
				ui_slider.RawValue = sv.Value;
				
				ui_label = ApplyLabel(slider, label.GetFromCurrentI2Language());

				if(generateBindings){

					// Float bindings are checked before int bindings, so a label found in both
					// tables is bound as a float.
					if(SolviraGenerator.Instance.BindingsFloat.ContainsKey(label)){
						SolviraDataBinding.Instance.BindSliderToFloat(label, SolviraGenerator.Instance.BindingsFloat[label], ui_slider, pv.Format);
					}else if(SolviraGenerator.Instance.BindingsInt.ContainsKey(label)){
						SolviraDataBinding.Instance.BindSliderToInt(label, SolviraGenerator.Instance.BindingsInt[label], ui_slider, pv.Format);
					}
				}

				Sliders[label.GetFromCurrentI2Language()] = ui_slider; 
			}
			
		}

		// Null when the prefab or its SliderBlockV2 is missing.
		return ui_slider;
	}

	private UnityEngine.UI.Toggle GenerateUIToggle(ParameterValue pv, LocalizedString label, Transform container, bool generateBindings){
		UnityEngine.UI.Toggle ui_toggle = null;

		if(SolviraGenerator.Instance.TogglePrefab != null){
			GameObject toggle = MonoBehaviour.Instantiate(SolviraGenerator.Instance.TogglePrefab, container);
			toggle.name = "Toggle - " + label;
			
			ui_toggle = toggle.GetComponentInChildren<UnityEngine.UI.Toggle>();

			if(ui_toggle != null){ 

				// This is an unboxing cast, so pv.Value must be a boxed bool or it throws.
				bool v = (bool)pv.Value;

				ui_toggle.isOn = v;

				ApplyLabel(toggle, label.GetFromCurrentI2Language());

				if(generateBindings){

					// Toggles bind only to bool data.
					if(SolviraGenerator.Instance.BindingsBool.ContainsKey(label)){
						SolviraDataBinding.Instance.BindToggleToBool(label, SolviraGenerator.Instance.BindingsBool[label], ui_toggle, pv.Format);
					}

				}
				
				Toggles[label.GetFromCurrentI2Language()] = ui_toggle;
			}
		}

		return ui_toggle;
	}

	private UnityEngine.UI.Dropdown GenerateUIDropdown(ParameterValue pv, LocalizedString label, Transform container, bool generateBindings){
		UnityEngine.UI.Dropdown ui_dropdown = null;

		if(SolviraGenerator.Instance.DropdownPrefab != null){
			GameObject dropdown = MonoBehaviour.Instantiate(SolviraGenerator.Instance.DropdownPrefab, container);
			dropdown.name = "Dropdown - " + label;

			// Any DropdownBlock on the prefab is removed, so its per-frame syncing with
			// ParametersManager does not act on this dropdown, whose value comes from pv instead.
			Parameters.DropdownBlock block_dropdown = dropdown.GetComponentInChildren<Parameters.DropdownBlock>();

			if(block_dropdown != null){
				MonoBehaviour.Destroy(block_dropdown);
			}
			
			ui_dropdown = dropdown.GetComponentInChildren<UnityEngine.UI.Dropdown>();

			if(ui_dropdown != null){

				DataModel.ParameterDropdown values = (DataModel.ParameterDropdown)pv.Value;

				Debug.Log("Generate dd with value : " + values.Value);
				// Options are rebuilt in the current language before the index is set, so
				// values.Value refers to the new list. For example, three options with Value 1
				// select the second option.
				ui_dropdown.options.Clear();
				foreach(DataModel.LocalizedString option in values.Options){
					ui_dropdown.options.Add( new UnityEngine.UI.Dropdown.OptionData(option.GetFromCurrentI2Language()) );
				}
				ui_dropdown.value = values.Value;
				
				ApplyLabel(dropdown, label.GetFromCurrentI2Language());


				if(generateBindings){

					// Dropdowns bind only to int data, which is the selected index.
					if(SolviraGenerator.Instance.BindingsInt.ContainsKey(label)){
						SolviraDataBinding.Instance.BindDropdownToInt(label,SolviraGenerator.Instance.BindingsInt[label], ui_dropdown, pv.Format);
					}

				}

				
				Debug.Log("Dropdown generated with value : "+ui_dropdown.value);
				Dropdowns[label.GetFromCurrentI2Language()] = ui_dropdown;
			}
		}

		return ui_dropdown;
	}

	private UnityEngine.UI.InputField GenerateUIInputfield(ParameterValue pv, LocalizedString label, Transform container, bool generateBindings){
		UnityEngine.UI.InputField ui_inputfield = null;

		if(SolviraGenerator.Instance.InputfieldPrefab != null){
			GameObject inputfield = MonoBehaviour.Instantiate(SolviraGenerator.Instance.InputfieldPrefab, container);
			inputfield.name = "Inputfield - " + label;
			
			ui_inputfield = inputfield.GetComponentInChildren<UnityEngine.UI.InputField>();

			if(ui_inputfield != null){ 
				string str_value = "";

				// Formats the starting value with pv.Format under the current culture. For
				// example, 2.5f with "0.00" gives "2.50", or "2,50" under a comma-decimal culture.
				// contentType then limits what the user may type.
				switch(pv.Type){
					case DataModel.ParameterType.Float:
						str_value = ((float)pv.Value).ToString(pv.Format);

						ui_inputfield.contentType = UnityEngine.UI.InputField.ContentType.DecimalNumber;
						ui_inputfield.text = str_value;

						if(generateBindings){

							if(SolviraGenerator.Instance.BindingsFloat.ContainsKey(label)){
								SolviraDataBinding.Instance.BindInputfieldToFloat(label, SolviraGenerator.Instance.BindingsFloat[label], ui_inputfield, pv.Format);
							}

						}
					break;
					case DataModel.ParameterType.Int:
						str_value = ((int)pv.Value).ToString(pv.Format);

						ui_inputfield.contentType = UnityEngine.UI.InputField.ContentType.IntegerNumber;
						ui_inputfield.text = str_value;

						if(generateBindings){

							if(SolviraGenerator.Instance.BindingsInt.ContainsKey(label)){
								SolviraDataBinding.Instance.BindInputfieldToInt(label, SolviraGenerator.Instance.BindingsInt[label], ui_inputfield, pv.Format);
							}

						}
					break;
					case DataModel.ParameterType.String:
						str_value = (string)pv.Value;

						ui_inputfield.contentType = UnityEngine.UI.InputField.ContentType.Standard;
						ui_inputfield.text = str_value;

						if(generateBindings){

							if(SolviraGenerator.Instance.BindingsString.ContainsKey(label)){
								SolviraDataBinding.Instance.BindInputfieldToString(label, SolviraGenerator.Instance.BindingsString[label], ui_inputfield, pv.Format);
							}

						}
					break;
				}

				// The label goes to the child whose name contains "Label" and the suffix to the
				// one containing "Unit". A missing child only logs a message.
				ApplyLabel(inputfield, label.GetFromCurrentI2Language());
				ApplyLabel(inputfield, pv.Suffix, "Unit");

				Inputfields[label.GetFromCurrentI2Language()] = ui_inputfield;
			}
		}

		return ui_inputfield;
	}

	/// <summary>
	/// Unlike the other builders, this one shows the value as text only, and its bindings target
	/// the "Value" child found by GetLabel rather than an input control.
	/// </summary>
	private UnityEngine.UI.Text GenerateUIText(ParameterValue pv, LocalizedString label, Transform container, bool generateBindings){
		UnityEngine.UI.Text ui_text = null;

		if(SolviraGenerator.Instance.TextPrefab != null){
			GameObject text = MonoBehaviour.Instantiate(SolviraGenerator.Instance.TextPrefab, container);
			text.name = "Text - " + label;

			string str_value = "";
			// A type other than Float, Int or String leaves the value text empty.
			switch(pv.Type){
				case DataModel.ParameterType.Float:
					str_value = ((float)pv.Value).ToString(pv.Format);
					
					if(generateBindings){
						if(SolviraGenerator.Instance.BindingsFloat.ContainsKey(label)){
							SolviraDataBinding.Instance.BindTextToFloat(label, SolviraGenerator.Instance.BindingsFloat[label], GetLabel(text, "Value") , pv.Format);
						}
					}
				break;
				case DataModel.ParameterType.Int:
					str_value = ((int)pv.Value).ToString(pv.Format);
					if(generateBindings){
						if(SolviraGenerator.Instance.BindingsInt.ContainsKey(label)){
							SolviraDataBinding.Instance.BindTextToInt(label, SolviraGenerator.Instance.BindingsInt[label], GetLabel(text, "Value"), pv.Format);
						}
					}
				break;
				case DataModel.ParameterType.String:				
					str_value = (string)pv.Value;
					if(generateBindings){
						if(SolviraGenerator.Instance.BindingsString.ContainsKey(label)){
							SolviraDataBinding.Instance.BindTextToString(label, SolviraGenerator.Instance.BindingsString[label], GetLabel(text, "Value"), pv.Format);
						}
					}
				break;
			}

			ApplyLabel(text, label.GetFromCurrentI2Language());
			ApplyLabel(text, pv.Suffix, "Unit");
			// ui_text is the "Value" child. When the prefab has none, null is returned and stored
			// under this label.
			ui_text = ApplyLabel(text, str_value, "Value");
			Texts[label.GetFromCurrentI2Language()] = ui_text;
		}

		return ui_text;
	}

	/// <summary>
	/// Sets the text and color of the first child Text whose name contains searchFor and returns
	/// it. Otherwise it logs a message and returns null.
	/// </summary>
	private UnityEngine.UI.Text ApplyLabel(GameObject obj, string label, string searchFor = "Label"){
		UnityEngine.UI.Text ui_label = GetLabel(obj, searchFor);
		if(ui_label != null){
			ui_label.text = label;
			ui_label.color = SolviraGenerator.Instance.ColorLabel;
		}else{
			Debug.Log("Can't find Label " + searchFor);
		}

		return ui_label;
	}

	/// <summary>
	/// GetComponentsInChildren searches the object itself and its descendants, and skips inactive
	/// ones by default. The name test is a case-sensitive substring match, so with "Label" a Text
	/// named "SubLabel" also matches, and the first match in hierarchy order wins.
	/// </summary>
	private UnityEngine.UI.Text GetLabel(GameObject obj, string searchFor = "Label"){
		
		Text[] texts = obj.GetComponentsInChildren<Text>();
		
		foreach(Text text in texts){
			if(text.name.Contains(searchFor)){
				return text;
			}

		}

		return null;
	}
}
}
