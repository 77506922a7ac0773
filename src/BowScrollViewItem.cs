using System.Collections.Generic;
using UnityEngine;

// One card of a BowScrollView; it shows an entry of the shared data source.
public class BowScrollViewItem : MonoBehaviour
{
    // The entries the items show, set by the host (Lua fills it in the game).
    public static List<string> dataSource = new List<string>();

    public float itemHeight;
    public string text;
    public int showIndex;

    int _dataIndex;
    List<GameObject> subItems;
    Dictionary<UIWidget, int> baseDepths;

    public int dataIndex
    {
        get { return _dataIndex; }
    }

    // Binds entry dataIndex (kept even when it does not exist, so a failed bind can be undone by binding the old index).
    public bool UpdateUserData(int dataIndex)
    {
        _dataIndex = dataIndex;
        if (dataSource == null || dataIndex < 0 || dataIndex >= dataSource.Count)
        {
            return false;
        }
        text = dataSource[dataIndex];
        UILabel label = GetComponentInChildren<UILabel>(true);
        if (label != null)
        {
            label.text = text;
        }
        return true;
    }

    public void UpdateShowIndex(int showIndex)
    {
        this.showIndex = showIndex;
    }

    // Sets every widget under the item to its first-seen depth plus depth.
    public void AddDepthEx(int depth)
    {
        if (baseDepths == null)
        {
            baseDepths = new Dictionary<UIWidget, int>();
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
            {
                baseDepths[w] = w.depth;
            }
        }
        foreach (var pair in baseDepths)
        {
            if (pair.Key != null)
            {
                pair.Key.depth = pair.Value + depth;
            }
        }
    }

    // The sub-items are the item's direct children.
    public void LoadSubItems()
    {
        subItems = new List<GameObject>();
        foreach (Transform child in transform)
        {
            subItems.Add(child.gameObject);
        }
    }

    public List<GameObject> GetSubItem()
    {
        if (subItems == null)
        {
            LoadSubItems();
        }
        return subItems;
    }
}
