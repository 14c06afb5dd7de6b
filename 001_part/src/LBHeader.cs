/*
 * Header bar that shows the current beat and holds the beat-seek buttons. It publishes itself as a
 * static Instance so other components, such as the play controls, can lock seeking, and it slides
 * up or down with DOTween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LBHeader : MonoBehaviour {

	public static LBHeader Instance;

	public TextMeshProUGUI beatLabel;
	public Button forwardButton;
	public Button backwardButton;

	public void SetBeatSeekerLocked(bool locked) {
		forwardButton.interactable = !locked;
		backwardButton.interactable = !locked;
	}

	#region LifeCycle

	void Awake() {
		Instance = this;
	}

	void Update() {
		int currentBeat = LBTrack.Instance.CurrentBeat;
		// CurrentBeat is zero-based, so beat 0 is shown as "Beat 1". The label is rebuilt every
		// frame.
		beatLabel.text = "Beat " + (currentBeat + 1);
	}

	#endregion

	public void Collapse() {
		var rect = transform as RectTransform;
		rect.DOAnchorPosY(190, 0.4f).SetEase(Ease.OutCubic);
	}

	public void Expand() {
		var rect = transform as RectTransform;
		rect.DOAnchorPosY(40, 0.4f).SetEase(Ease.OutCubic);
	}

	void OnDestroy() {
		Instance = null;
	}

}
