/*
 * Records floating texts on a lazily made shared instance as plain entries and logs each one.
 */
using System.Collections.Generic;
using UnityEngine;

public class HudFloatingText
{
    static HudFloatingText instance;

    public static HudFloatingText Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new HudFloatingText();
            }
            return instance;
        }
        // Lets callers replace the shared instance, for example with a fresh one holding no
        // entries.
        set { instance = value; }
    }

    public List<FloatingTextEntry> texts = new List<FloatingTextEntry>();

    public void AddFloatingText(GameObject target, string text, int styleIndex)
    {
        // Stores only the target's name, or "none" for a null target, so entries hold no
        // GameObject.
        string targetName = target != null ? target.name : "none";
        texts.Add(new FloatingTextEntry { target = targetName, text = text, styleIndex = styleIndex });
        Debug.Log("[float] " + targetName + " " + text);
    }
}

public class FloatingTextEntry
{
    public string target;
    public string text;
    public int styleIndex;
}
