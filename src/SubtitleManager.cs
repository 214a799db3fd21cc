/*
 * Drives one TextMeshPro subtitle label: its text, its visibility setting, its color with a
 * contrasting outline, and its size chosen from a normalized 0–1 value.
 */
using UnityEngine;
using TMPro;

public class SubtitleManager : Singleton<SubtitleManager>
{
    public float MinSubtitleSize = 30;
    public float MaxSubtitleSize = 70;
    TextMeshProUGUI subtitleText;
    Material subtitleMaterial;

    public bool SubtitlesEnabledSetting = true;

    void Awake()
    {
        if (InstanceAlreadyExists(true)) { return; }

        subtitleText = GetComponent<TextMeshProUGUI>();

        // A private copy of the material, so outline changes don't alter other texts that share
        // the font's material.
        subtitleMaterial = new Material(subtitleText.fontSharedMaterial);

        if(MinSubtitleSize > MaxSubtitleSize)
        {
            Debug.LogError("Max subtitle size is smaller than min subtitle size!", gameObject);
        }
    }

    public void SetSubtitleText(string text)
    {
        // Visibility is reapplied on every call, which also undoes HideSubtitles.
        subtitleText.enabled = SubtitlesEnabledSetting;
        subtitleText.text = text;
    }

    public void SetSubtitleColor(Color color)
    {
        subtitleText.color = color;

        // Black text gets a white outline and every other color gets a black one, so the text
        // stays readable.
        if (color == Color.black)
        {
            subtitleMaterial.SetColor("_OutlineColor", Color.white);
        }
        else
        {
            subtitleMaterial.SetColor("_OutlineColor", Color.black);
        }

        subtitleText.fontSharedMaterial = subtitleMaterial;
        subtitleText.ForceMeshUpdate(true, false);
    }

    public void HideSubtitles()
    {
        subtitleText.enabled = false;
    }

    public void SetSubtitleSize(float normalizedValue)
    {
        //normalized value is in the range of 0.0-1.0

        float targetSubtitleSize = MinSubtitleSize + normalizedValue * (MaxSubtitleSize - MinSubtitleSize);

        subtitleText.fontSizeMax = targetSubtitleSize;

        Debug.Log("Set subtitle size: " + normalizedValue);
    }
}
