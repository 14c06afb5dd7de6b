/*
 * A singleton sheet that slides its panel to a visible anchored Y over a dimmed background, then
 * slides back and deactivates itself on hide. Show stores the callbacks for one presentation. Hide
 * invokes either the selection callback with the manager's current difficulty or the cancel
 * callback, then clears both so each fires at most once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SelectDifficultySheet : MonoBehaviour {
	public static SelectDifficultySheet Instance;
	public Image background;
	public Image sheet;

	public bool animatesFromTop = true;
	public bool showsSelection = true;

	private bool isVisible;
	private Action<GameDifficulty> onSelectDifficulty;
	private Action onCancel;
	private Tweener visibilityAnim;

	private float hiddenOffset = 32f;
	private float visibleOffset = -428f;

	public float HiddenOffset {
		get {
			return animatesFromTop ? hiddenOffset : 0f;
		}
	}

	public float VisibleOffset {
		get {
			// When not animating from the top, hidden is 0 and visible is -(-32 + -428) = 460, the
			// same 460-unit travel as the top case.
			return animatesFromTop ? visibleOffset : -(-hiddenOffset + visibleOffset);
		}
	}

	void Awake() {
		Instance = this;
		gameObject.SetActive(false);
	}

	public void Toggle() {
		if (isVisible) {
			Hide();
		}
		else {
			Show();
		}
	}

	public void Show(Action<GameDifficulty> onSelectDifficulty = null, Action onCancel = null) {
		if (isVisible) { return; }

		isVisible = true;

		this.onCancel = onCancel;
		this.onSelectDifficulty = onSelectDifficulty;

		gameObject.SetActive(true);

		background.DOFade(0.75f, 0.4f);
		background.raycastTarget = true;

		// Killing the previous tween stops a pending hide's completion from deactivating the
		// object that was just shown.
		visibilityAnim?.Kill();
		visibilityAnim = sheet
			.rectTransform
			.DOAnchorPosY(VisibleOffset, 0.4f);
	}


	public void Hide(bool selected = false) {
		if (!isVisible) { return; }
		isVisible = false;

		if (selected) {
			onSelectDifficulty?.Invoke(MainManager.Instance.Difficulty);
		}
		if (!selected && onCancel != null) {
			onCancel();
		}
		onSelectDifficulty = null;
		onCancel = null;

		background.DOFade(0f, 0.4f);
		background.raycastTarget = false;

		visibilityAnim?.Kill();
		visibilityAnim = sheet
			.rectTransform
			.DOAnchorPosY(HiddenOffset, 0.4f)
			.OnComplete(() => gameObject.SetActive(false));
	}

	void OnDestroy() {
		Instance = null;
	}
}
