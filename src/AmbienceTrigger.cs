/*
 * Sets an FMOD Studio parameter to maxValue scaled by AudioManager.Volume when a tagged collider
 * enters this trigger, and re-applies it on each AudioManager volume change while playerInBounds
 * is true. The volume subscription is made in Awake and dropped in OnDestroy. Leaving the trigger
 * only clears the flag, so the parameter keeps its last value.
 */
using System;
using UnityEngine;
using FMODUnity;

/// <summary>
/// Simple on/off trigger for an ambience
/// </summary>
public class AmbienceTrigger : MonoBehaviour {
    public string CollisionTag = "MainCamera";

    // if the player is in our trigger volume
    public bool playerInBounds;

    [ParamRef]
    public string parameter;

    public float maxValue = 1f;

    private void Awake()
    {
	    AudioManager.onVolumeChanged += UpdateVolume;
    }

    private void OnDestroy()
    {
	    AudioManager.onVolumeChanged -= UpdateVolume;
    }

    private void UpdateVolume(float volume)
    {
	    if (playerInBounds)
	    {
		    // For example, maxValue 0.8 at volume 0.5 sets the parameter to 0.4.
		    var newVolume = maxValue * volume;
		    RuntimeManager.StudioSystem.setParameterByName(parameter, newVolume, false);
	    }
    }

    void OnTriggerEnter(Collider other)
    {
        // An empty CollisionTag accepts every collider; otherwise the collider or its attached
        // rigidbody must carry the tag.
        if (string.IsNullOrEmpty(this.CollisionTag) || other.CompareTag(this.CollisionTag) ||
            other.attachedRigidbody &&
            other.attachedRigidbody.CompareTag(this.CollisionTag))
        {
	        playerInBounds = true;
	        var volume = maxValue * AudioManager.Volume;
	        RuntimeManager.StudioSystem.setParameterByName(parameter, volume);
        }
    }
    
    void OnTriggerExit(Collider other)
    {
        if (string.IsNullOrEmpty(this.CollisionTag) || other.CompareTag(this.CollisionTag) ||
            other.attachedRigidbody &&
            other.attachedRigidbody.CompareTag(this.CollisionTag))
        {
	        playerInBounds = false;
        }
    }
}
