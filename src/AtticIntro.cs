/*
 * Plays the intro cutscene with player movement turned off and fades to black before the clip
 * ends. It then waits past the clip for the sound effect's length before loading the cutscene
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AtticIntro : MonoBehaviour 
{
	public CutsceneData introCutscene;

	private void Start() 
    {
		StartCoroutine(IntroCoroutine());
	}

	private IEnumerator IntroCoroutine() {
        Singleton<PlayerInputController>.Instance.ToggleMovement(false);
        // Starts the fade in from black before the cutscene; the two yields let it take hold for
        // two frames.
        Singleton<PlayerCamera>.Instance.Fade(true, 1f, Color.black);
        yield return null;
        yield return null;
        Singleton<CutsceneManager>.Instance.PlayAnimatedCutscene(introCutscene);
        float duration = introCutscene.clip.length;
		var sfxDuration = AudioManager.GetFmodEventLength(introCutscene.sfx);
		
        yield return new WaitForSeconds(duration - 3f);

        yield return Singleton<PlayerCamera>.Instance.Fade(false, 2f, Color.black);

        // Waits sfxDuration - duration + 6 seconds: with a 10 s clip and a 12 s sfx, that is 8 s
        // after the fade, on top of the first 7 s wait.
        yield return new WaitForSeconds(sfxDuration - duration + 6f);

        Singleton<SceneLoadManager>.Instance.LoadScene(SceneLoadManager.CUTSCENE, false);
	}
}
