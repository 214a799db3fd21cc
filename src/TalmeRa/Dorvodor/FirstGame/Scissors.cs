/*
 * Holdable scissors that add no behaviour of their own to HoldableObject.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class Scissors : HoldableObject
    {
    }
}
