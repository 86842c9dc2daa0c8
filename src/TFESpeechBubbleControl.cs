/*
 * Implements ISBProBubbleControl with a uGUI Text and four optional corner RectTransforms.
 * SetCorner leaves at most one corner visible, SetText and the font and color setters style the
 * text, and OnDisable turns every assigned corner back on. SetColor has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;
using HutongGames.PlayMaker.Actions;


public class TFESpeechBubbleControl : MonoBehaviour, ISBProBubbleControl
{
    public Text bubbleText;

    /// <summary>
    /// Any of these may be left unassigned, and each use first checks it with Unity's object test,
    /// which also fails for destroyed objects.
    /// </summary>
    public RectTransform bottomLeftRT, bottomRightRT, topLeftRT, topRighRT;

    public void SetColor(Color color)
    {

    }

    /// <summary>
    /// Turns every assigned corner back on, so the next enable starts with all of them active until
    /// SetCorner runs.
    /// </summary>
    void OnDisable()
    {
        if(bottomLeftRT)
        {
            bottomLeftRT.gameObject.SetActive(true);
        }

        if(bottomRightRT)
        {
            bottomRightRT.gameObject.SetActive(true);
        }

        if(topLeftRT)
        {
            topLeftRT.gameObject.SetActive(true);
        }

        if(topRighRT)
        {
            topRighRT.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides all four corners, then activates the chosen one. Center activates none.
    /// </summary>
    public void SetCorner(SpeechBubblePRO.CornerEnum corner)
    {
        // Builds a new array on each call and skips corners that are unassigned or destroyed.
        foreach (RectTransform cornerRT in new[] { bottomLeftRT, bottomRightRT, topLeftRT, topRighRT }) if (cornerRT) cornerRT.gameObject.SetActive(false);

        // A value that matches none of the cases also leaves every corner hidden.
        switch (corner)
        {
            case SpeechBubblePRO.CornerEnum.BottomLeft:
                if (bottomLeftRT)
                {
                    bottomLeftRT.gameObject.SetActive(true);
                }
                break;
            case SpeechBubblePRO.CornerEnum.BottomRight:
                if(bottomRightRT)
                {
                    bottomRightRT.gameObject.SetActive(true);
                }
                break;
            case SpeechBubblePRO.CornerEnum.TopLeft:
                if(topLeftRT)
                {
                    topLeftRT.gameObject.SetActive(true);
                }
                break;
            case SpeechBubblePRO.CornerEnum.TopRight:
                if (topRighRT)
                {
                    topRighRT.gameObject.SetActive(true);
                }
                break;
            case SpeechBubblePRO.CornerEnum.Center:
                break;
        }
    }

    public void SetText(string text)
    {
        bubbleText.text = text;
    }

    public void SetTextColor(Color color)
    {
        bubbleText.color = color;
    }

    public void SetTextFont(SpeechBubblePROStyle.FontStyle fontStyle)
    {
        bubbleText.font = fontStyle.font;
        bubbleText.fontSize = fontStyle.fontSize;
        bubbleText.fontStyle = fontStyle.fontStyle;
        // Overwrites any earlier SetTextColor, so to use a different color, call SetTextColor
        // after this.
        bubbleText.color = fontStyle.fontColor;

        // Wrapping is fixed whatever the style says: lines wrap horizontally and overflow
        // vertically.
        bubbleText.horizontalOverflow = HorizontalWrapMode.Wrap;
        bubbleText.verticalOverflow = VerticalWrapMode.Overflow;

        bubbleText.alignment = fontStyle.alignment;

        bubbleText.lineSpacing = fontStyle.lineSpacing;
    }
}
