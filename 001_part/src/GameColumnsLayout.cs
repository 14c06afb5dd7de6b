/*
 * Centres its RectTransform horizontally in the parent canvas at full height, with its width
 * capped at 750. It then splits the panel into equal-width columns, one per child, placed left to
 * right. The layout runs at Start, in edit mode as well, and from the context menu. scale and
 * columnScale both hold the panel width over the CanvasScaler's reference width, and FindScale
 * reads scale from a layout found in the scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode()]
[RequireComponent(typeof(RectTransform))]
public class GameColumnsLayout : MonoBehaviour
{
    float scale;
    float columnScale;
    float maxWidth = 750f;

    [Range(0f, 1f)] public float columnHeightPercent = 1f;

    public float ColumnScale { get { return columnScale; } }

    void Start()
    {
        UpdateLayout();
    }

    public static float FindScale()
    {
        GameColumnsLayout layout = FindObjectOfType<GameColumnsLayout>();
        // This is the value stored by that layout's last UpdateLayout, so it is zero until the
        // layout has run.
        return layout.scale;
    }

    [ContextMenu("Update Layout")]
    public void UpdateLayout()
    {
        RectTransform canvasTransform = GetComponentInParent<Canvas>().transform as RectTransform;
        CanvasScaler canvasScaler = GetComponentInParent<CanvasScaler>();
        float panelWidth = Mathf.Min(canvasTransform.sizeDelta.x, maxWidth);
        Vector2 anchor = Vector2.right * 0.5f;

        RectTransform panel = transform as RectTransform;
        panel.anchorMin = anchor;
        panel.anchorMax = anchor;
        panel.anchoredPosition = Vector2.zero;
        panel.pivot = anchor;
        panel.sizeDelta = new Vector2(panelWidth, canvasTransform.sizeDelta.y);
        scale = panelWidth / canvasScaler.referenceResolution.x;

        Vector2 childSize = new Vector2(panelWidth / transform.childCount, canvasTransform.sizeDelta.y * columnHeightPercent);
        // Each child's centre sits half a column in from the left edge. A 750 panel with 3
        // children gives 250-wide columns centred at -250, 0 and 250.
        Vector2 initial = new Vector2(-panelWidth * 0.5f + childSize.x * 0.5f, 0f);

        for (int i = 0; i < transform.childCount; i++)
        {
            RectTransform child = transform.GetChild(i) as RectTransform;
            child.anchorMin = anchor;
            child.anchorMax = anchor;
            child.anchoredPosition = initial + Vector2.right * childSize.x * i;
            child.pivot = anchor;
            child.sizeDelta = childSize;
            child.localScale = Vector3.one;
        }

        columnScale = panelWidth / canvasScaler.referenceResolution.x;
    }
}
