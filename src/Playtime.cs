/*
 * Counts total play time across sessions in PlayerPrefs under "Playtime" and shows it as
 * hours:minutes:seconds on this TextMeshPro label. While the label is active, Update adds unscaled
 * frame time. While it is inactive, the gap since it was last disabled is added back on the next
 * enable or at quit, so time keeps counting.
 */
using UnityEngine;
using TMPro;
using System;

public class Playtime : MonoBehaviour
{
    private TextMeshProUGUI playtimeText;
    /// <summary>
    /// Static, so it holds the unscaled time of the last disable. It starts at 0, so the first
    /// enable adds all time since launch.
    /// </summary>
    public static float LastOpenedMenuTime;

    float lastRecordedTime;

    private void Awake()
	{
		playtimeText = GetComponent<TextMeshProUGUI>();
		lastRecordedTime = PlayerPrefs.GetFloat("Playtime", 0);
	}

    private void OnEnable()
    {
        lastRecordedTime += Time.unscaledTime - LastOpenedMenuTime;

        TimeSpan timeSpan = TimeSpan.FromSeconds(lastRecordedTime);
        // Hours come from TotalHours, so they do not wrap at 24. Example: 90061 s shows
        // "25:01:01".
        playtimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
    }

    private void OnDisable()
	{
        LastOpenedMenuTime = Time.unscaledTime;
        // Saving on disable records the total before the uncounted gap begins.
        PlayerPrefs.SetFloat("Playtime", lastRecordedTime);
    }

	private void Update()
    {
        lastRecordedTime += Time.unscaledDeltaTime;

        TimeSpan timeSpan = TimeSpan.FromSeconds(lastRecordedTime);
        playtimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
    }


	private void OnApplicationQuit()
	{
        //Only do this if we havent already done it when disabling the game object
        if (!gameObject.activeInHierarchy)
            lastRecordedTime += Time.unscaledTime - LastOpenedMenuTime;

        PlayerPrefs.SetFloat("Playtime", lastRecordedTime);
	}
}
