/*
 * Pops a special-action button up from below the screen with particles and a looping pulse, and
 * drops it back out of view on hide. Every Show or Hide resets the shared animation handler before
 * adding new tweens. The isVisible guard ignores a repeated call in the same direction.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SpecialButton : MonoBehaviour
{
	UniqueAnimations animations;

	public GameObject particles;
	public Image image;

	bool isVisible;

	void Start ()
	{
		animations = UniqueAnimations.Create(gameObject);

		// Hides itself in calibration mode
		if (LevelController.Instance.IsCalibrating)
		{
			gameObject.SetActive(false);
		}

		// Forcing isVisible true lets the following Hide(false) pass its guard and snap the button
		// to its hidden scale and position.
		isVisible = true;
		Hide(false);
	}

	public void Show (bool animated = true)
	{
		if (isVisible)
			return;

		isVisible = true;
		RectTransform _transform = (RectTransform)transform;

		particles.SetActive(true);
		// The object is reactivated here because an animated Hide deactivates it when its move
		// ends.
		gameObject.SetActive(true);

		animations.Reset();
		if (animated)
		{
			animations.Add(_transform.DOScale(1, 0.4f).SetEase(Ease.OutCubic));
			animations.Add(_transform.DOAnchorPosY(50, 0.6f).SetEase(Ease.OutCubic));

			// Pulsing effect
			animations.Add(DOTween.Sequence()
				.Append(image.transform.DOScale(0.95f, 0.4f).SetEase(Ease.InOutSine))
				.Append(image.transform.DOScale(1, 0.5f).SetEase(Ease.InOutSine))
				.SetLoops(-1));
		}
		else
		{
			_transform.localScale = Vector3.one;
			_transform.anchoredPosition = Vector2.up * 50;
		}
	}

	public void Hide (bool animated = true)
	{
		if (!isVisible)
			return;
		
		isVisible = false;
		RectTransform _transform = (RectTransform)transform;
		particles.SetActive(false);

		animations.Reset();
		if (animated)
		{
			animations.Add(_transform.DOScale(0.8f, 0.4f).SetEase(Ease.OutCubic));

			animations.Add(_transform.DOAnchorPosY(-300, 0.6f)
				.SetEase(Ease.OutCubic)
				.OnComplete(() => {
					// Only the animated hide deactivates the object, after the 0.6 s move ends. An
					// instant hide leaves it active.
					gameObject.SetActive(false);
				})
			);
		}
		else
		{
			_transform.localScale = Vector3.one * 0.8f;
			_transform.anchoredPosition = Vector2.down * 300;
		}
	}
}
