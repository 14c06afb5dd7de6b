/*
 * Runs the required ContentSizeFitter for a single frame at Start, or on each UpdateSize call,
 * then disables it so it stops resizing between calls.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ContentSizeFitter))]
public class ContentFitter : MonoBehaviour
{
    private ContentSizeFitter fitter;

    void Awake() {
        fitter = GetComponent<ContentSizeFitter>();
    }

    void Start()
    {
        UpdateSize();
    }

    public void UpdateSize() {
        StartCoroutine(UpdateSizeOnFrame());
    }

    IEnumerator UpdateSizeOnFrame() {
        fitter.enabled = true;
        // The fitter stays on until the end of the frame so the layout pass can apply the new size
        // before it is turned off.
        yield return new WaitForEndOfFrame();
        fitter.enabled = false;
    }

}
