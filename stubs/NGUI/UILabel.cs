// Stand-in for NGUI's UILabel: lays its text out with a plain fixed-width metric instead of a font.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ResizeHeight,
    }

    public int fontSize = 20;
    [SerializeField] protected string mText = string.Empty;
    [SerializeField] protected Overflow mOverflow = Overflow.ShrinkContent;

    public virtual string text { get => mText; set { mText = value ?? string.Empty; ProcessText(); } }
    public Overflow overflowMethod { set { mOverflow = value; ProcessText(); } }
    public override int width { set { mWidth = value; ProcessText(); } }

    // ASCII chars are fontSize/2 wide, others (CJK) fontSize; lines are fontSize high.
    // Wraps before a char that would pass maxWidth; maxWidth <= 0 wraps only at '\n'.
    public Vector2 CalculatePrintedSize(string value, int maxWidth)
    {
        if (string.IsNullOrEmpty(value))
            return Vector2.zero;
        float widest = 0f, line = 0f;
        int lines = 1;
        foreach (char c in value)
        {
            if (c == '\n')
            {
                lines++;
                line = 0f;
                continue;
            }
            float w = c < 128 ? fontSize * 0.5f : fontSize;
            if (maxWidth > 0 && line > 0f && line + w > maxWidth)
            {
                lines++;
                line = 0f;
            }
            line += w;
            widest = Mathf.Max(widest, line);
        }
        return new Vector2(widest, lines * fontSize);
    }

    protected void ProcessText()
    {
        if (mOverflow == Overflow.ResizeHeight)
        {
            mHeight = Mathf.CeilToInt(CalculatePrintedSize(mText, mWidth).y);
        }
    }
}
