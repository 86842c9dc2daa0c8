/*
 * Editor-created asset that holds text styling for bubbles. It has one default font style and a
 * list of styles tagged with a language code. Each style sets font, size, color, alignment and
 * line spacing. It also sets separate paddings for a centered bubble and for each of the four
 * corner placements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[CreateAssetMenu(menuName = "Scriptable Objects/SpeechBubblePRO/Style")]
public class SpeechBubblePROStyle : ScriptableObject
{
    /// <summary>
    /// Serializable struct that stores padding as plain ints, so the values are saved with the
    /// asset.
    /// </summary>
    [Serializable]
    public struct RectOffsetX
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffsetX(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        /// <summary>
        /// Builds a new RectOffset on every call, so changing the result never writes back to these
        /// fields.
        /// </summary>
        public RectOffset ToRectOffset()
        {
            return new RectOffset(left, right, top, bottom);
        }
    }

    [Serializable]
    public class FontStyle
    {
        public Font font;
        public int fontSize = 16;
        public float scaleFactor = 1f;
        /// <summary>
        /// Written fully qualified because inside this class the bare name FontStyle would resolve
        /// to the class itself.
        /// </summary>
        public UnityEngine.FontStyle fontStyle;
        public Color fontColor = Color.black;
        public TextAnchor alignment = TextAnchor.MiddleCenter;
        public float lineSpacing = 1f;

        public RectOffsetX centerPadding = new RectOffsetX(10,10,10,10);
        /// <summary>
        /// Corner paddings keep 10 on the sides and add 5 to one edge. Top corners get 15 on top,
        /// and bottom corners get 15 at the bottom.
        /// </summary>
        public RectOffsetX topLeftPadding = new RectOffsetX(10,10,15,10);
        public RectOffsetX topRightPadding = new RectOffsetX(10,10,15,10);
        public RectOffsetX bottomLeftPadding = new RectOffsetX(10,10,10,15);
        public RectOffsetX bottomRightPadding = new RectOffsetX(10,10,10,15);
    }
    
    [Serializable]
    public class LanguageFontStyle : FontStyle
    {
        /// <summary>
        /// Subclass that adds only a language code, defaulting to EN.
        /// </summary>
        public Lang.LanguageCode languageCode = Lang.LanguageCode.EN;
    }

    public FontStyle defaultFontStyle;
    public List<LanguageFontStyle> languageFontStyles;
}
