/*
 * Marker holdable type; the Blabbot battery compartment accepts only objects of this type.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class Battery : HoldableObject
    {
    }
}
