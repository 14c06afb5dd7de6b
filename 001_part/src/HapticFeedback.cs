/*
 * Plays a haptic pattern string one character per step from a coroutine on its own GameObject.
 * Play creates the object and stores the pattern, the chained setters adjust timing, and Start
 * launches playback. Playback ends after the set number of loops or the set duration, whichever
 * comes first.
 */
using UnityEngine;

public class HapticFeedback : MonoBehaviour {
	private string pattern;
	private System.DateTime startTime;
	private int index;
	private int loops;

	private float duration = -1;
	private int maxLoops = 1;
	private float loopDelay;
	private float waitDuration = 0.1f;
	private float feedbackDuration = 0.03f;

	public static HapticFeedback Play(string pattern) {
		GameObject obj = new GameObject("Haptic Feedback");
		HapticFeedback fb = obj.AddComponent<HapticFeedback>();

		fb.pattern = pattern;
		return fb;
	}

	public HapticFeedback SetDuration(float duration) {
		this.duration = duration;
		return this;
	}

	public HapticFeedback SetLoops(int loops) {
		this.maxLoops = loops;
		return this;
	}

	public HapticFeedback SetWaitDuration(float waitDuration) {
		this.waitDuration = waitDuration;
		return this;
	}

	public HapticFeedback SetFeedbackDuration(float feedbackDuration) {
		this.feedbackDuration = feedbackDuration;
		return this;
	}

	public HapticFeedback SetLoopDelay(float loopDelay) {
		this.loopDelay = loopDelay;
		return this;
	}

	private void Start() {
		Play();
	}

	public void Play() {
		// Stopping first restarts the pattern from the beginning rather than running two copies at
		// once.
		StopCoroutine("UpdateVibration");
		StartCoroutine("UpdateVibration");
	}

	public void Stop() {
		StopCoroutine("UpdateVibration");
	}

	private System.Collections.IEnumerator UpdateVibration() {
		index = -1;
		loops = 0;
		if (string.IsNullOrEmpty(pattern)) {
			yield break;
		}

		startTime = System.DateTime.Now;
		while (true) {
			// Starting index at -1 makes the first step land on 0 and count as loop 1.
			index = (index + 1) % pattern.Length;
			if (index == 0) {
				loops++;
			}
			// A maxLoops below 1 repeats forever; with 2, the third wrap to index 0 ends playback.
			if (maxLoops >= 1) {
				if (loops > maxLoops) {
					yield break;
				}
			}
			if (duration > 0.0f) {
				var span = System.DateTime.Now - startTime;
				// duration is in seconds and uses wall-clock time, so Time.timeScale does not
				// shorten or stretch it.
				if (span.TotalMilliseconds / 1000.0 >= duration) {
					yield break;
				}
			}
			// loopDelay is waited only between passes, never before the first one.
			if (index == 0 && loops > 1) {
				yield return new WaitForSeconds(loopDelay);
			}
			char command = pattern[index];
			float delay = ExecuteCommand(command);
			if (delay > 0f) {
				yield return new WaitForSeconds(delay);
			}
		}
	}

	/// <summary>
	/// Returns the wait after the command; unknown characters return 0, so the loop moves on
	/// without yielding.
	/// </summary>
	private float ExecuteCommand(char command) {
		if (command == '*') {
			Vibration.Default();
			return feedbackDuration;
		}
		if (command == '1') {
			Vibration.ImpactLight();
			return feedbackDuration;
		}
		if (command == '2') {
			Vibration.ImpactMedium();
			return feedbackDuration;
		}
		if (command == '3') {
			Vibration.ImpactHeavy();
			return feedbackDuration;
		}
		if (command == '-') {
			return waitDuration;
		}
		return 0;
	}
}
