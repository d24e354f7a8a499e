// Stand-in for the I2 Localization library: the current language and a term table. The project ships
// no language source, so the table starts empty; the host adds the texts it needs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string DefaultLanguage = "English";

        private static string currentLanguage = DefaultLanguage;

        // Term -> language name -> text.
        private static readonly Dictionary<string, Dictionary<string, string>> terms = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// The language name texts are given in: "English" unless set.
        /// </summary>
        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set { currentLanguage = value; }
        }

        /// <summary>
        /// The term's text in overrideLanguage, or in CurrentLanguage when that is null; null for a
        /// term with no text in that language. The table holds plain texts: there is no
        /// right-to-left fixing and no parameter filling, so those arguments change nothing.
        /// </summary>
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            string language = overrideLanguage ?? currentLanguage;
            if (Term == null || language == null)
            {
                return null;
            }
            if (terms.TryGetValue(Term, out Dictionary<string, string> texts) && texts.TryGetValue(language, out string text))
            {
                return text;
            }
            return null;
        }

        /// <summary>
        /// Host side, not a library API: sets the term's text for a language.
        /// </summary>
        public static void AddTermTranslation(string term, string language, string text)
        {
            if (term == null)
            {
                throw new ArgumentNullException(nameof(term));
            }
            if (language == null)
            {
                throw new ArgumentNullException(nameof(language));
            }
            if (!terms.TryGetValue(term, out Dictionary<string, string> texts))
            {
                texts = new Dictionary<string, string>();
                terms.Add(term, texts);
            }
            texts[language] = text;
        }

        internal static void ResetStatics()
        {
            terms.Clear();
            currentLanguage = DefaultLanguage;
        }
    }
}
