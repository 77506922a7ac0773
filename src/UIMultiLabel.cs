using System.Text.RegularExpressions;
using UnityEngine;

// A label whose text may hold emoticon codes such as "#12"; each code lays out as one fontSize-wide glyph.
// The emoticons are only measured, not instantiated from the prefab.
public class UIMultiLabel : UILabel
{
    static readonly Regex emotionCode = new Regex("#[0-9]+");

    // The size of the wrapped text block at the label's width.
    public Vector2 RealSize
    {
        get { return CalculatePrintedSize(emotionCode.Replace(mText, "\u25a1"), mWidth); }
    }

    // flag: its meaning is not visible from the callers (they pass false); it changes nothing here.
    public void ShowEmotionLabel(GameObject emotionPrefab, int width, bool flag)
    {
        this.width = width;
        height = Mathf.CeilToInt(RealSize.y);
    }
}
