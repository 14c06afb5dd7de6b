/*
 * Shows the wallet's coins and gems from WalletManager, redrawing the labels whenever either
 * change event fires, and opens the store on click when enabled. Show and Hide scale it in and out
 * with tweens, and with sticksOnRight each redraw keeps its right edge at the starting x position.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class WalletController : MonoBehaviour
{
    [Header("Containers")]
    public GameObject coinsContainer;
    public GameObject gemsContainer;
    public GameObject separatorContainer;

    [Header("Labels")]
    public TextMeshProUGUI coinsLabel;
    public TextMeshProUGUI gemsLabel;

    [Header("Behaviour")]
    public bool startsHidden = false;
    private bool isVisible = false;

    public bool IsVisible
    {
        get { return isVisible; }
    }

    private float rightOffset;

    [Header("Content")]
    public bool showsGems = true;
    public bool showsCoins = true;
    public bool showStoreOnClick = true;
    public bool sticksOnRight = true;

    [Header("Events")]
    public UnityEvent onUpdateContent = new UnityEvent();

    private void Start()
    {
        AnimatedButton button = GetComponent<AnimatedButton>();
        button.onClick.AddListener(OnClick);

        WalletManager.Instance.onGemsChange.AddListener(new UnityAction(UpdateLabels));
        WalletManager.Instance.onCoinsChange.AddListener(new UnityAction(UpdateLabels));

        bool shouldStartHidden = startsHidden;
        isVisible = !shouldStartHidden;

        if (sticksOnRight)
        {
            RectTransform rt = transform as RectTransform;
            // The starting x becomes the fixed right edge, and the pivot moves to the center so
            // the width math in UpdateStickOffset holds.
            rightOffset = rt.anchoredPosition.x;
            rt.pivot = Vector2.one * 0.5f;
        }

        UpdateContainers();
        UpdateLabels();

        // Scaled to zero only after the labels are laid out; isVisible is false, so the first Show
        // animates it in.
        if (shouldStartHidden)
        {
            transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Sets only the coins label, without reading WalletManager or redoing the right-edge
    /// placement.
    /// </summary>
    public void SetCoinsText(int coins)
    {
        coinsLabel.text = coins.ToCoinsString();
    }

    private void UpdateStickOffset()
    {
        if (!sticksOnRight) return;

        RectTransform rt = transform as RectTransform;
        // The layout is rebuilt first so the rect width reflects the new label text. Example:
        // width 200 and rightOffset -20 give x = -120, putting the right edge at -20.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rt);
        rt.anchoredPosition = new Vector2(rt.rect.size.x * - 0.5f + rightOffset, rt.anchoredPosition.y);
    }

    private void UpdateContainers()
    {
        separatorContainer.SetActive(showsGems && showsCoins);
        coinsContainer.SetActive(showsCoins);
        gemsContainer.SetActive(showsGems);
    }

    private void OnClick()
    {
        if (!showStoreOnClick) return;

        StoreCanvas.Instance.Present(StoreCanvas.FocusContainer.None);
    }

    public void Show()
    {
        if (isVisible) return;
        isVisible = true;
        
        // Stops any running show or hide tween so the two never fight over the scale.
        transform.DOKill();
        transform.DOScale(1, 0.4f).SetEase(Ease.OutBack);
    }

    public void Hide()
    {
        if (!isVisible) return;
        isVisible = false;

        transform.DOKill();
        transform.DOScale(0, 0.3f).SetEase(Ease.InCubic);
    }

    /// <summary>
    /// Pulses to 1.1 and back to 1 over 0.6 seconds, ending at scale 1 whatever the scale before.
    /// </summary>
    public void CallAttention()
    {
        Sequence seq = DOTween.Sequence();

        seq.Append(transform.DOScale(1.1f, 0.2f).SetEase(Ease.InCubic));
        seq.Append(transform.DOScale(1f, 0.4f).SetEase(Ease.InCubic));
    }

    private void UpdateLabels()
    {
        coinsLabel.text = WalletManager.Instance.Coins.ToCoinsString();
        gemsLabel.text = WalletManager.Instance.Gems.ToCoinsString();

        UpdateStickOffset();
        onUpdateContent.Invoke();
    }

    private void OnDestroy()
    {
        if (WalletManager.Instance != null)
        {
            // A new delegate for the same method on this object matches the one added in Start;
            // the null check covers the manager being destroyed first.
            WalletManager.Instance.onGemsChange.RemoveListener(new UnityAction(UpdateLabels));
            WalletManager.Instance.onCoinsChange.RemoveListener(new UnityAction(UpdateLabels));
        }
    }
}
