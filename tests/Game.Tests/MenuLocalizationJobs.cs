/*
 * Checks that menu widgets, localized materials and the letter image follow the language picked
 * through DorvodorLocalization. Language indices follow the order in which the Localized helper
 * and the letter fields assign them: 0 English, 1 Portuguese (Brazil), 6 French, 9 German, 11
 * Chinese (Traditional), 12 Turkish. Each test sets the language before or after its objects go
 * live, then reads the text, texture or sprite each one shows.
 */
using System.Linq;
using TalmeRa.Dorvodor.FirstGame;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class MenuLocalizationJobs : MenuTest
{
    [Fact]
    public void WidgetsShowTheirAuthoredLabelsTranslatedOrTheKey()
    {
        DorvodorLocalization.Instance.ChangeLanguage(6);
        Transform menu = On<Transform>(null, "Menu");
        MenuButton button = On<MenuButton>(menu, "Button", b => b.ButtonText = Text(b.transform, "Text", "Yellow"));
        MenuButton untranslated = On<MenuButton>(menu, "Play", b => b.ButtonText = Text(b.transform, "Text", "Play Game"));
        MenuSlider slider = Slider(menu, "Red");
        MenuToggle toggle = Toggle(menu, "White");
        Live(menu);
        toggle.InitalizeToggle(0);
        // Each widget looks up "UI/" plus its authored label, so in French "Yellow" shows "Jaune"
        // and "Red" shows "Rouge".
        Assert.Equal(("Jaune", "Rouge"), (button.ButtonText.text, slider.SliderLabelText.text));
        // A toggle initialized to 0 shows the translated "Off" value.
        Assert.Equal(("Blanc", "Désactivé"), (toggle.LabelText.text, toggle.ToggleText.text));
        Assert.Equal("Play Game", untranslated.ButtonText.text);
        // A label with no term keeps its authored text and logs the key it tried.
        Assert.True(Logged("Error getting translation with key 'UI/Play Game'!"));

        Engine.Frame();
        DorvodorLocalization.Instance.ChangeLanguage(1);
        // The live button follows a language change straight away.
        Assert.Equal("Amarelo", button.ButtonText.text);
        menu.gameObject.SetActive(false);
        menu.gameObject.SetActive(true);
        // After the menu is disabled and enabled again, the toggle and slider show the Portuguese
        // text as well.
        Assert.Equal(("Branco", "Desligado", "Vermelho"), (toggle.LabelText.text, toggle.ToggleText.text, slider.SliderLabelText.text));

        Object.Destroy(button.gameObject);
        Engine.Frame();
        DorvodorLocalization.Instance.ChangeLanguage(6);
        // A destroyed button keeps its last text, so it no longer follows language changes.
        Assert.Equal("Amarelo", button.ButtonText.text);
    }

    [Fact]
    public void LocalizedTexturesAndLetterFollowTheLanguage()
    {
        Texture2D[] signs = Enumerable.Range(0, 13).Select(i => new Texture2D(1, 1)).ToArray();
        Texture2D[] starts = Enumerable.Range(0, 13).Select(i => new Texture2D(1, 1)).ToArray();
        Material sign = new Material("Sign"), start = new Material("NewGame");
        DorvodorLocalization.Instance.localizedMaterials.Add(Localized(sign, false, signs));
        DorvodorLocalization.Instance.localizedMaterials.Add(Localized(start, true, starts));
        DorvodorLocalization.Instance.ChangeLanguage(6);
        MeshRenderer renderer = Live(On<MeshRenderer>(null, "StartButton", r =>
        {
            r.sharedMaterial = sign;
            r.gameObject.AddComponent<MaterialLocalizer>();
        }));
        // In French, the renderer's material gets the index-6 sign texture as its main texture.
        Assert.Same(signs[6], renderer.materials[0].GetTexture("_MainTex"));

        DorvodorLocalization.Instance.ChangeLanguage(9);
        Assert.Same(signs[9], renderer.materials[0].GetTexture("_MainTex"));
        renderer.GetComponent<MaterialLocalizer>().SetMaterial(start);
        // Swapping to a material registered with UseSecondaryMap puts the German texture into the
        // detail albedo slot instead of the main one.
        Assert.Same(starts[9], renderer.materials[0].GetTexture("_DetailAlbedoMap"));
        // The start material asset itself gets no texture; only the renderer's material does.
        Assert.Null(start.GetTexture("_DetailAlbedoMap"));

        Sprite[] letters = Enumerable.Range(0, 13).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).ToArray();
        KateLetterLocalization letter = On<KateLetterLocalization>(null, "KateLetter", k =>
        {
            k.gameObject.AddComponent<Image>();
            (k.EnglishTex, k.PorBrazTex, k.PolishTex, k.JapaneseTex, k.KoreanTex, k.ChineseTex, k.FrenchTex) = (letters[0], letters[1], letters[2], letters[3], letters[4], letters[5], letters[6]);
            (k.ItalianTex, k.SpanishTex, k.GermanTex, k.RussianTex, k.ChineseTradTex, k.TurkishTex) = (letters[7], letters[8], letters[9], letters[10], letters[11], letters[12]);
        });
        DorvodorLocalization.Instance.ChangeLanguage(11);
        Live(letter);
        // The language is set before the letter goes live, so it picks the Chinese (Traditional)
        // sprite on activation.
        Assert.Same(letters[11], letter.GetComponent<Image>().sprite);
    }

    /// <summary>
    /// Builds a LocalizedMaterial whose thirteen texture fields take the array's entries in
    /// language-index order.
    /// </summary>
    static LocalizedMaterial Localized(Material target, bool secondary, Texture2D[] t) => new LocalizedMaterial
    {
        TargetMaterial = target, UseSecondaryMap = secondary, EnglishTex = t[0], PorBrazTex = t[1], PolishTex = t[2], JapaneseTex = t[3],
        KoreanTex = t[4], ChineseTex = t[5], FrenchTex = t[6], ItalianTex = t[7], SpanishTex = t[8], GermanTex = t[9], RussianTex = t[10],
        ChineseTradTex = t[11], TurkishTex = t[12]
    };
}
