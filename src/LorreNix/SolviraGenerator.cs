using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;

using LorreNix.DataModel;

namespace LorreNix{
/// <summary>
/// Collects the settings and results items with their bindings, then generates their widgets
/// through Ui, in the order added, under the parameters or the results container.
/// </summary>
public class SolviraGenerator : MonoBehaviour {

	public static SolviraGenerator Instance;

	public enum ItemType { Parameter, Result }

	private SolviraGeneratorModel model = new SolviraGeneratorModel();
	public SolviraGeneratorModel Model { get => model; set => model = value; }

	private SolviraGeneratorUI ui = new SolviraGeneratorUI();
	public SolviraGeneratorUI Ui { get => ui; set => ui = value; }

	// Prefabs instantiated for each kind of item
	public GameObject TitlePrefab;
	public GameObject SeparatorPrefab;
	public GameObject SpacePrefab;
	public GameObject SliderPrefab;
	public GameObject TogglePrefab;
	public GameObject DropdownPrefab;
	public GameObject InputfieldPrefab;
	public GameObject TextPrefab;

	// Colour of the generated labels, titles and separators
	public Color ColorLabel = Color.white;

	// Parent of the Parameter items and parent of the Result items
	public Transform ParametersContainer;
	public Transform ResultsContainer;

	// True in the menu scene
	public bool IsMenu = false;

	private bool gpLoaded = false;
	public bool GpLoaded { get => gpLoaded; }

	// Getter expressions keyed by the label text in the current I2 language
	private Dictionary<string, Expression<Func<int>>> bindingsInt = new Dictionary<string, Expression<Func<int>>>();
	public Dictionary<string, Expression<Func<int>>> BindingsInt { get => bindingsInt; set => bindingsInt = value; }

	private Dictionary<string, Expression<Func<float>>> bindingsFloat = new Dictionary<string, Expression<Func<float>>>();
	public Dictionary<string, Expression<Func<float>>> BindingsFloat { get => bindingsFloat; set => bindingsFloat = value; }

	private Dictionary<string, Expression<Func<bool>>> bindingsBool = new Dictionary<string, Expression<Func<bool>>>();
	public Dictionary<string, Expression<Func<bool>>> BindingsBool { get => bindingsBool; set => bindingsBool = value; }

	private Dictionary<string, Expression<Func<string>>> bindingsString = new Dictionary<string, Expression<Func<string>>>();
	public Dictionary<string, Expression<Func<string>>> BindingsString { get => bindingsString; set => bindingsString = value; }

	private List<SolviraGeneratorItem> items = new List<SolviraGeneratorItem>();
	private List<ItemType> itemTypes = new List<ItemType>();

	private void Awake(){
		Instance = this;
	}

	public void AddTitle(LocalizedString label, ItemType type, int uiGroup = 0){
		Add(SolviraGeneratorItem.CreateTitle(label, uiGroup), type);
	}

	public void AddSeparator(ItemType type, int uiGroup = 0){
		Add(SolviraGeneratorItem.CreateSeparator(uiGroup), type);
	}

	public void AddSpace(ItemType type, int uiGroup = 0){
		Add(SolviraGeneratorItem.CreateSpace(uiGroup), type);
	}

	public void AddItem(SolviraGeneratorItem item, Expression<Func<int>> binding, ItemType type){
		if(binding != null){
			BindingsInt[item.LocalizedLabel] = binding;
		}
		Add(item, type);
	}

	public void AddItem(SolviraGeneratorItem item, Expression<Func<float>> binding, ItemType type){
		if(binding != null){
			BindingsFloat[item.LocalizedLabel] = binding;
		}
		Add(item, type);
	}

	public void AddItem(SolviraGeneratorItem item, Expression<Func<bool>> binding, ItemType type){
		if(binding != null){
			BindingsBool[item.LocalizedLabel] = binding;
		}
		Add(item, type);
	}

	// Creates the widget of every item added so far, in the order added; the bindings are made
	// only when generateBindings is set.
	public void Generate(bool generateBindings){
		for(int i = 0; i < items.Count; i++){
			Transform container = itemTypes[i] == ItemType.Parameter ? ParametersContainer : ResultsContainer;
			Ui.GenerateUIItem(items[i], container, itemTypes[i], generateBindings);
		}
		gpLoaded = true;
	}

	private void Add(SolviraGeneratorItem item, ItemType type){
		items.Add(item);
		itemTypes.Add(type);
	}
}
}
