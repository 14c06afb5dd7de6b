/*
 * Slides a window container and sheet into view and scales up a power-ups inventory when the
 * canvas shows, reversing this on hide. The static Instance field points to the live canvas.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>This shows a sheet up where you can edit your inventory and 
/// choose to start playing.</summary>
public class PrepareForLevelCanvas : CanvasToggler {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before the first Awake and after
    /// destruction.
    /// </summary>
    public static PrepareForLevelCanvas Instance;
    public RectTransform sheet;
    public PowerUpsInventory inventory;
    public RectTransform windowContainer;
    const float SheetHiddenY = -170;

    public PrepareForLevelCanvas() : base() { }

    protected override float BackgroundOpacity { get => 0.8f; }

    public override bool HidePreviousCanvases { get => false; }

    /// <summary>
    /// The sheet's visible anchored Y equals its own height, so a taller sheet rises further.
    /// </summary>
    public float SheetVisibleY { get => sheet.rect.height; }

    protected override void Awake() {
        base.Awake();
        Instance = this;
    }

    protected override IEnumerator AnimateShow() {
        sheet.anchoredPosition = Vector2.up * SheetHiddenY;
        windowContainer.anchoredPosition = Vector2.up * 750;
        var inventoryRect = inventory.transform as RectTransform;
        inventoryRect.localScale = Vector3.one * 0.8f;
        
        PlayAnim(windowContainer.DOAnchorPosY(-16, 0.4f).SetEase(Ease.OutCubic));
        PlayAnim(inventoryRect.DOScale(1, 0.5f).SetEase(Ease.OutCubic));
        // The sheet starts 0.2 seconds after the window and inventory, so the three tweens
        // overlap.
        yield return new WaitForSeconds(0.2f);

        PlayAnim(sheet.DOAnchorPosY(SheetVisibleY, 0.7f).SetEase(Ease.OutCubic));
    }

    protected override IEnumerator AnimateHide() {
        PlayAnim(sheet.DOAnchorPosY(SheetHiddenY, 0.4f).SetEase(Ease.InCubic));
        RectTransform inventoryRect = inventory.transform as RectTransform;
        PlayAnim(inventoryRect.DOScale(0.8f, 0.3f).SetEase(Ease.InCubic));
        PlayAnim(windowContainer.DOAnchorPosY(750, 0.4f).SetEase(Ease.InCubic));
        // All hide tweens start together, and the coroutine ends at once without waiting for them.
        yield break;
    }

    void OnDestroy() {
        Instance = null;
    }
}
