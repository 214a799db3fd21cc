/*
 * Runs a scripted text overflow once a tape event has enabled it. Update waits until at least
 * three characters are typed, then starts a coroutine that types random letters into the input
 * field and then into a second text. The coroutine then hides the typing UI, runs the end event
 * and calls OverflowEnd. OverflowEnd swaps the TV material and schedules the ending on the menu
 * manager. OverflowRunning keeps Update from starting the coroutine twice.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class Overflow : MonoBehaviour
{
    public float OverflowTypeTime = .05f;
    public bool OverflowRunning { get; private set; }

    public TapeEvent WaitingForEvent;

    public TypingInput TypeInput;

    public TextMeshProUGUI OverflowText;

    public TapeEvent EventOnOverflowEnd;

    public MeshRenderer TVRenderer;
    public Material TVReflectionMat;

    public AudioClip MonsterSFX;
    public AudioClip EndingTheme;

    private void Awake()
    {
        // Update stays off until the waiting tape event runs. A disabled script gets no Start, so
        // the listener is added here.
        enabled = false;
        WaitingForEvent.AddListener(Event_SetupTape);
    }

    public void Event_SetupTape()
    {
        enabled = true;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!OverflowRunning)
        {
            // Three typed characters trigger the sequence, and the flag is set before starting so
            // later frames skip this branch.
            if (TypeInput.inputField.text.Length >= 3)
            {
                OverflowRunning = true;
                StartCoroutine(OverflowRoutine());
            }
        }
    }

    private IEnumerator OverflowRoutine()
    {
        // In TextMeshPro a limit of 0 means no limit, so the extra letters below are not cut off.
        TypeInput.inputField.characterLimit = 0;
        string letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        // 22 letters into the field, then 39 into OverflowText. At the default 0.05 s each, the
        // typing takes about 3.05 s in all.
        for (int i = 0; i < 22; i++)
        {
            TypeInput.inputField.text += letters[Random.Range(0, letters.Length)].ToString();
            yield return new WaitForSeconds(OverflowTypeTime);
        }

        for (int i = 0; i < 39; i++)
        {
            OverflowText.text += letters[Random.Range(0, letters.Length)].ToString();
            yield return new WaitForSeconds(OverflowTypeTime);
        }

        TypeInput.ToggleTypingInputActive(false);
        TypeInput.PlaceholderLines.gameObject.SetActive(false);
        TypeInput.InputText.gameObject.SetActive(false);
        OverflowText.gameObject.SetActive(false);

        yield return new WaitForEndOfFrame();

        if (EventOnOverflowEnd != null)
        {
            EventOnOverflowEnd.Run();
        }

        OverflowEnd();

        enabled = false;
        OverflowRunning = false;
    }

    public void OverflowEnd()
    {
        var mats = TVRenderer.sharedMaterials;

        // The material array getter returns a copy, so slot 1 is changed on the copy and the array
        // is assigned back. The renderer needs at least two materials.
        mats[1] = TVReflectionMat;
        TVRenderer.sharedMaterials = mats;

        // The ending starts 2 s after the overflow finishes.
        Singleton<MenuManager>.Instance.Invoke("StartEnding", 2f);

        Invoke("HackyMusicDelay", 3f);
    }

    void HackyMusicDelay()
    {
    }
}
