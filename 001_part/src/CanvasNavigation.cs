/*
 * Keeps a static stack of CanvasToggler screens whose last entry is the current one, and computes
 * sorting orders so new canvases stack above those already shown, either below or above alerts.
 * Push and Pop move input, visibility and background music to the new top. EnableCanvas and
 * DisableCanvas switch a canvas and its raycaster together. The stack is shared by all callers and
 * lives until Reset or ShowInitialCanvas clears it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CanvasNavigation
{
    public const int ReferenceSortingOrder = 0;
    public const int DeltaSortingOrder = 1;

    static List<CanvasToggler> togglers = new List<CanvasToggler>();

    public static CanvasToggler CurrentCanvas => togglers.LastOrDefault();

    /// <summary>
    /// Highest order among stacked canvases that sit below alerts, or 0 when there are none, so the
    /// first such canvas gets 1 from NextUnderAlertSortingOrder.
    /// </summary>
    public static int CurrentUnderAlertSortingOrder => 
        (from x in togglers where !x.showsOverAlerts select x.Canvas.sortingOrder)
        .DefaultIfEmpty(ReferenceSortingOrder).Max();

    /// <summary>
    /// Same for canvases shown above alerts, starting from the alert manager's reference order when
    /// none is stacked.
    /// </summary>
    public static int CurrentOverAlertSortingOrder => 
        (from x in togglers where x.showsOverAlerts select x.Canvas.sortingOrder)
        .DefaultIfEmpty(AlertManager.ReferenceSortingOrder).Max();

    /// <summary>
    /// Adds one to whichever is higher, the current alert or the top over-alert canvas, so the new
    /// canvas covers both.
    /// </summary>
    public static int NextOverAlertSortingOrder =>
        Mathf.Max(AlertManager.Instance.CurrentAlertSortingOrder, CurrentOverAlertSortingOrder) + 1;

    public static int NextUnderAlertSortingOrder =>
        CurrentUnderAlertSortingOrder + 1;

    public static bool IsPresented(CanvasToggler canvas)
    {
        return togglers.Contains(canvas);
    }

    public static void Reset()
    {
        togglers.Clear();
    }

    public static void ShowInitialCanvas(CanvasToggler canvas)
    {
        togglers.Clear();
        // The stack is emptied first, so no earlier canvas stays in it.
        canvas.Present();
    }

    public static void Push(CanvasToggler canvas)
    {
        // The old top stops taking input before the new canvas shows.
        if (CurrentCanvas != null)
            CurrentCanvas.DisableInteraction();
        canvas.Show();

        // Read before the Add, so this is the canvas that was on top.
        CanvasToggler previous = CurrentCanvas;
        togglers.Add(canvas);
        UpdateBackgroundMusic();

        if (canvas.HidePreviousCanvases && previous != null)
            previous.Invoke("HideCanvas", 1f);
    }

    public static void Pop()
    {
        // The bottom canvas is never popped, so once something was pushed the stack keeps at least
        // one entry.
        if (togglers.Count <= 1) 
        {
            Debug.LogWarning("Could not pop Canvas because stack has no previous Canvases.");
            return;
        }

        CanvasToggler last = togglers.Last();
        togglers.RemoveAt(togglers.Count - 1);  
        last.Hide();

        if (CurrentCanvas != null) {
            // Cancels a hide still pending from the Push that covered this canvas, then shows it
            // and restores input.
            CurrentCanvas.CancelInvoke("HideCanvas");
            CurrentCanvas.ShowCanvas();
            CurrentCanvas.EnableInteraction();
        }

        UpdateBackgroundMusic();
    }

    static void UpdateBackgroundMusic()
    {
        CanvasToggler canvas = CanvasNavigation.CurrentCanvas;
        // Canvases that don't override music leave whatever is playing unchanged.
        if (canvas == null || !canvas.overridesBackgroundMusic) return;

        if (canvas.backgroundMusic) AudioManager.Instance.PlayBackgroundMusicIfNeeded();
        else AudioManager.Instance.StopBackgroundMusic();
    }

    public static void DisableCanvas(MonoBehaviour behaviour)
    {
        // A Canvas must be on the same object; the GraphicRaycaster is optional and is switched
        // with it so a hidden canvas also stops taking UI raycasts.
        Canvas canvas = behaviour.GetComponent<Canvas>();
        canvas.enabled = false;

        GraphicRaycaster raycaster = behaviour.GetComponent<GraphicRaycaster>();
        if (raycaster != null) raycaster.enabled = false;
    }

    public static void EnableCanvas(MonoBehaviour behaviour)
    {
        Canvas canvas = behaviour.GetComponent<Canvas>();
        canvas.enabled = true;

        GraphicRaycaster raycaster = behaviour.GetComponent<GraphicRaycaster>();
        if (raycaster != null) raycaster.enabled = true;
    }

}
