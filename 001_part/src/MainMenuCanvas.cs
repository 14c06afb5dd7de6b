/*
 * Main menu canvas whose show sequence reveals the bookmark, then the buttons one after another,
 * then scales in the settings button and finally checks the new-kits badge. On present, one-shot
 * flags on MainMenuController can open the kit cards canvas, and also the music preview canvas, on
 * top of the menu. A static Instance is set in Awake and cleared on destroy.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class MainMenuCanvas : CanvasToggler
{
    public static bool animates = true;
    public static MainMenuCanvas Instance;

    public SuperBookmark bookmark;
    public RectTransform settingsButton;
    public AnimatedButton[] buttons;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public override void Present(UnityAction onDismiss)
    {
        base.Present(onDismiss);

        // Music preview wins over the kits list; each flag is reset once used, so it acts only on
        // the next present.
        if (MainMenuController.WantsMusicPreview)
        {
            KitCardsCanvas.Instance.Present();
            MusicPreviewCanvas.Instance.Present();
            MainMenuController.WantsMusicPreview = false;
        }
        else if (MainMenuController.WantsKitsList)
        {
            KitCardsCanvas.Instance.Present();
            MainMenuController.WantsKitsList = false;
        }
    }

    protected override IEnumerator AnimateShow()
    {
        bookmark.gameObject.SetActive(true);
        settingsButton.localScale = Vector3.zero;
        // Every button is hidden first, so each stays hidden until its delayed Show fires.
        foreach (var button in buttons) {
            button.Hide(false);
        }
        bookmark.Show();
        float delay = 0.6f;
        // Only active buttons take a delay slot; with three active buttons, Show runs at 0.6, 0.72
        // and 0.84 seconds.
        foreach (var button in buttons) {
            if (button.gameObject.activeSelf) {
                button.Invoke("Show", delay);
                delay += 0.12f;
            }
        }
        yield return new WaitForSeconds(0.5f);
        settingsButton.DOScale(1, 0.6f).SetEase(Ease.OutCubic);
        yield return new WaitForSeconds(1f);
        // Runs 1.5 seconds after the show starts, once the two waits have passed.
        NewKitsBadge.Instance.ShowIfNeeded(true);
    }

    protected override IEnumerator AnimateHide()
    {
        bookmark.Hide();
        yield break;
    }

    void OnDestroy()
    {
        // Prevents Instance from pointing at a destroyed canvas.
        Instance = null;
    }
}
