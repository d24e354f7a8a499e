using System.Collections.Generic;

namespace LorreNix.Parameters{
/// <summary>
/// One term's text in each language, by I2 language name ("English", "French"). Public fields, so
/// it serializes to and from JSON as part of DropdownParameter.
/// </summary>
[System.Serializable]
public class TranslatedTermList {

	[System.Serializable]
	public class Translation {
		public string language; //I2 language name
		public string text; //The term's text in that language
	}

	public List<Translation> translations = new List<Translation>();

	/// <summary>
	/// A language with no entry gives the first entry's text, and an empty or null list gives "".
	/// </summary>
	public string GetTranslation(string language){
		if(translations == null){
			return "";
		}
		Translation found = translations.Find(x => x != null && x.language == language);
		if(found != null){
			return found.text;
		}
		if(translations.Count > 0 && translations[0] != null){
			return translations[0].text;
		}
		return "";
	}
}
}
