/*
 * Tracks the charge toward a timed special mode and runs that mode's start and finish across the
 * progress bar, button, backgrounds, pad highlighting, combo text and audio. Increment adds charge
 * only while no special runs. Once the charge is full, the button shows, and either the Jump input
 * or a call to Activate starts the special. A normal special burns the bar down and ends through
 * the bar's completion callback. A power-up special hides and freezes the bar, and the saved
 * charge comes back when it finishes. Level pause, resume and game-over events only affect the
 * special's sound.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SpecialManager : MonoBehaviour 
{
	public static SpecialManager Instance;

	[SerializeField] float specialDuration = 7;
	public float SpecialDuration
	{
		get
		{
			// Base duration times the power-up multiplier, so 7 s with a multiplier of 1.5 gives
			// 10.5 s.
			return specialDuration * GamePowerUpsController.Instance.SpecialDurationMultiplier;
		}
	}

	public SpecialButton button;
	public SpecialBackground background;
	public SpecialBackground powerUpBackground;
	public SpecialProgress progressBar;

	[HideInInspector]
	public bool isSpecialActivated;
	[HideInInspector]
	float progress;

	public TweenCallback onSpecialStart;
	public TweenCallback onSpecialFinish;

	int activationCount;
	public int ActivationCount
	{
		get
		{
			return activationCount;
		}
	}

	float progressBackup;
	bool activatedFromPowerUp;
	public bool ActivatedFromPowerUp
	{
		get
		{
			return activatedFromPowerUp;
		}
	}

	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
		LevelController.Instance.onGameOver += OnGameOver;
		LevelController.Instance.onPause += OnGamePause;
		LevelController.Instance.onResume += OnGameResume;

		progress = 0;
		OnProgressUpdate();
	}

	void OnGamePause ()
	{
		if (!isSpecialActivated)
			return;

		AudioManager.Instance.PauseEffect(AudioManager.SPECIAL);
	}

	void OnGameResume ()
	{
		if (!isSpecialActivated)
			return;

		AudioManager.Instance.ForcePlayEffect(AudioManager.SPECIAL);
	}

	public void Increment (float amount)
	{
		if (isSpecialActivated)
			return;

		progress += amount;
		OnProgressUpdate();
	}

	void Update ()
	{
		// Jump only triggers once the bar reports full, and not during a running special.
		if (progressBar.isCompleted && !isSpecialActivated && Input.GetButtonDown("Jump"))
		{
			Activate();
		}
	}

	void OnProgressUpdate ()
	{
		// Clamping keeps charge between 0 and 1, so overshooting increments saturate. The ready
		// sound plays only on the step from not full to full.
		progress = Mathf.Clamp(progress, 0, 1);
		bool isCompleted = progress >= 1;

		if (!progressBar.isCompleted && isCompleted)
		{
			AudioManager.Instance.ForcePlayEffect(AudioManager.SPECIAL_READY);
		}

		progressBar.isCompleted = isCompleted;
		progressBar.Progress = progress;

		if (progressBar.isCompleted)
		{
			button.Show();
		}
	}

	public void ActivateFromPowerUp (PowerUpActive powerUp)
	{
		if (LevelController.Instance.IsInputLocked)
			return;

		// Freezing bar updates before Activate makes the bar's Progress setter assign values
		// directly instead of tweening them.
		progressBar.updatesProgress = false;
		activatedFromPowerUp = true;

		Activate(powerUp.activeDuration);
	}

	public void Activate (float duration = -1)
	{
		// Ends a running normal special before a new one starts. When the power-up flag is already
		// set, this step is skipped.
		if (!activatedFromPowerUp && isSpecialActivated)
		{
			OnSpecialFinish();
		}

		if (LevelController.Instance.IsInputLocked)
			return;
		
		// Saved so that a power-up special can hand the charge back in OnSpecialFinish.
		progressBackup = progress;

		// Calculates special duration
		float actualDuration = activatedFromPowerUp ? duration : SpecialDuration;

		if (activatedFromPowerUp)
		{
			progressBar.Progress = 1;
			progressBar.Hide();
		}

		// Burns bar
		if (!activatedFromPowerUp)
		{
			if (LevelController.Instance.IsMultiplayer)
			{
				PlayerPerformanceBadge.Main.ActivateSpecial(actualDuration);
			}

			// The bar calls OnSpecialFinish when its burn drains past empty, which ends a normal
			// special.
			progressBar.Burn(actualDuration, OnSpecialFinish);
		}
		else
		{
			progressBar.StopBurning();
		}

		progress = 0;
		OnSpecialStart(actualDuration);
	}

	void OnSpecialStart (float duration)
	{
		AudioSource source = AudioManager.Instance.GetSource(AudioManager.SPECIAL);
		source.time = 0;
		// The pitch makes the clip fit the duration: a 14 s clip over a 7 s special plays at pitch
		// 2.
		source.pitch = source.clip.length / duration;
		source.Play();

		activationCount++;
		isSpecialActivated = true;
		PadsManager.Instance.HighlightPads = true;
		SpecialShadow.Instance.Hide();

		if (activatedFromPowerUp)
		{
			powerUpBackground.Show();
		}
		else
		{
			background.Show();
		}

		button.Hide();

		PerfectComboText.Instance.UpdateMultiplierText();
		PerfectComboText.Instance.UpdateVisibility();

		if (onSpecialStart != null)
		{
			onSpecialStart();
		}
	}

	public void FinishSpecial ()
	{
		if (!isSpecialActivated)
			return;

		OnSpecialFinish();
	}
	
	void OnSpecialFinish ()
	{
		isSpecialActivated = false;
		PadsManager.Instance.HighlightPads = false;
		SpecialShadow.Instance.Show();
		background.Hide();
		powerUpBackground.Hide();

		PerfectComboText.Instance.UpdateMultiplierText();
		PerfectComboText.Instance.UpdateVisibility();

		// Restores and unlocks progress bar after the power-up
		if (activatedFromPowerUp)
		{
			// The charge is restored while bar updates are still frozen, so the saved value is set
			// at once rather than tweened.
			progress = progressBackup;
			progressBar.Progress = progress;
			progressBar.Show();
		}

		activatedFromPowerUp = false;
		// Bar updates are unfrozen only after any restore, and this runs for both kinds of
		// special.
		progressBar.updatesProgress = true;

		// Calls completion callback
		if (onSpecialFinish != null)
		{
			onSpecialFinish();
		}
	}

	void OnDestroy ()
	{
		// The null check covers the case where the level controller is already gone when this
		// object is destroyed.
		if (LevelController.Instance != null)
		{
			LevelController.Instance.onGameOver -= OnGameOver;
			LevelController.Instance.onPause -= OnGamePause;
			LevelController.Instance.onResume -= OnGameResume;
		}

		// Clears the singleton only if no newer instance has replaced it.
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void OnGameOver (bool success)
	{
		AudioManager.Instance.FadeOut(AudioManager.SPECIAL);
	}
}
