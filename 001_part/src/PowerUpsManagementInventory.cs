/*
 * Arranges the power-up inventory items in a horizontal scroll row for choosing the two active
 * slots. The items assigned to PowerUpsManager's left and right slots sit over leftSlot and
 * rightSlot at positions 0 and 1. Every other item follows from position 2, in the order kept in
 * lastItems. Clicking an item changes the manager's slots, and the manager's slot, first-acquire
 * and expire-all events then call UpdateContent, which moves the items, fades the slot frames and
 * resizes the scroll content.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

public class PowerUpsManagementInventory: PowerUpsInventory {

	[Space]

	public CanvasGroup leftSlot;
	public CanvasGroup rightSlot;

	/// <summary>
	/// Layout constants in canvas units; GetItemPositionX turns them into centre x values of 125,
	/// 285 and 445 for indices 0, 1 and 2.
	/// </summary>
	const float Margin = 50;
	const float itemWidth = 150;
	const float ItemSpacing = 10;

	private UniqueAnimations contentAnimations;
	/// <summary>
	/// Creation order of items, used to sort the unslotted ones; an item taken out of a slot is
	/// moved to the end so it shows last in the row.
	/// </summary>
	private List<PowerUpsInventoryItemActive> lastItems = new List<PowerUpsInventoryItemActive>();

	protected void Awake() {
		contentAnimations = UniqueAnimations.Create(gameObject);
	}

	protected override void Start() {
		base.Start();

		// These UnityEvents pass no argument, so the parameterless overload is registered, and it
		// always animates.
		PowerUpsManager.Instance.onAcquireFirstPowerUp.AddListener(UpdateContent);
		PowerUpsManager.Instance.onExpireAllPowerUps.AddListener(UpdateContent);
		PowerUpsManager.Instance.onUpdateSlots.AddListener(UpdateContent);

		(leftSlot.transform as RectTransform).anchoredPosition = Vector2.right * GetItemPositionX(0);
		(rightSlot.transform as RectTransform).anchoredPosition = Vector2.right * GetItemPositionX(1);

		UpdateContent(false);
	}

	protected override void UpdateItems(bool animated = true) {
		base.UpdateItems(animated);
		UpdateContent(animated);
	}

	protected override PowerUpsInventoryItem InstantiateItem(PowerUp powerUp) {
		// Each created item is appended to lastItems, which sets its default order, and its click
		// hands the item itself to OnItemSelected.
		var instance = base.InstantiateItem(powerUp) as AlertPowerUpsManagementItem;
		instance.showAboutOnClick = false;
		instance.onClick.AddListener((_) => OnItemSelected(instance));
		lastItems.Add(instance);
		return instance;
	}

	void UpdateContent() {
		UpdateContent(true);
	}

	void UpdateContent(bool animated) {
		contentAnimations.Reset();

		var left = items
			.FirstOrDefault(x => x.PowerUp == PowerUpsManager.Instance.LeftPowerUp);
		var right = items
			.FirstOrDefault(x => x.PowerUp == PowerUpsManager.Instance.RightPowerUp);
		// Items whose power-up is in neither slot. An item missing from lastItems gets index -1
		// and sorts first, and OrderBy keeps ties in their items order.
		var other = items
			.Where(x => x.PowerUp != PowerUpsManager.Instance.LeftPowerUp && x.PowerUp != PowerUpsManager.Instance.RightPowerUp)
			.OrderBy(x => lastItems.IndexOf(x as PowerUpsInventoryItemActive))
			.ToList();

		// Slots items
		MoveItem(left, (leftSlot.transform as RectTransform).anchoredPosition.x, animated);
		MoveItem(right, (rightSlot.transform as RectTransform).anchoredPosition.x, animated);
		// Slots fade
		UpdateSlot(leftSlot, PowerUpsManager.Instance.LeftPowerUp, animated);
		UpdateSlot(rightSlot, PowerUpsManager.Instance.RightPowerUp, animated);

		// Other items
		for (int i=0; i<other.Count; i++) {
			// Positions 0 and 1 belong to the slots, so the first unslotted item goes at 2.
			int index = i + 2;
			var item = other[i];
			MoveItem(item, GetItemPositionX(index), animated);
		}

		// Update scroll area
		int actualItemsCount = items.Count;
		// An empty slot has no item but still takes a position, so it is counted. Example: 3 items
		// with only the left slot filled give 4, and a width of 100 + 150*4 + 10*3 = 730.
		if (left == null) {
			actualItemsCount += 1;
		}
		if (right == null) {
			actualItemsCount += 1;
		}
		float contentWidth = 100 + itemWidth * actualItemsCount + ItemSpacing * (actualItemsCount-1);
		scrollRect.content.sizeDelta = new Vector2(contentWidth, scrollRect.content.sizeDelta.y);
		scrollResizeable.UpdateSize(contentWidth, animated);
	}

	/// <summary>
	/// Clicking a slotted item clears that slot; otherwise the item fills the left slot if it is
	/// free, then the right. The slot setters raise onUpdateSlots, which lays the row out again
	/// through UpdateContent.
	/// </summary>
	void OnItemSelected(PowerUpsInventoryItemActive item) {

		if (PowerUpsManager.Instance.LeftPowerUp == item.ActivePowerUp) {
			PowerUpsManager.Instance.LeftPowerUp = null;
			DidUnselectItem(item);
			return;
		}
		if (PowerUpsManager.Instance.RightPowerUp == item.ActivePowerUp) {
			PowerUpsManager.Instance.RightPowerUp = null;
			DidUnselectItem(item);
			return;
		}

		if (PowerUpsManager.Instance.LeftPowerUp == null) {
			PowerUpsManager.Instance.LeftPowerUp = item.ActivePowerUp;
			return;
		}

		if (PowerUpsManager.Instance.RightPowerUp == null) {
			PowerUpsManager.Instance.RightPowerUp = item.ActivePowerUp;
			return;
		}

		// Both slots full, call their attention
		var left = items
			.FirstOrDefault(x => x.PowerUp == PowerUpsManager.Instance.LeftPowerUp);
		var right = items
			.FirstOrDefault(x => x.PowerUp == PowerUpsManager.Instance.RightPowerUp);
		if (left != null) {
			left.CallAttention();
		}
		if (right != null) {
			right.CallAttention();
		}
	}

	/// <summary>
	/// The slot setter has already laid the row out; moving the item to the end of lastItems and
	/// laying out again places it after the other unslotted items.
	/// </summary>
	void DidUnselectItem(PowerUpsInventoryItemActive item) {
		lastItems.Remove(item);
		lastItems.Add(item);
		UpdateContent(true);
	}

	float GetItemPositionX(int index) {
		return Margin+itemWidth/2+index*(itemWidth+ItemSpacing);
	}

	void UpdateSlot(CanvasGroup group, PowerUp powerUp, bool animated) {
		// Filled slots are fully opaque and empty ones half transparent, fading over 0.4 s when
		// animated.
		float alpha = powerUp != null ? 1 : 0.5F;
		if (animated) {
			contentAnimations.Add(group
				.DOFade(alpha, 0.4F)
				.SetEase(Ease.OutCubic));
		} else {
			group.alpha = alpha;
		}
	}

	void MoveItem(PowerUpsInventoryItem item, float x, bool animated) {
		// A null item stands for an empty slot and is skipped.
		if (item == null) {
			return;
		}
		var t = item.transform as RectTransform;
		if (animated) {
			contentAnimations.Add(t
				.DOAnchorPosX(x, 0.4F)
				.SetEase(Ease.InOutCubic));
		} else {
			t.anchoredPosition = new Vector2(x, t.anchoredPosition.y);
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		// The manager may already be gone when this object is destroyed.
		if (PowerUpsManager.Instance != null) {
			PowerUpsManager.Instance.onAcquireFirstPowerUp.RemoveListener(UpdateContent); // When acquiring first power up
			PowerUpsManager.Instance.onExpireAllPowerUps.RemoveListener(UpdateContent); // When expiring last power up
			PowerUpsManager.Instance.onUpdateSlots.RemoveListener(UpdateContent); // When updating slots
		}
	}

}
