/*
 * Shows one owned passive power-up as an icon with a fill bar and a countdown label, refreshed
 * once per second while the object is active. It starts at zero scale; Show scales it to 1 and
 * Hide scales it to 0, either tweened or at once. powerUp must be assigned before Start, which
 * reads its sprite.
 */
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OwnedPassivePowerUpsItem : MonoBehaviour
{
	[System.NonSerialized]
	public PowerUpPassive powerUp;
	
	public Image foreground;
	public Image iconImage;
	public TextMeshProUGUI timerLabel;

	private UniqueAnimations animations;

	void Awake()
	{
		transform.localScale = Vector3.zero;
		animations = UniqueAnimations.Create(gameObject);
	}
	
	void Start()
	{
		iconImage.sprite = powerUp.inventorySprite;
		
		StartCoroutine(KeepUpdatingProgress());
	}
	
	IEnumerator KeepUpdatingProgress()
	{
		while (true)
		{
			UpdateProgress();
			// The loop has no exit and runs until Unity stops the coroutine with its object.
			yield return new WaitForSeconds(1f);
		}
	}
	
	void UpdateProgress()
	{
		// With 300 of 600 seconds left, the fill is 0.5.
		float fillAmount = (float)powerUp.SecondsToExpire / (float)powerUp.Duration;
		foreground.fillAmount = fillAmount;
		
		timerLabel.text = powerUp.SecondsToExpire.GetElapsedTimeSummarized();
	}

	public void OnClick()
	{
	}

	public void Show()
	{
		animations.Reset();
		
		animations.Add(transform.DOScale(1, 0.4f).SetEase(Ease.OutCubic));
	}

	public void Hide(bool animated = true, TweenCallback completion = null)
	{
		animations.Reset();

		if (animated)
		{
			animations.Add(transform.DOScale(0, 0.4f).SetEase(Ease.OutExpo).OnComplete(completion));
		}
		else
		{
			// Without animation the scale is set at once and the completion runs synchronously.
			transform.localScale = Vector3.zero;

			if (completion != null)
			{
				completion();
			}
		}
	}
}
