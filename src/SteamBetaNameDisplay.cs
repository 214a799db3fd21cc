/*
 * Rewrites its text every frame with the app version and the user name from DorvodorSteamworks.
 */
using UnityEngine;
using TMPro;

public class SteamBetaNameDisplay : MonoBehaviour
{
    TextMeshProUGUI text;

    void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        text.text = "v" + Application.version + " - SteamID: " + DorvodorSteamworks.Instance.GetSteamUserName();
    }
}
