using System.Collections.Generic;

// Each table is "Templates/<row type name>" in Resources: a JSON object keyed by id.
public static class TemplateDict<TKey, TValue>
{
    private static Dictionary<string, TValue> table;

    public static TValue GetTemplate(TKey key)
    {
        if (table == null)
            table = JsonHelper.LoadResource<Dictionary<string, TValue>>("Templates/" + typeof(TValue).Name);
        TValue value;
        if (table.TryGetValue(key.ToString(), out value))
            return value;
        return default(TValue);
    }
}
