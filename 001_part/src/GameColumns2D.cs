/*
 * Spreads the transform's children evenly along x across a width capped at four reference pad
 * sizes. It can leave empty margin slots at either end and stretch each child's x scale to match
 * the spacing. The layout runs once in Start or from the context menu, and ChildDistance exposes
 * the spacing it computed.
 */
using UnityEngine;

public class GameColumns2D : MonoBehaviour
{
    public bool leftMargin;
    public bool rightMargin;
    public bool centerChild;
    public bool updateScale;

    float childDistance;

    public float ChildDistance { get { return childDistance; } }

    void Start ()
    {
        UpdateChildren();
    }

    [ContextMenu("Update Children")]
    void UpdateChildren ()
    {
        Rect rect = CameraController.Instance.Rect;
        float columnsWidth = Mathf.Min(rect.width, PadsManager.Instance.referencePadSize * 4f);
        Vector2 position = Vector2.left * columnsWidth * 0.5f;
        int childCount = transform.childCount;
        // Margins count as empty slots. With 4 children, both margins and a 400-wide area there
        // are 6 slots and a spacing of 80, so the children sit at -120, -40, 40 and 120 and the
        // outer slots at ±200 stay empty.
        int totalCount = childCount + (rightMargin && leftMargin ? 2 : leftMargin || rightMargin ? 1 : 0);
        // A single slot spans the whole width rather than dividing by zero.
        float distance = columnsWidth / Mathf.Max(totalCount - 1f, 1f);
        float scaleFactor = distance / PadsManager.Instance.referencePadSize;

        childDistance = distance;

        if (centerChild)
            position += Vector2.right * distance * 0.5f;

        if (leftMargin)
            position += Vector2.right * distance;

        for (int index = 0; index < transform.childCount; index++)
        {
            Transform child = transform.GetChild(index);
            child.localPosition = position + Vector2.right * index * distance;

            if (updateScale)
                child.localScale = new Vector3(scaleFactor, 1f, 1f);
        }
    }
}
