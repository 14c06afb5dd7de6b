/*
 * A singleton "no results" panel that pops in and out by scaling. Callers set WantsVisibility and
 * then call UpdateVisibility or ShowIfNeeded to apply it. Show and Hide return early when the
 * panel is already in the requested state, so repeated calls start no new tween.
 */
using UnityEngine;
using DG.Tweening;

public class KitCategoryNoResults : MonoBehaviour 
{
	public static KitCategoryNoResults Instance;

	private UniqueAnimations animations;
	private bool isVisible;

	[System.NonSerialized]
	public bool WantsVisibility;

	void Awake()
	{
		Instance = this;
		// Starts at scale zero, which matches isVisible being false, so the first Show does run.
		transform.localScale = Vector3.zero;

		animations = UniqueAnimations.Create (gameObject);
	}

	public void UpdateVisibility(bool animated = true)
	{
		if (WantsVisibility) {
			Show (animated);
		} else {
			Hide (animated);
		}
	}

	/// <summary>
	/// Unlike UpdateVisibility, this can only show the panel and never hides it.
	/// </summary>
	public void ShowIfNeeded()
	{
		if (WantsVisibility) {
			Show ();
		}
	}

	public void Show(bool animated = true)
	{
		if (isVisible)
			return;
		
		isVisible = true;
		animations.Reset ();

		// Show always starts from 90% scale. When animated, it eases to full size over 0.4 s with
		// an overshoot; otherwise it jumps straight to full size.
		transform.localScale = Vector3.one * .9f;
		if (animated) {
			animations.Add(transform.DOScale (1, .4f).SetEase(Ease.OutBack));
		} else {
			transform.localScale = Vector3.one;
		}
	}

	public void Hide(bool animated = true)
	{
		if (!isVisible)
			return;
		
		isVisible = false;
		animations.Reset ();

		if (animated) {
			animations.Add(transform.DOScale (0,.4f).SetEase(Ease.InCubic));
		} else {
			transform.localScale = Vector3.zero;
		}
	}

	void OnDestroy()
	{
		Instance = null;
	}
}
