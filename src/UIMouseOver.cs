/*
 * Gives a UI element hover feedback. When the pointer enters, it shows the click cursor. If
 * TextHighlight is set, it also tints the child text with the highlight colour and turns the image
 * white. Pointer exit and OnDisable bring back the normal cursor, white text and a clear image.
 * isCursorOver makes OnDisable undo these effects only while the element is hovered. Awake caches
 * the components and hooks a Button on the same object so clicks play UISound.
 */
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMouseOver : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDeselectHandler
{
    public bool TextHighlight;
    public EventReference UISound;

    private bool isCursorOver;
    private TextMeshProUGUI UItext;
    private Image UIImage;

    private Color highlightTextColor;

    private Button button;

    /// <summary>
    /// Components are looked up once here, so a text or image added later is not highlighted.
    /// </summary>
    private void Awake()
    {
        UItext = GetComponentInChildren<TextMeshProUGUI>();

        UIImage = GetComponent<Image>();

        ColorUtility.TryParseHtmlString("#2E3287", out highlightTextColor);
        button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(UIElementClicked);
        }
    }

    /// <summary>
    /// Undoes hover effects when the element is disabled while hovered, so the click cursor and
    /// highlight are not left behind.
    /// </summary>
    private void OnDisable()
    {
        if (isCursorOver)
        {
            CursorManager.Instance.SetNormalCursor();

            if(TextHighlight)
            {
                if (UItext != null)
                    UItext.color = Color.white;

                if (UIImage != null)
                    UIImage.color = Color.clear;

            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isCursorOver = true;

        CursorManager.Instance.SetClickCursor(null);

        if(TextHighlight)
        {
            if (UItext != null)
                UItext.color = highlightTextColor;

            if (UIImage != null)
                UIImage.color = Color.white;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isCursorOver = false;

        CursorManager.Instance.SetNormalCursor();

        if(TextHighlight)
        {
            {
                if (UItext != null)
                    UItext.color = Color.white;

                if (UIImage != null)
                    UIImage.color = Color.clear;
            }
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {

    }

    public void OnSelect(BaseEventData eventData)
    {
        if (TextHighlight)
        {
            {
                if (UItext != null)
                    UItext.color = highlightTextColor;

                if (UIImage != null)
                    UIImage.color = Color.white;
            }
        }
    }



    public void UIElementClicked()
    {
        // Skips playback when no sound event is assigned.
        if (!UISound.IsNull)
            AudioManager.PlaySFX(UISound, null, null);
    }
}
