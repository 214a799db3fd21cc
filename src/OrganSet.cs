/*
 * Serializable holder for an object, a list of tape events and an openGuts flag.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class OrganSet {
    public GameObject gameObject;
    public List<TapeEvent> enableEvents;
    public bool openGuts = false;
}
