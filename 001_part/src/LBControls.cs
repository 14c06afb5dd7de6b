/*
 * Switches the level builder toolbar between play, pause and recording states. Each handler
 * changes a flag on LevelBuilder.Instance and then shows or hides the matching buttons and
 * containers. While playing, the record button and the header's beat-seek buttons are disabled,
 * and pausing enables both again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LBControls : MonoBehaviour {

	public GameObject playButton;
	public GameObject pauseButton;
	public Button recordButton;

	public GameObject defaultContainer;
	public GameObject recordingContainer;

	#region LifeCycle

	/// <summary>
	/// Sets the paused, non-recording layout before any handler runs.
	/// </summary>
	void Awake() {
		playButton.SetActive(true);
		pauseButton.SetActive(false);
		defaultContainer.SetActive(true);
		recordingContainer.SetActive(false);
	}

	#endregion

	#region Play

	public void Play() {
		LevelBuilder.Instance.IsPlaying = true;
		pauseButton.SetActive(true);
		playButton.SetActive(false);
		recordButton.interactable = false;
		LBHeader.Instance.SetBeatSeekerLocked(true);
	}

	public void Pause() {
		LevelBuilder.Instance.IsPlaying = false;
		pauseButton.SetActive(false);
		playButton.SetActive(true);
		recordButton.interactable = true;
		LBHeader.Instance.SetBeatSeekerLocked(false);
	}

	public void ToggleRecording() {
		// The new state is the inverse of LevelBuilder's current flag, so the containers always
		// follow the builder's value.
		bool isRecording = !LevelBuilder.Instance.IsRecording;
		LevelBuilder.Instance.IsRecording = isRecording;
		defaultContainer.SetActive(!isRecording);
		recordingContainer.SetActive(isRecording);
	}

	#endregion

}
