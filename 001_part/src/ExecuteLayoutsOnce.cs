/*
 * Enables the listed LayoutGroups for one frame at Start, or on each UpdateLayouts call, then
 * disables them so their layout is computed once and left in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExecuteLayoutsOnce : MonoBehaviour
{
    public LayoutGroup[] layouts = new LayoutGroup[1];

    void Start() {
        UpdateLayouts();
    }

    public void UpdateLayouts() {
        StartCoroutine(UpdateForOneFrame());
    }

    void SetLayoutsEnabled(bool enabled) {
        foreach (LayoutGroup group in layouts) {
            // Every entry is dereferenced, so each slot in the array must be assigned.
            group.enabled = enabled;
        }
    }

    IEnumerator UpdateForOneFrame() {
        SetLayoutsEnabled(true);
        yield return new WaitForEndOfFrame();
        SetLayoutsEnabled(false);
    }

}
