using System;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PlayerTrigger : MonoBehaviour
{
	public Action onPlayerEnterTrigger;

	public Action onPlayerExitTrigger;

	public bool IsPlayerInTrigger { get; private set; }

	private int collidersInTrigger;

	private void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("PlayerOnly"); 
	}

	private void OnTriggerEnter(Collider other)
	{
		collidersInTrigger++;
		IsPlayerInTrigger = true;

		onPlayerEnterTrigger?.Invoke();
	}

	private void OnTriggerExit(Collider other)
	{
		// With two colliders inside, the player is out only when the last one exits.
		if (--collidersInTrigger > 0) return;
		IsPlayerInTrigger = false;

		onPlayerExitTrigger?.Invoke();
	}
}
