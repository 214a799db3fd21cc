/*
 * Scrolls a TextMeshPro line from right to left across its canvas like a ticker. ScrollText stops
 * any running scroll and starts a new coroutine. The coroutine sets the text, waits until the end
 * of the frame, and then moves the rect until it has passed the left edge. StopTextScroll halts
 * the scroll and parks the text far off to the right.
 */
using TalmeRa.Dorvodor.FirstGame;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class BlabbotTextScroll : MonoBehaviour
    {
        public float TextScrollSpeed = 1f;
        TextMeshProUGUI textMesh;
        Canvas canvas;
        Coroutine textScrollCoroutine;

        private void Awake()
        {
            textMesh = GetComponent<TextMeshProUGUI>();
            canvas = GetComponentInParent<Canvas>();
        }

        public void StopTextScroll()
        {
            if (textScrollCoroutine != null) StopCoroutine(textScrollCoroutine);
            RectTransform rt = transform as RectTransform;
            // The text is hidden by pushing it far off screen, not by disabling the object, so a
            // later ScrollText can reuse it at once.
            rt.anchoredPosition = new Vector2(9999999f, rt.anchoredPosition.y);
        }

        public void ScrollText(string text)
        {
            if (textScrollCoroutine != null) StopCoroutine(textScrollCoroutine);
            textScrollCoroutine = StartCoroutine(TextScrollRoutine(text));
        }

        IEnumerator TextScrollRoutine(string text)
        {
            textMesh.text = text;
            yield return new WaitForEndOfFrame();

            RectTransform rectTransform = transform as RectTransform;
            // The scroll starts with x at half the rect's width. The target is that half-width
            // plus the canvas pixel width, to the left. For example, a width of 400 on a 1920-wide
            // canvas starts at 200 and ends at -2120, a distance of 2320 covered at
            // TextScrollSpeed units per second.
            rectTransform.anchoredPosition = new Vector2(rectTransform.sizeDelta.x / 2f, rectTransform.anchoredPosition.y);

            Vector2 targetPos = new Vector2(-(rectTransform.sizeDelta.x / 2f + canvas.pixelRect.width), rectTransform.anchoredPosition.y);
            while (rectTransform.anchoredPosition != targetPos)
            {
                yield return null;
                // MoveTowards never overshoots, so the position eventually equals targetPos
                // exactly and the equality check above ends the loop.
                rectTransform.anchoredPosition = Vector2.MoveTowards(rectTransform.anchoredPosition, targetPos, Time.deltaTime * TextScrollSpeed);
            }
            textScrollCoroutine = null;
        }
    }
}
