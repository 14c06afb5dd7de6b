using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

public interface ITableViewDataSource
{
    TableViewRow CreateRow(int index);
    int GetRowCount();
    int GetRowHeight(int index);
}

[RequireComponent(typeof(RectTransform))]
public class TableViewRow : MonoBehaviour
{
    /// <summary>
    /// An empty or null id marks a row that is not reused, such as the empty separator rows.
    /// </summary>
    [NonSerialized] public string reusableId;
    [NonSerialized] public int index;

    public bool IsReusable
    {
        get
        {
            return !String.IsNullOrEmpty(reusableId);
        }
    }

    public RectTransform rectTransform
    {
        get
        {
            return transform as RectTransform;
        }
    }
}
