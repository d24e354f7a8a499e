/*
 * Holds one string per supported language and returns the one matching I2 Localization's current
 * language when it is read. Values come either straight from two constructor arguments or from an
 * I2 term looked up once per language, falling back to the key itself when a lookup yields
 * nothing. Reading it as a string, implicitly or through ToString, always goes through
 * GetFromCurrentI2Language.
 */
using I2.Loc;

namespace LorreNix.DataModel
{
    public class LocalizedString
    {
        public enum Language
        {
            English,
            French
        }
        
        private SerializableDictionary<Language, string> translations = new SerializableDictionary<Language, string>();
        public SerializableDictionary<Language, string> Translations { get => translations; set => translations = value; }

        public LocalizedString()
        { }

        public LocalizedString(string en, string fr)
        {
            Translations[Language.English] = en;
            Translations[Language.French] = fr;
        }

        public LocalizedString(string i2Key)
        {
            // Each language is requested by passing the enum member's name as the language
            // override, so the enum names must match the language names configured in I2.
            string en = LocalizationManager.GetTermTranslation(i2Key, true, 0, true, false, null, Language.English.ToString());
            string fr = LocalizationManager.GetTermTranslation(i2Key, true, 0, true, false, null, Language.French.ToString());

            // A null or empty translation is replaced by the key, so an untranslated term shows
            // its key instead of a blank.
            if (en == "" || en == null)
            {
                en = i2Key;
            }
            if (fr == "" || fr == null)
            {
                fr = i2Key;
            }

            Translations[Language.English] = en;
            Translations[Language.French] = fr;
        }

        /// <summary>
        /// A null LocalizedString throws here, since ToString is called on it.
        /// </summary>
        public static implicit operator string(LocalizedString str)
        {
            return str.ToString();
        }

        public override string ToString()
        {
            return GetFromCurrentI2Language();
        }

        public string GetFromCurrentI2Language()
        {
            string currentLang = LocalizationManager.CurrentLanguage;

            // Matching is by exact language name; any current language other than English or
            // French falls through to the empty string.
            if (currentLang == Language.English.ToString())
            {
                return Translations[Language.English];
            }
            else if (currentLang == Language.French.ToString())
            {
                return Translations[Language.French];
            }

            return "";
        }
    }
}
