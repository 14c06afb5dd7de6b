/*
 * Shows the special charge as a foreground strip that slides horizontally with progress, and
 * drains it over time while a special burns. Progress sets are tweened unless updatesProgress is
 * off. Each frame, Update positions the strip from the current value and then applies any burn.
 * Burn starts a timed drain that calls back once the bar empties, and StopBurning cancels it.
 * Level pause and resume hold the drain and its particles, and Show and Hide slide the whole bar
 * vertically.
 */
using UnityEngine;
using DG.Tweening;
using System;

// Progress bar used for Special mode
[ExecuteInEditMode]
public class SpecialProgress : MonoBehaviour 
{
	public static SpecialProgress Instance;

	public RectTransform foreground;
	public ParticleSystem particles;

	[SerializeField] float hiddenOffset = 16;
	[SerializeField] float filledOffset = 20;

	[Range(0, 1), SerializeField] float progress;
	public float Progress
	{
		get
		{
			return progress;
		}

		set
		{
			SetProgressAnimated(value);
		}
	}

	[NonSerialized]
	public bool updatesProgress = true;

	public bool isCompleted;

	float burnSpeed;
	float canvasWidth;

	Action burnCompletion;

	bool isBurning, isBurningPaused;
	bool isVisible;

	UniqueAnimations visibilityAnimations;

	void Start ()
	{
		progress = 0;
		AdjustBarSize();

		// Receives game pause callbacks
		if (LevelController.Instance != null)
		{
			LevelController.Instance.onPause += OnGamePause;
			LevelController.Instance.onResume += OnGameResume;

			// Hides itself in calibration mode
			if (LevelController.Instance.IsCalibrating)
			{
				gameObject.SetActive(false);
			}
		}

		// Runtime only
		if (Application.isPlaying)
		{
			// Creates visibility animations handlers
			isVisible = false;
			visibilityAnimations = UniqueAnimations.Create(gameObject);

			// isVisible is cleared first so that this Show passes its guard and slides the bar to
			// Y 0.
			Show();
		}
	}

	void OnGamePause ()
	{
		if (!isBurning)
			return;

		isBurningPaused = true;
		particles.Pause();
	}

	void OnGameResume ()
	{
		if (!isBurning)
			return;

		isBurningPaused = false;

		// Particles come back only for a normal special, the same rule Burn uses.
		if (!SpecialManager.Instance.ActivatedFromPowerUp)
		{
			particles.Play();
		}
	}

	void Update ()
	{
		UpdateProgress();
		UpdateBurn();
	}

	public void Show ()
	{
		if (isVisible)
			return;
		
		isVisible = true;
		RectTransform _transform = (RectTransform)transform;

		UpdateProgress(true);

		visibilityAnimations.Reset();

		visibilityAnimations.Add(_transform.DOAnchorPosY(0, 0.3f).SetEase(Ease.OutCubic));
	}

	public void Hide ()
	{
		if (!isVisible)
			return;
		
		isVisible = false;
		RectTransform _transform = (RectTransform)transform;

		visibilityAnimations.Reset();

		visibilityAnimations.Add(_transform.DOAnchorPosY(-60, 0.4f).SetEase(Ease.InCubic));
	}

	void UpdateBurn ()
	{
		if (!isBurning || isBurningPaused || LevelController.Instance.IsPaused)
			return;

		// The compound assignment also writes the reduced value to progress. With a 7 s duration,
		// burnSpeed is about 0.143, so the bar drains from 1 past 0 in about 7 s.
		float newProgress = progress -= burnSpeed * Time.deltaTime;

		// Verifies if burning as completed
		if (newProgress < 0)
		{
			progress = 0;
			particles.Stop();

			if (burnCompletion != null)
			{
				// The callback runs before the burn flags clear, so anything it calls still sees
				// the burn as active.
				burnCompletion();
			}

			isBurning = false;
			burnCompletion = null;
		}
		else
		{
			progress = newProgress;
		}
	}

	public void Burn (float duration, Action onComplete)
	{
		if (!SpecialManager.Instance.ActivatedFromPowerUp)
		{
			particles.Play();
		}
		else
		{
			particles.Stop();
		}

		isCompleted = false;
		progress = 1;
		burnSpeed = 1 / duration;
		burnCompletion = onComplete;
		isBurning = true;
	}

	public void StopBurning ()
	{
		particles.Stop();
		isBurning = false;
		burnCompletion = null;
		progress = 0;
	}

	void SetProgressAnimated (float progress)
	{
		float targetProgress = Mathf.Clamp(progress, 0, 1);

		// With updates frozen, the value is stored directly, and Update won't move the strip until
		// updates resume or a forced refresh runs.
		if (!updatesProgress)
		{
			this.progress = targetProgress;
			return;
		}

		DOTween.To(() => {
			return this.progress;
		}, (float val) => {
			this.progress = val;
		}, targetProgress, 0.3f).SetEase(Ease.OutExpo);
	}

	// Updates the progress bar based on the Progress value
	void UpdateProgress (bool forces = false)
	{
		// Special case for when the object hasn't started yet
		if (!forces)
		{
			// Forced refreshes skip these guards, so Show repositions the strip even while updates
			// are frozen.
			if (foreground == null || !updatesProgress)
				return;
		}

		// Calculates the offset value based on the progress bar being fuls or not
		Vector2 offset = foreground.anchoredPosition;
		// With a canvas width of 750 and offsets of 16 and 20, half progress gives Lerp(-16, 770,
		// 0.5) = 377, and a completed bar ends at 750 instead of 770.
		float maxRight = canvasWidth + (isCompleted ? 0 : filledOffset);

		// Update position based on Progress
		offset.x = Mathf.Lerp(-hiddenOffset, maxRight, progress);
		foreground.anchoredPosition = offset;
	}

	// Adjust the foreground size to always cover the entire screen
	void AdjustBarSize ()
	{
		Canvas canvas = GetComponentInParent<Canvas>();
		RectTransform canvasTransform = canvas.GetComponent<RectTransform>();

		Vector2 size = foreground.sizeDelta;
		// The strip is at least 750 wide even on a narrower canvas, while canvasWidth keeps the
		// real canvas width for positioning.
		size.x = Mathf.Max(750f, canvasTransform.sizeDelta.x);
		foreground.sizeDelta = size;

		canvasWidth = canvasTransform.sizeDelta.x;
	}

	void OnDestroy ()
	{
		if (LevelController.Instance == null)
			return;

		LevelController.Instance.onPause -= OnGamePause;
		LevelController.Instance.onResume -= OnGameResume;
	}
}
