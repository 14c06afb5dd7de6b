/*
 * Once, at start, turns its canvas on through CanvasNavigation in multiplayer and off otherwise.
 */
using UnityEngine;

public class MPMainCanvas : MonoBehaviour
{
    void Start()
    {
        var canvas = GetComponent<Canvas>();
        if (MainManager.Instance.isMultiplayer)
        {
            CanvasNavigation.EnableCanvas(this);
        }
        else
        {
            CanvasNavigation.DisableCanvas(this);
        }
    }
}
