/*
 * A slot's position. item stays null until ItemDeposit fills it.
 */
using UnityEngine;

[System.Serializable]
public class ItemDepositSlot {
    public Transform transform;
    [HideInInspector] public HoldableObject item;
}
