using HutongGames.PlayMaker.Actions;
using UnityEngine;

/// <summary>
/// The look of a bubble prefab: background colour, tail corner, text and its font and colour.
/// </summary>
public interface ISBProBubbleControl
{
    void SetColor(Color color);
    void SetCorner(SpeechBubblePRO.CornerEnum corner);
    void SetText(string text);
    void SetTextColor(Color color);
    void SetTextFont(SpeechBubblePROStyle.FontStyle fontStyle);
}
