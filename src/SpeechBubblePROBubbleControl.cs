/*
 * Applies a bubble's look to a UI Image background and a Text label: background color, corner
 * sprite, text, text color and font style.
 */
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;

public class SpeechBubblePROBubbleControl : MonoBehaviour, ISBProBubbleControl
{
	public Image backgroundImage;
	public Text bubbleText;
	public Sprite centerSprite;
	public Sprite bottomLeftSprite;
	public Sprite bottomRightSprite;
	public Sprite topLeftSprite;
	public Sprite topRightSprite;

	public void SetColor(Color color)
	{
		backgroundImage.color = color;
	}

	/// <summary>
	/// Corner values other than the five listed leave the sprite unchanged.
	/// </summary>
	public void SetCorner(SpeechBubblePRO.CornerEnum corner)
	{
		switch (corner) {
		case SpeechBubblePRO.CornerEnum.Center:
			backgroundImage.sprite = centerSprite;
			break;
		case SpeechBubblePRO.CornerEnum.BottomLeft:
			backgroundImage.sprite = bottomLeftSprite;
			break;
		case SpeechBubblePRO.CornerEnum.BottomRight:
			backgroundImage.sprite = bottomRightSprite;
			break;
		case SpeechBubblePRO.CornerEnum.TopLeft:
			backgroundImage.sprite = topLeftSprite;
			break;
		case SpeechBubblePRO.CornerEnum.TopRight:
			backgroundImage.sprite = topRightSprite;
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

	/// <summary>
	/// This also overwrites any earlier text color. Text runs past the width without wrapping and
	/// is cut off vertically.
	/// </summary>
	public void SetTextFont(SpeechBubblePROStyle.FontStyle fontStyle)
	{
		bubbleText.font = fontStyle.font;
		bubbleText.fontSize = fontStyle.fontSize;
		bubbleText.fontStyle = fontStyle.fontStyle;
		bubbleText.color = fontStyle.fontColor;
		bubbleText.horizontalOverflow = HorizontalWrapMode.Overflow;
		bubbleText.verticalOverflow = VerticalWrapMode.Truncate;
		bubbleText.alignment = fontStyle.alignment;
		bubbleText.lineSpacing = fontStyle.lineSpacing;
	}
}
