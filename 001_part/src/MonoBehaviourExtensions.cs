/*
 * Finds the Canvas on a component's object or its nearest ancestor, and reports whether that
 * Canvas is enabled.
 */
using UnityEngine;

public static class MonoBehaviourExtensions
{
    public static Canvas FindCanvas(this MonoBehaviour component) {
        return component.GetComponentInParent<Canvas>();
    }

    public static bool IsCanvasActive(this MonoBehaviour component) {
        // Checks the Canvas component's enabled flag, not whether its GameObject is active; a
        // Canvas must exist on the object or an ancestor.
        return component.FindCanvas().enabled;
    }
}
