/*
 * Runs one asynchronous scene load at a time. It stops all FMOD audio, optionally fades the camera
 * to black, and shows a blue-screen video, loading text and an autosave warning. After a fixed
 * real-time delay it loads the scene and redraws a text progress bar each frame. The Go helpers
 * only pass a scene-name constant to LoadScene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class SceneLoadManager : Singleton<SceneLoadManager>
{
    public const string TITLE = "Title";
    public const string GAME = "Game";
    public const string DEMO = "Demo";
    public const string ATTIC_INTRO = "Attic_Intro";
    public const string CUTSCENE = "Cutscene";

    public float FadeoutTime = 2f;
    public float LoadDelay = 3f;

    public TextMeshProUGUI LoadingText;
    public TextMeshProUGUI AutoSaveText;

    Coroutine sceneLoadCoroutine = null;

    public GameObject AutoSaveWarning;

    public void LoadScene(string sceneName, bool fadeOut = false)
    {
        // Audio stops even when the request below is rejected.
        AudioManager.StopAllAudio(FMOD.Studio.STOP_MODE.IMMEDIATE);

        // sceneLoadCoroutine is cleared only at the end of SceneLoadAsync, so any call made during
        // a load is refused and logged.
        if (sceneLoadCoroutine == null)
        {
            sceneLoadCoroutine = StartCoroutine(SceneLoadAsync(sceneName, fadeOut));
        } else
        {
            Debug.LogError($"Another scene is already loading! Cannot load scene {sceneName}");
        }
    }

    IEnumerator SceneLoadAsync(string sceneName, bool fadeOut)
    {
        if(fadeOut) yield return PlayerCamera.Instance.Fade(false, FadeoutTime, Color.black);

        if(VideoManager.Instance && TV.Instance)
        {
            VideoManager.Instance.PlayVideo(TV.Instance.BlueScreenVideo, true, null, false);
        }

        LoadingText.text = "LOADING █-----------";
        LoadingText.gameObject.SetActive(true);

        AutoSaveText.text = DorvodorLocalization.Instance.GetTranslation("UI", "AutoSave", true);
        AutoSaveWarning.SetActive(true);

        // This is a real-time wait, so the loading screen shows for LoadDelay seconds before
        // loading begins, even with timeScale at zero.
        yield return new WaitForSecondsRealtime(LoadDelay);

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);

        if (asyncLoad == null)
        {
            yield break;
        }

        while (!asyncLoad.isDone)
        {
            yield return null;

            string blocks = "";
            // Progress is rounded to tenths, and the block moves one step right per tenth; at
            // progress 0 no dash comes before it and eleven follow, which matches the starting
            // text.
            float roundedProgress = Mathf.Round(asyncLoad.progress * 10) * .1f;
            for (int i = 0; i < (roundedProgress * 10) - 1; i++)
            {
                blocks += "-";
            }

            blocks += "█";

            float progressSize = 10 - ((roundedProgress * 10) - 1);
            for (int i = 0; i < progressSize; i++)
            {
                blocks += "-";
            }



            LoadingText.text = "LOADING " + blocks;
        }

        LoadingText.gameObject.SetActive(false);

        AutoSaveWarning.SetActive(false);

        sceneLoadCoroutine = null;
    }

    public void GoToTitle(bool fadeOut = false)
    {
        LoadScene(TITLE, fadeOut);
    }

    public void GoToGame(bool fadeOut = false)
    {
        LoadScene(GAME, fadeOut);
    }

    public void GoToDemo(bool fadeOut = false)
    {
        LoadScene(DEMO, fadeOut);
    }
}
