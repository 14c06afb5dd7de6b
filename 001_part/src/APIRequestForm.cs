using System;
using System.Collections.Generic;

/// <summary>
/// Form fields in insertion order, values kept as strings.
/// </summary>
[Serializable]
public class APIRequestForm
{
    public List<APIRequestFormItem> items = new List<APIRequestFormItem>();

    public void AddField(string key, string value)
    {
        items.Add(new APIRequestFormItem { key = key, value = value });
    }

    public void AddField(string key, int value)
    {
        AddField(key, value.ToString());
    }
}
