/*
 * Adds no members, so it acts exactly like any HoldableObject.
 */
using UnityEngine;

public class Scalpel : HoldableObject
{
}
