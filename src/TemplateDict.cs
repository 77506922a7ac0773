using System.Collections.Generic;
using LitJson;
using UnityEngine;

// Each table is "Templates/<row type name>" in Resources: a JSON object keyed by id.
public static class TemplateDict<TKey, TValue>
{
    private static Dictionary<string, TValue> table;

    public static TValue GetTemplate(TKey key)
    {
        if (table == null)
        {
            string path = "Templates/" + typeof(TValue).Name;
            TextAsset asset = Resources.Load<TextAsset>(path);
            if (asset == null)
            {
                Debug.LogWarning("template table missing: " + path);
                table = new Dictionary<string, TValue>();
            }
            else
            {
                table = JsonMapper.ToObject<Dictionary<string, TValue>>(asset.text);
            }
        }
        TValue value;
        if (table.TryGetValue(key.ToString(), out value))
            return value;
        return default(TValue);
    }
}
