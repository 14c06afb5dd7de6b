/*
 * In play mode, unless calibration is pending, makes the assigned kit the current one and
 * downloads it in a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class TestKit : MonoBehaviour
{
    public Kit kit;

    void Awake()
    {
        // Don't run this in the editor
        if (!Application.isPlaying)
        {
            return;
        }

        if (MainManager.Instance != null && MainManager.Instance.NeedsCalibration)
        {
            return;
        }

        MainManager.Instance.CurrentKit = kit;
        StartCoroutine(RequestKit());
    }

    IEnumerator RequestKit()
    {
        yield return KitsManager.Instance.DownloadKit(MainManager.Instance.CurrentKit);
    }
}
