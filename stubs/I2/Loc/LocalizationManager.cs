// Replacement for I2 Localization's LocalizationManager: the table of Resources/I2Languages.json, the current language, and term lookups.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<LanguageSourceData> sources;
        static string currentLanguage;

        /// <summary>The loaded tables, read on first use; Sources[0] is the game's table.</summary>
        public static List<LanguageSourceData> Sources
        {
            get
            {
                if (sources == null)
                {
                    TextAsset table = Resources.Load<TextAsset>("I2Languages");
                    if (table == null) Debug.LogError("I2Languages: no localization table in Resources");
                    sources = new List<LanguageSourceData> { LanguageSourceData.FromJson(table == null ? null : table.text) };
                }
                return sources;
            }
        }

        /// <summary>The first language of the table until set; setting a language the table lacks changes nothing.</summary>
        public static string CurrentLanguage
        {
            get
            {
                if (currentLanguage == null)
                {
                    List<string> all = GetAllLanguages();
                    return all.Count > 0 ? all[0] : "";
                }
                return currentLanguage;
            }
            set
            {
                if (value == CurrentLanguage || !GetAllLanguages().Contains(value)) return;
                currentLanguage = value;
                foreach (Localize localize in Object.FindObjectsOfType<Localize>()) localize.OnLocalize();
            }
        }

        public static List<string> GetAllLanguages(bool skipDisabled = true)
        {
            var names = new List<string>();
            foreach (LanguageSourceData source in Sources)
                foreach (string name in source.languageNames)
                    if (!names.Contains(name)) names.Add(name);
            return names;
        }

        /// <summary>The languages' codes in table order; without regions "pt-BR" gives "pt".</summary>
        public static List<string> GetAllLanguagesCode(bool allowRegions = true, bool skipDisabled = true)
        {
            var codes = new List<string>();
            foreach (LanguageSourceData source in Sources)
                foreach (string code in source.languageCodes)
                {
                    string c = allowRegions || code.IndexOf('-') < 0 ? code : code.Substring(0, code.IndexOf('-'));
                    if (!codes.Contains(c)) codes.Add(c);
                }
            return codes;
        }

        /// <summary>The term's text in the current (or override) language, or null when no table has it. RTL fixing and parameters are not done.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            string language = overrideLanguage ?? CurrentLanguage;
            foreach (LanguageSourceData source in Sources)
            {
                string text = source.Translate(Term, language);
                if (!string.IsNullOrEmpty(text)) return text;
            }
            return null;
        }

        /// <summary>Forgets the loaded table and the current language (Engine.Reset).</summary>
        internal static void Forget()
        {
            sources = null;
            currentLanguage = null;
        }
    }
}
