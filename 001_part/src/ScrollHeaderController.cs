/*
 * Slides a header panel up out of view and back, and staggers the showing or hiding of its listed
 * buttons. Show and Hide each kill running tweens on the panel, flip isVisible, and then either
 * tween or snap the anchored Y. AnimateButtons queues delayed Show or Hide calls on each active
 * button. Awake can start the panel hidden and can replace the title with localized text.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class ScrollHeaderController : MonoBehaviour
{
	public TextMeshProUGUI title;
	public bool startsHidden;

	public AnimatedButton[] buttonsToShow;

	public string localizationKey = string.Empty;

	// Whether it's visible OR has any visibility tween playing
	bool isVisible = true;

	void Awake ()
	{
		if (startsHidden)
		{
			// isVisible starts true, so this call passes Hide's guard and parks the panel
			// off-screen at once.
			Hide(false);
		}

		if (!string.IsNullOrEmpty(localizationKey))
		{
			title.text = LanguageManager.GetText(localizationKey);
		}
	}

	/* Functions */
	public void Show(bool animated = true)
	{
		if (isVisible)
			return;

		isVisible = true;
		RectTransform _transform = (RectTransform)transform;
		_transform.DOKill();

		// The buttons are scheduled even when animated is false, and each one animates by its own
		// delayed Show call.
		AnimateButtons(true, 0.2f);

		if (animated)
		{
			_transform.DOAnchorPosY(0, 0.5f).SetEase(Ease.OutCubic);
		}
		else
		{
			_transform.anchoredPosition = new Vector2(_transform.anchoredPosition.x, 0);
		}
	}

	float AnimateButtons(bool visible, float startDelay)
	{
		float delay = startDelay;

		foreach (AnimatedButton button in buttonsToShow)
		{
			if (!button.gameObject.activeSelf)
				continue;

			// Drops the calls still queued by the other direction.
			button.CancelInvoke();
			if (visible)
			{
				button.Invoke("Show", delay);
			}
			else
			{
				button.Invoke("Hide", delay);
			}

			// Only active buttons advance the stagger: with startDelay 0.2, the first three active
			// buttons fire at 0.2, 0.3 and 0.4 s.
			delay += 0.1f;
		}

		return delay;
	}

	public void Hide(bool animated = true)
	{
		if (!isVisible)
			return;
		
		isVisible = false;
		RectTransform _transform = (RectTransform)transform;
		// Parks the panel above its rest position by its own height plus 150, so a 100-unit-tall
		// header ends at Y 250.
		float offset = _transform.rect.height + 150;
		_transform.DOKill();

		if (animated)
		{
			AnimateButtons(false, 0);
			_transform.DOAnchorPosY(offset, 0.5f).SetEase(Ease.InCubic);
		}
		else
		{
			_transform.anchoredPosition = new Vector2(_transform.anchoredPosition.x, offset);

			// Unlike the animated path, this loop also reaches inactive buttons and hides them
			// instantly.
			foreach (AnimatedButton button in buttonsToShow)
			{
				button.CancelInvoke();
				button.Hide(false);
			}
		}
	}
}
