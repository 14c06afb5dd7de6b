/*
 * Seek slider for the track. Moving it sets LBTrack.TrackTime, a 0-1 fraction of the track, and
 * the track writes the slider back when dragged or stepped. Show and Hide slide the content by
 * tweening its pivot Y.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LBTrackSeek : MonoBehaviour {

	public static LBTrackSeek Instance;

	[SerializeField] RectTransform content;
	public Slider slider;

	void Awake() {
		Instance = this;
	}

	void Start() {
		slider.onValueChanged.AddListener(OnTrackSliderChange);
	}

	void OnTrackSliderChange(float value) {
		LBTrack.Instance.TrackTime = value;
	}

	public void Show() {
		content.DOPivotY(0, 0.4f).SetEase(Ease.OutCubic);
	}

	public void Hide() {
		content.DOPivotY(1, 0.4f).SetEase(Ease.OutCubic);
	}

	void OnDestroy() {
		Instance = null;
	}

}
