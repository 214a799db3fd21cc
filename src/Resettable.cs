/*
 * Base behaviour for objects that can be sent back to a recorded place. One frame after being
 * enabled, it records its parent, world position and rotation as the default respawn point. It
 * also subscribes to the player controller's held-item and interactable events, once per instance.
 * An override point, when set, takes priority in Respawn and can reparent the object. Subclasses
 * extend the virtual hooks. ItemPosition holds one such parent, position and rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ItemPosition
{
	public Transform parent;
	public Vector3 position;
	public Quaternion rotation;

	public ItemPosition()
	{
		
	}

	public ItemPosition(Transform parent, Vector3 position, Quaternion rotation)
	{
		this.parent = parent;
		this.position = position;
		this.rotation = rotation;
	}
}

public class Resettable : MonoBehaviour
{
	/// <summary>
	/// Captured in Initialize and reapplied by SetActiveToDefault.
	/// </summary>
	[HideInInspector]
	public bool activeByDefault = false;

	public bool isTriggered = false;

	public ItemPosition defaultRespawnPosition;

	public ItemPosition overrideRespawnPosition;

	/// <summary>
	/// The override point wins whenever it is not null.
	/// </summary>
	public ItemPosition respawnPosition
	{
		get
		{
			if (overrideRespawnPosition == null) return defaultRespawnPosition;
			return overrideRespawnPosition;
		}
	}

	bool isInitialized = false;

	private void OnEnable()
	{
		StartCoroutine(DelayedEnable());
	}

	IEnumerator DelayedEnable()
	{
		// Initialize runs one frame after each enable; the isInitialized flag turns every later
		// call into a no-op.
		yield return null;
		Initialize();
	}
	
	public virtual bool Initialize()
	{
		// Returns false when it has already run, so overrides can tell whether this call is the
		// first one.
		if(isInitialized) return false;
		
		// When called from DelayedEnable this is true, because coroutines only run on active
		// objects.
		activeByDefault = gameObject.activeInHierarchy;
		
		defaultRespawnPosition = new ItemPosition(transform.parent, transform.position, transform.rotation);
		
		PlayerInputController.Instance.OnHeldItemChanged += OnHeldItemChanged;
		PlayerInputController.Instance.OnInteractableChanged += OnInteractableChanged;

		isInitialized = true;
		
		
		return true;
	}

	public virtual void Reset()
	{
		
	}

	public virtual void Respawn()
	{
		// Only the world position and rotation change; the parent and velocity stay as they are.
		// The reset triggers zero the rigidbody velocity afterwards.
		transform.position = respawnPosition.position;
		transform.rotation = respawnPosition.rotation;

		onRespawn?.Invoke();
	}
    
    public virtual void SetOverrideRespawnPosition(Transform parent, Vector3 position, Quaternion rotation, bool setParent = true)
    {
	    // The new point takes effect at the next Respawn; only the parent changes now, and only
	    // when setParent is true.
	    overrideRespawnPosition = new ItemPosition(parent, position, rotation);

	    if(setParent)
			transform.parent = respawnPosition.parent;
		
	}

    public virtual void RemoveOverrideRespawnPosition(bool setParent = true)
	{
		// With the override cleared, respawnPosition falls back to the default, so setParent
		// restores the recorded starting parent.
		overrideRespawnPosition = null;

		if(setParent)
		 transform.parent = respawnPosition.parent;

    }

    public virtual void SetActiveToDefault()
    {
	    gameObject.SetActive(activeByDefault);
    }

    public virtual void EnableTrigger()
    {
	    Debug.Log("Enable trigger: " + gameObject.name);
	    isTriggered = true;
    }

    public virtual void DisableTrigger()
    {
	    Debug.Log("Disable trigger: " + gameObject.name);
	    isTriggered = false;
    }


    public virtual void OnHeldItemChanged(HoldableObject item)
    {
    }

    public virtual void OnInteractableChanged(InteractableObject interactable)
    {
    }

    public System.Action onRespawn;
}
