/*
 * A component that only stores a reference to a HoldableObject.
 */
using UnityEngine;

public class HoldableObjectTrigger : MonoBehaviour
{
    public HoldableObject holdableObject;
}
