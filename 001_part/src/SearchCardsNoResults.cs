/*
 * Animates a no-results message in with a scaling, fading image and fading labels. Hide makes it
 * disappear at once by resetting the animations and zeroing scale and alpha, and isShowing makes
 * repeated Show or Hide calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class SearchCardsNoResults : MonoBehaviour
{
	public GameObject content;
	public Image image;
	public TextMeshProUGUI titleLabel;
	public TextMeshProUGUI messageLabel;

	private bool isShowing;
    private UniqueAnimations animations;

	void Awake() {
		animations = UniqueAnimations.Create(gameObject);
		// Starting as showing lets the following Hide actually run, so the view begins hidden
		// while its content object is active.
		isShowing = true;

		Hide();
		content.SetActive(true);
	}

	public void Show() {
		if (isShowing) { return; }

		isShowing = true;

		image.color = image.color.WithAlpha(0);
		image.transform.localScale = Vector3.one * 0.8f;

		animations.Reset();

		animations.Add(
			image.transform
				.DOScale(1f, 0.5f)
				.SetEase(Ease.OutCubic)
		);
		animations.Add(
			image
				.DOFade(1, 0.5f)
				.SetEase(Ease.InOutCubic)
		);
		animations.Add(
			titleLabel
				.DOFade(1, 0.4f)
				.SetEase(Ease.InOutCubic)
		);
		animations.Add(
			messageLabel
				.DOFade(1, 0.4f)
				.SetEase(Ease.InOutCubic)
		);
	}

	public void Hide() {
		if (!isShowing) { return; }
		
		isShowing = false;

		animations.Reset();

		image.transform.localScale = Vector3.zero;
		titleLabel.alpha = 0;
		messageLabel.alpha = 0;
	}
}
