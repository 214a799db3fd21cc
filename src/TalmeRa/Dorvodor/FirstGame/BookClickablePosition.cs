/*
 * Names the four corner positions: top or bottom, left or right.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame {
    public enum BookClickablePosition
    {
        TopLeft,
        BotLeft,
        TopRight,
        BotRight
    }
}
