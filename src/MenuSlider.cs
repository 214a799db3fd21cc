using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Labeled slider showing its 0..1 value as 0..100.
/// </summary>
public class MenuSlider : MenuInteractable
{
    public TextMeshProUGUI SliderLabelText;
    public TextMeshProUGUI SliderValueText;

    public Slider Slider;

    private string labelKey;

    public bool ignoreLocalization;

    private void Awake()
    {
        labelKey = SliderLabelText.text;
    }

    void Start()
    {
        Slider.onValueChanged.AddListener((a) => { Event_OnSliderChanged();});
    }

    /// <summary>
    /// Sets the starting value of the slider.
    /// <para>Value also has to be between min max values as this function doesn't do clamping!</para>
    /// </summary>
    /// <param name="value">The starting value of the slider.</param>
    public void InitalizeSlider(float value)
    {
        Slider.value = value;
        Event_OnSliderChanged();
    }

    void Event_OnSliderChanged()
    {
        // The value is displayed as a percentage, for example 0.537 shows as "54".
        SliderValueText.text = (Slider.value * 100).ToString("0");
    }

    public void Button_IncreaseSliderValue()
    {
        // Steps by one displayed percent. Unity's Slider clamps the value to its range.
        Slider.value += 0.01f;
    }

    public void Button_DecreaseSlider()
    {
        Slider.value -= 0.01f;
    }

    public override void UpdateText()
    {
        SliderLabelText.text = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("UI", labelKey, true);
    }

    private void OnEnable()
    {
        UpdateText();
    }
}
