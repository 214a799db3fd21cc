/*
 * A marker holdable type; Cake accepts candle clicks only while one is held.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class Candle : HoldableObject
    {
    }
}
