/*
 * Slides its first child in and out by tweening the child's pivot Y between 1, set in Awake, and 0
 * over 0.4 seconds.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LBRecordPanel : MonoBehaviour {

	public static LBRecordPanel Instance;

	RectTransform content;

	#region LifeCycle

	void Awake() {
		Instance = this;
		// Expects the first child to be a RectTransform; otherwise content is null.
		content = transform.GetChild(0) as RectTransform;
		content.pivot = Vector2.up;
	}

	#endregion

	public void Show() {
		content.DOPivotY(0, 0.4f).SetEase(Ease.OutCubic);
	}

	public void Hide() {
		content.DOPivotY(1, 0.4f).SetEase(Ease.OutCubic);
	}

	void OnDestroy() {
		Instance = null;
	}

}
