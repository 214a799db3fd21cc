/*
 * Serializable data for a book view: each BookPage holds four quadrant page materials and two
 * BookClickable arrays. Each BookClickable pairs a clickable with its position and a colored
 * material.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    [System.Serializable]
    public class BookClickable
    {
        public ClickableObject Clickable;
        public BookClickablePosition ClickablePos;
        public Material ColoredMaterial;
    }
    [System.Serializable]
    public class BookPage
    {
        public Material TopLeftPageMaterial;
        public Material BotLeftPageMaterial;
        public Material TopRightPageMaterial;
        public Material BotRightPageMaterial;
        public BookClickable[] BookClickables;
        public BookClickable[] OtherClickables;
    }
}
