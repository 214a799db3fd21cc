using System;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PlayerTrigger : MonoBehaviour
{
	public Action onPlayerEnterTrigger;

	public Action onPlayerExitTrigger;

	public bool IsPlayerInTrigger { get; private set; }

	private void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("PlayerOnly"); 
	}

	private void OnTriggerEnter(Collider other)
	{
		IsPlayerInTrigger = true;

		onPlayerEnterTrigger?.Invoke();
	}

	private void OnTriggerExit(Collider other)
	{
		// With two colliders inside, the first one to exit clears the flag.
		IsPlayerInTrigger = false;

		onPlayerExitTrigger?.Invoke();
	}
}
