using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LorreNix.Parameters{
/// <summary>
/// A slider value kept within Min..Max and shown, formatted and suffixed, in its value text; Value
/// snaps the raw value to the DiscreteStep grid that starts at Min.
/// </summary>
public class SliderBlockV2 : MonoBehaviour {

	public float Min = 0f;
	public float Max = 1f;
	public float DiscreteStep = 0f; //0: no grid

	public Parameter.Suffixe Suffixe = Parameter.Suffixe.NONE;
	public string CustomSuffixe = ""; //Shown when Suffixe is UNITE_ARBITRAIRE
	public string Format = ""; //.NET numeric format of the shown value, e.g. "F2"

	public Text Text_Value; //Text that shows the value

	[System.Serializable]
	public class UnityEventFloat : UnityEvent<float>{}

	//Event invoked with Value when the raw value changes
	public UnityEventFloat OnValueChanged = new UnityEventFloat();

	private float rawValue;
	private bool rawValueSet = false;

	/// <summary>
	/// Setting it clamps it to Min..Max. A new value (and the first one set) rewrites the value
	/// text and invokes OnValueChanged.
	/// </summary>
	public float RawValue {
		get => rawValue;
		set {
			float v = value < Min ? Min : (value > Max ? Max : value);
			if(rawValueSet && v == rawValue){
				return;
			}
			rawValue = v;
			rawValueSet = true;
			UpdateText();
			OnValueChanged.Invoke(Value);
		}
	}

	/// <summary>
	/// RawValue rounded to the nearest Min + k * DiscreteStep, one step lower when that would pass
	/// Max; RawValue itself when DiscreteStep is 0. Example: Min 0.5, step 0.05, raw 0.93 gives 0.95.
	/// </summary>
	public float Value {
		get {
			if(DiscreteStep <= 0f){
				return rawValue;
			}
			// Worked in double so a grid point such as 0.5 + 9 * 0.05 comes out as the float 0.95.
			double steps = System.Math.Round(((double)rawValue - Min) / DiscreteStep, System.MidpointRounding.AwayFromZero);
			float v = (float)(Min + steps * DiscreteStep);
			if(v > Max){
				v = (float)(Min + (steps - 1) * DiscreteStep);
			}
			return v;
		}
	}

	private void UpdateText(){
		if(Text_Value != null){
			string suffixe = Suffixe == Parameter.Suffixe.UNITE_ARBITRAIRE ? CustomSuffixe : Parameter.GetSuffixe(Suffixe);
			Text_Value.text = Value.ToString(Format) + suffixe;
		}
	}
}
}
