/*
 * Shows the letter sprite for the current language each time the object is enabled. It finds the
 * language's position in DorvodorLocalization.AllLanguages and uses that position to index a fixed
 * array of the per-language sprites.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class KateLetterLocalization : MonoBehaviour
    {
        public Sprite EnglishTex, PorBrazTex, PolishTex, JapaneseTex, KoreanTex, ChineseTex, FrenchTex, ItalianTex, SpanishTex, GermanTex, RussianTex, ChineseTradTex, TurkishTex;
        
        /// <summary>
        /// Cached in Awake, which runs before the first OnEnable, so the lookup is always ready
        /// there.
        /// </summary>
        Image image;

        private void Awake()
        {
            image = GetComponent<Image>();
        }

        private void OnEnable()
        {
            // The order must match DorvodorLocalization.AllLanguages index for index, or the wrong
            // letter shows.
            Sprite[] Sprites = {EnglishTex, 
                                PorBrazTex, 
                                PolishTex, 
                                JapaneseTex, 
                                KoreanTex, 
                                ChineseTex, 
                                FrenchTex, 
                                ItalianTex, 
                                SpanishTex, 
                                GermanTex, 
                                RussianTex, 
                                ChineseTradTex, 
                                TurkishTex,
                                };

            // LastIndexOf gives the last match, or -1 for a language not in the list, and indexing
            // the array with -1 throws.
            int Index = DorvodorLocalization.AllLanguages.LastIndexOf(DorvodorLocalization.CurrentLanguage);
            image.sprite = Sprites[Index];
        }
    }
}
