/*
 * Holds the simulation's named parameters in a scene singleton and gives static read and write
 * access by parameter ID. All accessors except GetParameters first fill the static instance field
 * with a scene search when it is still null. They then scan the list for the first entry with a
 * matching ID. A Parameter keeps one value slot per kind plus a type tag and a unit suffix.
 * DropdownParameter and SliderParameter hold the composite values and convert to and from JSON
 * with Newtonsoft.
 */
using System.Collections.Generic;
using UnityEngine;

using LorreNix.DataModel;

using Newtonsoft.Json;

using TMPro;

namespace LorreNix.Parameters{
[ExecuteInEditMode]
/// <summary>
/// This script manages the parameters of the simulation
/// </summary>
public class ParametersManager : MonoBehaviour {

	/// <summary>
	/// Entries are found by a linear search on parameterID, so with duplicate IDs the first one in
	/// list order is the one read and written.
	/// </summary>
	public List<Parameter> parameters = new List<Parameter>(); //List of the parameters

	/// <summary>
	/// Set by Awake, or set later by the static accessors through FindObjectOfType when it is still
	/// null.
	/// </summary>
	public static ParametersManager instance;

	private void Awake() {
		// The instance == this test lets Awake run again on the same object without destroying it.
		// Another object that already holds instance causes this GameObject to be destroyed.
		if(instance == this || instance == null){
			instance = this;
		}else{
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// Returns true when an entry has this exact ID. String equality here is ordinal and
	/// case-sensitive, so "Speed" and "speed" are different IDs.
	/// </summary>
	public static bool Exists(string parameterID){
		if (instance == null){
            instance = FindObjectOfType<ParametersManager>();
        }
		return instance.parameters.Find(x => x.parameterID == parameterID) != null;
	}

	/// <summary>
	/// Every SetParameter overload writes only its own value slot and leaves parameterType
	/// untouched. An unknown ID is ignored without any error.
	/// </summary>
	public static void SetParameter(string parameterID, int intParameter){ 
		Parameter parameter = GetParameter(parameterID);
		if(parameter != null)
		{
			parameter.valueInt = intParameter;
		}
	}
	public static void SetParameter(string parameterID, float floatParameter){ 
		Parameter parameter = GetParameter(parameterID);
		if(parameter != null)
		{
			parameter.valueFloat = floatParameter;
		}
	}
	public static void SetParameter(string parameterID, bool boolParameter){ 
		Parameter parameter = GetParameter(parameterID);
		if(parameter != null)
		{
			parameter.valueBool = boolParameter;
		}
	}
	public static void SetParameter(string parameterID, string stringParameter){ 
		Parameter parameter = GetParameter(parameterID);
		if(parameter != null)
		{
			parameter.valueString = stringParameter;
		}
	}
	public static void SetParameter(string parameterID, SliderParameter sliderParameter){ 
		Parameter parameter = GetParameter(parameterID);
		if(parameter != null)
		{
			parameter.valueSlider = sliderParameter;
		}
	}
	/// <summary>
	/// Stores the given object reference itself, so later changes made to that DropdownParameter
	/// are also seen through the parameter.
	/// </summary>
	public static void SetParameter(string parameterID, DropdownParameter dropdownParameter){ 
		Parameter parameter = GetParameter(parameterID);
		if(parameter != null)
		{
			parameter.valueDropdown = dropdownParameter;
		}
	}

	/// <summary>
	/// Unlike the other accessors, this one does not look up the instance when it is null.
	/// </summary>
	public static List<Parameter> GetParameters()=> instance.parameters;
	/// <summary>
	/// Returns null when no entry has this ID.
	/// </summary>
	public static Parameter GetParameter(string parameterID){
		if (instance == null){
            instance = FindObjectOfType<ParametersManager>();
        }
		return instance.parameters.Find(x => x.parameterID == parameterID);
	} 

	/// <summary>
	/// Chooses the value slot from the type argument and returns it boxed. A T outside the listed
	/// types gives null. T = Parameter returns the entry itself, which is null for an unknown ID.
	/// </summary>
	public static object GetParameter<T>(string parameterID){
		if (instance == null){
            instance = FindObjectOfType<ParametersManager>();
        }
		Parameter parameter = instance.parameters.Find(x => x.parameterID == parameterID);
		if(typeof(T) == typeof(Parameter)){
			return parameter;
		}else if(typeof(T) == typeof(int)){
			return parameter.GetInt();
		}else if(typeof(T) == typeof(float)){
			return parameter.GetFloat();
		}else if(typeof(T) == typeof(bool)){
			return parameter.GetBool();
		}else if(typeof(T) == typeof(string)){
			return parameter.GetString();
		}else if(typeof(T) == typeof(DropdownParameter)){
			return parameter.GetDropdown();
		}else if(typeof(T) == typeof(SliderParameter)){
			return parameter.GetSlider();
		}else{
			return null;
		}
	} 
	
	
	/// <summary>
	/// The typed getters return a default for an unknown ID (0, 0f, false or null), so a missing
	/// parameter looks the same as a stored default.
	/// </summary>
	public static int GetParameter_Int(string parameterID){ 
		Parameter parameter = GetParameter(parameterID);
		if(parameter != null)
		{
			return parameter.valueInt;
		}
		return 0;
	}
	public static float GetParameter_Float(string parameterID){ 
		Parameter parameter = GetParameter(parameterID);
		if(parameter != null)
		{
			return parameter.valueFloat;
		}
		return 0.0f;
	}
	public static bool GetParameter_Bool(string parameterID){
		Parameter parameter = GetParameter(parameterID);
		if(parameter != null)
		{
			return parameter.valueBool;
		}
		return false;
	}
	public static string GetParameter_String(string parameterID){ 
		Parameter parameter = GetParameter(parameterID);
		if(parameter != null)
		{
			return parameter.valueString;
		}
		return null;
	}
	public static SliderParameter GetParameter_Slider(string parameterID){ 
		Parameter parameter = GetParameter(parameterID);
		if(parameter != null)
		{
			return parameter.valueSlider;
		}
		return null;
	}
	public static DropdownParameter GetParameter_Dropdown(string parameterID){ 
		Parameter parameter = GetParameter(parameterID);
		if(parameter != null){
			return parameter.valueDropdown;
		}
		return null;
	}
}

/// <summary>
/// Nothing here ties the value slots to parameterType. Any slot can be read or written whatever the
/// type tag says, and every slot is serialized.
/// </summary>
[System.Serializable]
public class Parameter {

	public string parameterID; //Unique ID
	public TranslatedTermList parameterName; //Name of the parameter
	public ParameterType parameterType; //Type of the parameter
	public int valueInt; //value of the parameter if it is an integer
	public float valueFloat;  //value of the parameter if it is a float
	public bool valueBool;  //value of the parameter if it is a boolean
	public string valueString;  //value of the parameter if it is a string
	public DropdownParameter valueDropdown;  //value of the parameter if it is a dropdown
	public SliderParameter valueSlider;  //value of the parameter if it is a slider
	/// <summary>
	/// Used as an index into GetSuffixes, so the enum order and the array order must stay aligned.
	/// </summary>
	public Suffixe parameterSuffixe; //Suffixe for int and float

	public int GetInt() {return valueInt;}
	public void SetInt(int value) {valueInt = value;}

	public float GetFloat() {return valueFloat;}
	public void SetFloat(float value) {valueFloat = value;}

	public bool GetBool() {return valueBool;}
	public void SetBool(bool value) {valueBool = value;}

	public string GetString() {return valueString;}
	public void SetString(string value) {valueString = value;}

	public DropdownParameter GetDropdown() {return valueDropdown;}
	public void SetDropdown(DropdownParameter value) {valueDropdown = value;}

	public SliderParameter GetSlider() {return valueSlider;}
	public void SetSlider(SliderParameter value) {valueSlider = value;}


	public enum ParameterType{INT, FLOAT, BOOL, STRING, DROPDOWN, SLIDER}
	/// <summary>
	/// Each member's numeric value is its index in GetSuffixes. For example, ANGLE_DEG is 3 and
	/// maps to "°". Both the enum and the array have ten entries.
	/// </summary>
	public enum Suffixe{ NONE, DISTANCE_M, DISTANCE_CM, ANGLE_DEG, TEMPS_S, PERCENTAGE, VITESSE_KM_H, VITESSE_M_S, POIDS_KG, UNITE_ARBITRAIRE}
	/// <summary>
	/// Builds a new array on every call. NONE maps to a single space rather than to an empty
	/// string.
	/// </summary>
	public static string[] GetSuffixes() => new string[]{" ", "m", "cm", "°", "s", "%", "km∕h", "m∕s", "kg", "UA"};
	public static string GetSuffixe(Suffixe suffixe){
		// A value cast from an int past the last member returns an empty string instead of
		// indexing beyond the array.
		if((int)suffixe < GetSuffixes().Length)
		{
			return GetSuffixes()[(int)suffixe];
		}
		return "";
	}
	/// <summary>
	/// Does the same lookup for this parameter's own suffix.
	/// </summary>
	public string GetSuffixe(){
		if((int)parameterSuffixe < GetSuffixes().Length)
		{
			return GetSuffixes()[(int)parameterSuffixe];
		}
		return "";
	}
}

[System.Serializable]
/// <summary>
/// Store the Dropdown value in a serializable format
/// </summary>
public class DropdownParameter {
	/// <summary>
	/// The selected index into dropdownElements.
	/// </summary>
	public int value;
	public List<TranslatedTermList> dropdownElements = new List<TranslatedTermList>();

	/// <summary>
	/// Translates each element into the given language and keeps list order, so option i matches
	/// value i.
	/// </summary>
	public string[] GetDropdownOptions(string language) {
		string[] ret = new string[dropdownElements.Count];
		for (int i = 0; i < ret.Length; ++i)
		{
			ret[i] = dropdownElements[i].GetTranslation(language);
		}
		return ret;
	}

	public string ToSerialiezedObject(){
		return JsonConvert.SerializeObject(this);
	}

	public static string ToSerialiezedObject(DropdownParameter dropdownParameter){
		return JsonConvert.SerializeObject(dropdownParameter);
	}

	/// <summary>
	/// Any exception thrown while parsing is caught and gives null, so callers must check for null.
	/// </summary>
	public static DropdownParameter FromSerialiezedObject(string str){
		try {
			return JsonConvert.DeserializeObject<DropdownParameter>(str);
		}catch (System.Exception e){
			return null;
		}
	}
}

[System.Serializable]
/// <summary>
/// Store the Slider value in a serializable format
/// </summary>
public class SliderParameter {
	/// <summary>
	/// A new slider defaults to a range of 0 to 1 with a coefficient of 1. MinValue and Value start
	/// at 0.
	/// </summary>
	public float MinValue;
	public float Value;
	public float MaxValue = 1;
	public bool DiscreteSteps;
	public float Coefficient = 1;

	public string ToSerialiezedObject(){
		return JsonConvert.SerializeObject(this);
	}
	public static string ToSerialiezedObject(SliderParameter sliderParameter){
		return JsonConvert.SerializeObject(sliderParameter);
	}
	/// <summary>
	/// Returns null instead of throwing when the JSON cannot be parsed.
	/// </summary>
	public static SliderParameter FromSerialiezedObject(string str){
		try {
			return JsonConvert.DeserializeObject<SliderParameter>(str);
		}catch (System.Exception e){
			return null;
		}
	}
}
}
