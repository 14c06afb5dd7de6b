/*
 * Measures how far a player's pad presses fall from each tile's scheduled time while music plays,
 * and reports a trimmed average. Start subscribes to PadsManager, so that each pad gets a press
 * handler when it starts and loses it when it finishes. Every press adds one delay sample while
 * calibration runs. After minSamples presses the finish button appears, and either that button or
 * the end of all pads calls FinishCalibration, which averages the middle samplePercent of the
 * sorted delays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AudioDelayCalibration : MonoBehaviour
{
	public Text titleLabel;
	public Text messageLabel;
	public Button finishButton;

	private List<float> delays = new List<float>();
	[Range(0, 1)]
	public float samplePercent = 0.7f;
	public int minSamples = 30;

	private bool _calibrating;

	void Start()
	{
		var pads = PadsManager.Instance;
		pads.onPadStart += OnPadStart;
		pads.onPadFinish += OnPadFinish;
		pads.onAllPadsFinish += OnMusicFinish;

		StartCalibrating();
	}

	public void StartCalibrating()
	{
		// Repeated calls while running are ignored, so samples already gathered are not wiped.
		if (_calibrating) return;

		_calibrating = true;
		delays.Clear();

		finishButton.gameObject.SetActive(false);

		titleLabel.text = "CALIBRATING";
		messageLabel.text = "Just play the music";
	}

	public void FinishCalibration()
	{
		if (!_calibrating) return;

		_calibrating = false;

		var average = CalculateAverageDelay();

		titleLabel.text = "CALIBRATION FINISHED";
		messageLabel.text = "Average delay was " + average.ToString("0.0000");

		finishButton.gameObject.SetActive(false);
	}

	void OnPadStart(Pad pad)
	{
		pad.onPress += OnPressPad;
	}

	void OnPadFinish(Pad pad)
	{
		pad.onPress -= OnPressPad;
	}

	void OnPressPad(Pad pad)
	{
		if (!_calibrating) return;

		// The value is positive when the press came before the tile's time and negative when it
		// came after.
		var delay = pad.tileData.time - LevelController.Instance.MusicTime;
		delays.Add(delay);

		// The button check stops the message from being rewritten on every press after the
		// threshold.
		if (finishButton.gameObject.activeSelf == false && delays.Count >= minSamples)
		{
			EnableFinish();
		}
	}

	void EnableFinish()
	{
		messageLabel.text = "Keep playing for better results.";

		finishButton.gameObject.SetActive(true);
	}

	void OnMusicFinish()
	{
		FinishCalibration();
	}	

	float CalculateAverageDelay()
	{
		// The sort works on a copy, which leaves the recorded order of delays unchanged.
		var sortedDelays = new List<float>(delays.ToArray());

		// Sorts ascending before trimming.
		sortedDelays.Sort((a, b) => a.CompareTo(b));

		// With 30 samples and 0.7, (int)(30 * 0.3) is 9, and integer division gives 4, so 4 come
		// off each end and the middle 22 are averaged.
		int removeOnEach = (int)(sortedDelays.Count * (1 - samplePercent)) / 2;

		sortedDelays.RemoveRange(sortedDelays.Count - removeOnEach, removeOnEach);
		sortedDelays.RemoveRange(0, removeOnEach);

		// No taps recorded give an average of zero.
		return sortedDelays.DefaultIfEmpty().Average();
	}

	void OnDestroy()
	{
		var pads = PadsManager.Instance;
		if (pads != null)
		{
			pads.onPadStart -= OnPadStart;
			pads.onPadFinish -= OnPadFinish;
			pads.onAllPadsFinish -= OnMusicFinish;
		}
	}
}
