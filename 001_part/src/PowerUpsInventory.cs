/*
 * Horizontal scrolling strip of owned power-ups that follows PowerUpsManager events. Start
 * subscribes to the acquire, expire and update events and builds one tile for each owned power-up
 * that passes the active/passive filters. Acquiring a power-up appends a tile and redoes the
 * layout. Expiry removes the tile, redoes the layout and destroys the tile after its hide
 * animation. An update scrolls to the tile and pulses it. UpdateItems recomputes the content width
 * and every tile position, and it keeps all its tweens in one UniqueAnimations set so that each
 * new layout cancels the previous one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System;
using System.Linq;

public class PowerUpsInventory : MonoBehaviour {

    [Header("Prefabs")]
    public GameObject activePrefab;
    public GameObject passivePrefab;

    [Header("Scroll Rect")]
    public ScrollRect scrollRect;

    [Header("User Input")]
    public bool interactable = true;

    [Header("Power ups")]
    public bool showActives = true;
    public bool showPassives = true;

    /// <summary>
    /// Layout in content units. The centre of item i is at ContentMargin + ItemWidth/2 +
    /// i·(ItemSpacing + ItemWidth), so item 0 sits at 95 and item 2 at 375.
    /// </summary>
    const float ContentMargin = 40f;
    const float ItemSpacing = 30f;
    const float ItemWidth = 110f;
    
    /// <summary>
    /// Kept in display order, so an item's index in this list is its slot in the row.
    /// </summary>
    protected List<PowerUpsInventoryItem> items = new List<PowerUpsInventoryItem>();
    protected ScrollRectResizeable scrollResizeable;

    public InventoryItemEvent onCreateItem;
    public InventoryItemEvent onEnfatizeItem;

    UniqueAnimations contentAnims;

    #region Properties

    PowerUp[] PowerUps
    {
        get
        {
            // Filtered on each read, so it follows the manager's current owned set and this
            // instance's show flags.
            return PowerUpsManager.Instance.OwnedPowerUps.Where(WantsPowerUp).ToArray();
        }
    }

    #endregion

    #region Static

    public static PowerUpsInventory FindVisible() {
        // Returns null at once when nothing is owned. Otherwise it returns the first inventory
        // whose IsCanvasActive check passes, or null if none passes.
        if (PowerUpsManager.Instance.OwnedPowerUps.Count == 0) return null;
        var instances = FindObjectsOfType<PowerUpsInventory>();
        return instances.FirstOrDefault(x => x.IsCanvasActive());
    }

    #endregion

    protected virtual void Start() {
        contentAnims = UniqueAnimations.Create(gameObject);

        scrollResizeable = scrollRect.GetComponent<ScrollRectResizeable>();

        // OnDestroy removes these listeners again, so the manager stops calling into this
        // inventory once it is destroyed.
        PowerUpsManager.Instance.onAcquirePowerUp.AddListener(OnAcquirePowerUp);
        PowerUpsManager.Instance.onExpirePowerUp.AddListener(OnExpirePowerUp);
        PowerUpsManager.Instance.onUpdatePowerUp.AddListener(OnUpdatePowerUp);

        SetupItems();
    }

    void OnUpdatePowerUp(PowerUp powerUp) {
        if (!WantsPowerUp(powerUp)) return;

        EnfatizePowerUp(powerUp);
    }

    void SetupItems() {
        foreach (var powerUp in PowerUps) {
            var item = InstantiateItem(powerUp);
            // Each item hides itself in its own Awake. Showing it without animation and then
            // laying out without animation makes the first strip appear at once.
            item.Show(false);
        }

        UpdateItems(false);
    }

    bool WantsPowerUp(PowerUp powerUp) {
        if (powerUp.Type == PowerUpType.Passive) {
            return showPassives;
        } else if (powerUp.Type == PowerUpType.Active) {
            return showActives;
        }

        return false;
    }

    void OnAcquirePowerUp(PowerUp powerUp) {
        if (!WantsPowerUp(powerUp)) return;

        // The new item is appended hidden; UpdateItems then animates it in and scrolls to the end.
        InstantiateItem(powerUp);

        UpdateItems();
    }

    protected virtual PowerUpsInventoryItem InstantiateItem(PowerUp powerUp) {
        if (powerUp.Type == PowerUpType.Active) {
            return InstantiateItem(activePrefab, powerUp);
        } else if (powerUp.Type == PowerUpType.Passive) {
            return InstantiateItem(passivePrefab, powerUp);
        }

        // Types other than Active and Passive get no item, and null is returned.
        return null;
    }

    PowerUpsInventoryItem InstantiateItem(GameObject prefab, PowerUp powerUp) {
        var go = Instantiate(prefab);
        go.transform.MoveToParentAndReset(scrollRect.content);

        if (!interactable) {
            // When the inventory is not interactable, the first AnimatedButton in the prefab is
            // turned off, so taps do nothing.
            var button = go.GetComponentInChildren<AnimatedButton>();
            button.enabled = false;
        }

        var rt = go.transform as RectTransform;
        // The item starts at the next free slot, so any later layout tween begins from its place
        // in the row.
        rt.anchoredPosition = GetItemPosition(items.Count);

        var item = go.GetComponent<PowerUpsInventoryItem>();
        // Assigned directly after instantiation, before the item's Start runs and reads the icon
        // and counts from it.
        item.PowerUp = powerUp;
        items.Add(item);

        if (onCreateItem != null) {
            onCreateItem.Invoke(item);
        }

        return item;
    }

    Vector2 GetItemPosition(int index) {
        return Vector2.right * (ContentMargin + ItemWidth / 2f + (index * (ItemSpacing + ItemWidth)));
    }

    void EnfatizePowerUp(PowerUp powerUp) {
        var targetItem = items.Find(x => x.PowerUp == powerUp);

        // An inventory whose canvas is not active only refreshes the item's labels, without
        // scrolling or pulsing.
        if (!this.IsCanvasActive()) {
            targetItem.UpdateInterface();
            return;
        }

        int i = items.IndexOf(targetItem);

        var viewPortRt = scrollRect.transform as RectTransform;

        // Offset of item i's centre from the left, less half the viewport; it is normalized
        // against the scrollable width for the scroll position.
        float targetX = GetItemPosition(i).x - (viewPortRt.sizeDelta.x * 0.5f);

        // The offset is divided by how much wider the content is than the viewport, then clamped
        // to 0–1. For example, item 2 (centre 375) in a 300-wide viewport with 610-wide content
        // gives (375−150)/(610−300) ≈ 0.73.
        float normalizedX = Mathf.Clamp01(targetX / (scrollRect.content.sizeDelta.x - viewPortRt.sizeDelta.x));

        if (onEnfatizeItem != null) {
            onEnfatizeItem.Invoke(targetItem);
        }

        // The pulse starts only when the scroll finishes, so the item is in view when it draws
        // attention.
        scrollRect.DOHorizontalNormalizedPos(normalizedX, 0.3f)
            .SetEase(Ease.OutCubic)
            .OnComplete(targetItem.CallAttention);
    }

    protected virtual void UpdateItems(bool animated = true) {
        // Stops the tweens of the previous layout so they do not fight the new targets.
        contentAnims.Reset();

        // The width is two margins plus n item widths plus n−1 gaps. For example, 4 items give 80
        // + 440 + 90 = 610; with zero items the gap term is −30, giving 50.
        float sizeDeltaX = ContentMargin * 2f + (ItemWidth * items.Count) + (ItemSpacing * (items.Count - 1));
        var contentTargetSize = new Vector2(sizeDeltaX, scrollRect.content.sizeDelta.y);

        scrollResizeable.UpdateSize(sizeDeltaX, animated);

        if (animated) {
            contentAnims.Add(scrollRect.content.DOSizeDelta(contentTargetSize, 0.4f)
                .SetEase(Ease.OutCubic));
        } else {
            scrollRect.content.sizeDelta = contentTargetSize;
        }

        bool animateToEnd = false;
        // Every item in the list gets a slot, so this running index always equals the loop
        // position.
        int validItemCount = 0;

        foreach (var item in items) {
            var itemPosition = GetItemPosition(validItemCount);

            UpdateItemPosition(item, itemPosition, animated);

            // An item that is not yet visible has just been added. When animated, it appears after
            // 0.2 s and is then scrolled to and pulsed; otherwise it is shown at once.
            if (!item.IsVisible) {
                animateToEnd = true;

                if (animated) {
                    var seq = DOTween.Sequence();

                    seq.AppendInterval(.2f);
                    seq.AppendCallback(() => item.Show());
                    seq.AppendCallback(() => EnfatizePowerUp(item.PowerUp));

                    contentAnims.Add(seq);
                } else {
                    item.Show(false);
                }
            }

            validItemCount++;
        }

        // New items are at the end of the row, so the strip scrolls fully to the right to reveal
        // them.
        if (animateToEnd) {
            contentAnims.Add(scrollRect.DOHorizontalNormalizedPos(1, .4f)
                .SetEase(Ease.InOutCubic));
        }
    }

    void UpdateItemPosition(PowerUpsInventoryItem item, Vector2 position, bool animated) {
        var rt = item.transform as RectTransform;

        if (animated) {
            contentAnims.Add(rt.DOAnchorPos(position, 0.4f)
                .SetEase(Ease.InOutCubic));
        } else {
            rt.anchoredPosition = position;
        }
    }

    void OnExpirePowerUp(PowerUp powerUp) {
        if (!WantsPowerUp(powerUp)) return;

        var item = items.First(x => x.PowerUp == powerUp);
        // The item leaves the list before the layout is redone, so the remaining items close the
        // gap. The removed item shrinks and is destroyed only when its hide tween completes.
        items.Remove(item);
        UpdateItems();

        item.Hide(true, () => Destroy(item.gameObject));
    }

    protected virtual void OnDestroy() {
        // The manager may already be gone during teardown, so its events are touched only while it
        // still exists.
        if (PowerUpsManager.Instance != null) {
            PowerUpsManager.Instance.onAcquirePowerUp.RemoveListener(OnAcquirePowerUp);
            PowerUpsManager.Instance.onExpirePowerUp.RemoveListener(OnExpirePowerUp);
            PowerUpsManager.Instance.onUpdatePowerUp.RemoveListener(OnUpdatePowerUp);
        }
    }

    [Serializable]
    public class InventoryItemEvent : UnityEvent<PowerUpsInventoryItem> { }
}
