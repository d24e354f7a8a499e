using LorreNix.DataModel;

namespace LorreNix{
/// <summary>
/// One entry of the generated settings or results: a labelled parameter, or a title, separator or
/// space (made by the static Create methods), with the UI group its widget joins.
/// </summary>
public class SolviraGeneratorItem {

	private LocalizedString localizedLabel;
	public LocalizedString LocalizedLabel { get => localizedLabel; set => localizedLabel = value; }

	private ParameterValue param;
	public ParameterValue Param { get => param; set => param = value; }

	private int uiGroup;
	public int UiGroup { get => uiGroup; set => uiGroup = value; }

	private bool editable;
	public bool Editable { get => editable; set => editable = value; }

	private bool isTitle;
	public bool IsTitle { get => isTitle; }

	private bool isSeparator;
	public bool IsSeparator { get => isSeparator; }

	private bool isSpace;
	public bool IsSpace { get => isSpace; }

	public SolviraGeneratorItem(LocalizedString label, ParameterValue param, int uiGroup = 0, bool editable = true){
		LocalizedLabel = label;
		Param = param;
		UiGroup = uiGroup;
		Editable = editable;
	}

	// Titles, separators and spaces carry no parameter value.
	public static SolviraGeneratorItem CreateTitle(LocalizedString label, int uiGroup = 0){
		SolviraGeneratorItem item = new SolviraGeneratorItem(label, null, uiGroup);
		item.isTitle = true;
		return item;
	}

	public static SolviraGeneratorItem CreateSeparator(int uiGroup = 0){
		SolviraGeneratorItem item = new SolviraGeneratorItem(new LocalizedString("", ""), null, uiGroup);
		item.isSeparator = true;
		return item;
	}

	public static SolviraGeneratorItem CreateSpace(int uiGroup = 0){
		SolviraGeneratorItem item = new SolviraGeneratorItem(new LocalizedString("", ""), null, uiGroup);
		item.isSpace = true;
		return item;
	}
}
}
