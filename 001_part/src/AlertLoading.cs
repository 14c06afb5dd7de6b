/*
 * Loading alert with an uppercase title, an optional cancel button and a progress slider that
 * appears only after the alert has been shown for two seconds. AnimateShow records the show time
 * that SetProgress checks, and both show and hide add their tweens to the shared animations list.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.Events;

public class AlertLoading : Alert
{
	public TextMeshProUGUI label;
	public RectTransform cancelButton;
	public bool cancelable;
	public UnityEvent onCancel = new UnityEvent();

	[SerializeField] Slider progressSlider;
	private DateTime showDate;
	private const float SecondsToShowProgress = 2.0f;

	protected override void UpdateContent()
	{
		base.UpdateContent();

		// Data.title must be non-null here, since it is uppercased without a check.
		label.text = Data.title.ToUpper();
		cancelButton.gameObject.SetActive(cancelable);
	}

	protected override void AnimateShow()
	{
		base.AnimateShow();
		showDate = DateTime.Now;
		progressSlider.gameObject.SetActive(false);
		cancelButton.localScale = Vector3.one * 0.8f;
		cancelButton.anchoredPosition = Vector2.up * (-110);
		label.transform.localScale = Vector3.zero;
		label.alpha = 0;
		animations.Add(label.DOScale(1, 0.4f).SetEase(Ease.OutBack));
		animations.Add(label.DOFade(1, 0.4f).SetEase(Ease.OutCubic));
		animations.Add(cancelButton.DOScale(1, 0.4f).SetEase(Ease.OutCubic).SetDelay(0.2f));
		animations.Add(cancelButton.DOAnchorPosY(155, 0.4f).SetEase(Ease.OutCubic).SetDelay(0.2f));
	}

	public void SetProgress(float progress)
	{
		if (!progressSlider.gameObject.activeSelf)
		{
			// Until two seconds have passed since AnimateShow, the progress value is dropped and
			// the slider stays hidden.
			var seconds = (DateTime.Now - showDate).TotalSeconds;
			if (seconds >= SecondsToShowProgress)
			{
				progressSlider.gameObject.SetActive(true);
				// Values below 0.081 are raised to it, so a progress of 0.03 shows as 0.081.
				progressSlider.value = Mathf.Max(0.081f,progress);
				progressSlider.transform.localScale = Vector3.one * 0.85f;
				progressSlider.transform.DOScale(1, 0.4f).SetEase(Ease.OutBack);
			}
		}
		else
		{
			progressSlider.value = Mathf.Max(0.081f,progress);
		}
	}

	protected override void AnimateHide()
	{
		base.AnimateHide();

		animations.Add(label.DOFade(0.0f, 0.3f).SetEase(Ease.InCubic));
		animations.Add(label.DOScale(0.0f, 0.3f).SetEase(Ease.InCubic));
		animations.Add(cancelButton.DOScale(0.8f, 0.3f).SetEase(Ease.InCubic));
		animations.Add(cancelButton.DOAnchorPosY(-110, 0.3f).SetEase(Ease.InCubic));
		animations.Add(progressSlider.transform.DOScale(0, 0.3f).SetEase(Ease.InCubic));
	}

	public void CancelLoading()
	{
		if (!cancelable)
			return;

		// Listeners run before the manager hides the loading alert.
		onCancel.Invoke();
		AlertManager.Instance.HideLoading();
	}
}
