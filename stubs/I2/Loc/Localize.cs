// Replacement for I2 Localization's Localize component: puts its term's translation into the TMP_Text or UI Text on its object.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        [SerializeField] string mTerm = "";
        string localizedLanguage;

        /// <summary>The term shown; setting it localizes at once.</summary>
        public string Term
        {
            get { return mTerm; }
            set { mTerm = value; OnLocalize(true); }
        }

        void OnEnable() { OnLocalize(); }

        /// <summary>Shows the term's text in the current language. Unless forced, only a live component whose
        /// language changed since its last localization does it; a term without a translation leaves the text as it was.</summary>
        public void OnLocalize(bool Force = false)
        {
            string language = LocalizationManager.CurrentLanguage;
            if (!Force && (!isActiveAndEnabled || language == localizedLanguage)) return;
            if (string.IsNullOrEmpty(mTerm)) return;
            localizedLanguage = language;
            string translation = LocalizationManager.GetTranslation(mTerm);
            if (translation == null) return;
            TMP_Text tmp = GetComponent<TMP_Text>();
            if (tmp != null) { tmp.text = translation; return; }
            Text text = GetComponent<Text>();
            if (text != null) text.text = translation;
        }
    }
}
