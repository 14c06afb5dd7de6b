/*
 * Turns pad hits, wrong taps and misses into points, on-screen feedback and a perfect-hit streak.
 * RegisterHit is the entry point: during calibration it only shows early, late or perfect
 * feedback, and otherwise it updates the streak and awards precision.score times the current
 * multiplier. Every scoreToIncreaseMultiplier consecutive perfects raise the base multiplier up to
 * maxMultiplier, and any non-perfect hit, wrong tap or miss resets the streak and the multiplier.
 * While the special mode is active, every multiplier property is scaled by SpecialMultiplier.
 */
using UnityEngine;

public class BonusManager : MonoBehaviour
{
	public static BonusManager Instance;

	public int missScore = -10;

	public int minMultiplier = 1;
	public int maxMultiplier = 4;

	public int scoreToIncreaseMultiplier = 5;

	[Range(0, 1)]
	[SerializeField]
	private float specialIncrease = 0.12f;

	private int maxCombo;
	/// <summary>
	/// Base multiplier before special scaling, kept between minMultiplier and maxMultiplier.
	/// </summary>
	private int multiplier;
	/// <summary>
	/// Current run of consecutive perfect hits, which is set back to zero by ResetPerfect.
	/// </summary>
	private int perfectScore;

	void Awake()
	{
		Instance = this;

		multiplier = minMultiplier;
	}

	public int MaxCombo
	{
		get { return maxCombo; }
	}

	public int PerfectScore
	{
		get { return perfectScore; }
	}

	public int MinMultiplier
	{
		get { return minMultiplier * SpecialMultiplier; }
	}

	public int MaxMultiplier
	{
		get { return maxMultiplier * SpecialMultiplier; }
	}

	public bool IsSpecial
	{
		get { return SpecialManager.Instance.isSpecialActivated; }
	}

	public int Multiplier
	{
		get { return multiplier * SpecialMultiplier; }
	}

	public int SpecialMultiplier
	{
		// Special mode at least doubles the multiplier, and more if the power-up allows it.
		get { return IsSpecial ? Mathf.Max(2, GamePowerUpsController.Instance.MaxSpecialMultiplier) : 1; }
	}

	public bool IsMultiplierMax
	{
		// Both sides carry the same special factor, so this compares the base multiplier with
		// maxMultiplier.
		get { return Multiplier == MaxMultiplier; }
	}

	public float SpecialIncrease
	{
		get { return specialIncrease * GamePowerUpsController.Instance.SpecialIncreaseMultiplier; }
	}

	private void RegisterCalibrationHit(Pad pad, PadHitPrecision precision)
	{
		if (precision.IsPerfect)
		{
			OnPerfectHit();

			FeedbackManager.Instance.ShowCalibrationPerfectHit(pad.column);

			return;
		}

		if (LevelController.Instance.IsCalibrating)
		{
			// A negative time to perfect means the press came after the perfect moment.
			if (pad.TimeToPerfect < 0)
				ShowCalibrationLate(pad);
			else
				ShowCalibrationEarly(pad);

			return;
		}
	}
	public void RegisterHit(Pad pad, PadHitPrecision precision)
	{
		if (LevelController.Instance.IsCalibrating)
		{
			RegisterCalibrationHit(pad, precision);

			return;
		}

		if (precision.IsPerfect)
		{
			OnPerfectHit();
		}
		else
		{
			OnNonPerfectHit();
		}

		// With base 3, special active and a power-up maximum of 1, Multiplier is 3 * 2 = 6, so a
		// precision score of 10 gives 60.
		var score = precision.score * Multiplier;

		PointsCounterUI.Instance.AddPoints(score);

		if (precision.IsPerfect)
		{
			FeedbackManager.Instance.ShowPerfectHit(pad.column, precision.text, score);
		}
		else
		{
			FeedbackManager.Instance.ShowHit(pad.column, precision.text, score);
		}
	}

	public void ShowCalibrationEarly(Pad pad)
	{
		FeedbackManager.Instance.ShowCalibrationFeedback(pad.column, 1);
	}

	public void ShowCalibrationLate(Pad pad)
	{
		FeedbackManager.Instance.ShowCalibrationFeedback(pad.column, -1);
	}

	void OnPerfectHit()
	{
		// Calibration presses must not build a combo or fill the special meter.
		if (LevelController.Instance.IsCalibrating) return;

		perfectScore++;

		maxCombo = Mathf.Max(maxCombo, perfectScore);

		// With the default of 5, the multiplier rises at perfects 5, 10, 15 and so on.
		if (perfectScore % scoreToIncreaseMultiplier == 0)
		{
			IncreaseMultiplier();
		}

		SpecialManager.Instance.Increment(SpecialIncrease);

		PerfectComboText.Instance.Beat();
	}

	void OnNonPerfectHit()
	{
		ResetPerfect();
	}

	void IncreaseMultiplier()
	{
		if (multiplier >= maxMultiplier) return;

		multiplier++;

		// On reaching 2 the combo text visibility is refreshed instead of advancing to the next
		// multiplier.
		if (multiplier == 2)
		{
			PerfectComboText.Instance.UpdateVisibility();
		}
		else
		{
			PerfectComboText.Instance.NextMultiplier();
		}
	}

	public void RegisterHitNothing(int column)
	{
		var feedbackText = LanguageManager.GetText("app_game_tile_wrong");
		// A tap on an empty column costs missScore and breaks the streak, just as a missed tile
		// does.
		FeedbackManager.Instance.ShowHit(column, feedbackText, missScore);

		ResetPerfect();

		PointsCounterUI.Instance.AddPoints(missScore);
	}

	public void RegisterMiss(int column)
	{
		var feedbackText = LanguageManager.GetText("app_game_tile_miss");
		FeedbackManager.Instance.ShowMiss(column, feedbackText, missScore);

		ResetPerfect();

		PointsCounterUI.Instance.AddPoints(missScore);
	}

	void ResetPerfect()
	{
		perfectScore = 0;
		// The minimum is restored so the next streak starts from the lowest multiplier.
		multiplier = minMultiplier;

		PerfectComboText.Instance.UpdateMultiplierText();
		PerfectComboText.Instance.UpdateVisibility();
	}
}
