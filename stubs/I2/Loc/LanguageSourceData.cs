// Replacement for I2 Localization's LanguageSourceData and TermData: a table of languages (name, code) and terms with one text per language.
using System.Collections.Generic;
using System.Text.Json;

namespace I2.Loc
{
    public class LanguageSourceData
    {
        internal readonly List<string> languageNames = new List<string>();
        internal readonly List<string> languageCodes = new List<string>();
        readonly Dictionary<string, TermData> terms = new Dictionary<string, TermData>();

        /// <summary>Adds the term with no texts, or gives the one already there.</summary>
        public TermData AddTerm(string term)
        {
            if (terms.TryGetValue(term, out TermData data)) return data;
            data = new TermData { Term = term, Languages = new string[languageNames.Count] };
            terms[term] = data;
            return data;
        }

        public bool ContainsTerm(string term) { return term != null && terms.ContainsKey(term); }

        public void RemoveTerm(string term) { if (term != null) terms.Remove(term); }

        /// <summary>The term's text in the named language, or null.</summary>
        internal string Translate(string term, string language)
        {
            int index = languageNames.IndexOf(language);
            if (term == null || index < 0 || !terms.TryGetValue(term, out TermData data) || index >= data.Languages.Length) return null;
            return data.Languages[index];
        }

        /// <summary>Reads { "languages": [{ "name", "code" }...], "terms": { term: { code: text } } }; null gives an empty table.</summary>
        internal static LanguageSourceData FromJson(string json)
        {
            var source = new LanguageSourceData();
            if (json == null) return source;
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                foreach (JsonElement language in doc.RootElement.GetProperty("languages").EnumerateArray())
                {
                    source.languageNames.Add(language.GetProperty("name").GetString());
                    source.languageCodes.Add(language.GetProperty("code").GetString());
                }
                foreach (JsonProperty term in doc.RootElement.GetProperty("terms").EnumerateObject())
                {
                    TermData data = source.AddTerm(term.Name);
                    for (int i = 0; i < source.languageCodes.Count; i++)
                        if (term.Value.TryGetProperty(source.languageCodes[i], out JsonElement text)) data.Languages[i] = text.GetString();
                }
            }
            return source;
        }
    }

    public class TermData
    {
        public string Term;

        /// <summary>One text a language, in the table's language order.</summary>
        public string[] Languages = new string[0];

        /// <summary>Sets the text of one language; specializations (per-platform variants) are not kept apart.</summary>
        public void SetTranslation(int languageIndex, string translation, string specialization = null)
        {
            if (languageIndex >= 0 && languageIndex < Languages.Length) Languages[languageIndex] = translation;
        }
    }
}
