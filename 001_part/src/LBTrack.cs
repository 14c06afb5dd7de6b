/*
 * Builds and scrolls the pad grid: four columns and eight rows per beat, with the beat count
 * derived from the clip length and BPM. Pads are kept row by row in one list. The camera's local Y
 * is the scroll position. Dragging, beat stepping and the seek slider all move it through
 * CameraOffset, which LateUpdate clamps to 0..TrackLength, and TrackTime maps it to a 0-1
 * fraction. Start measures the pad sprite, so RebuildTrack needs to run after Start.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class LBTrack : MonoBehaviour {

	public static LBTrack Instance;

	[Header("Pads creation")]
	public GameObject beatSeparatorPrefab;
	public GameObject emptyPadPrefab;
	public Transform padsContainer;
	public float padsSpacing = 0.02f;

	float trackOrigin;
	Camera mainCamera;
	List<LBPad> pads = new List<LBPad>();
	Vector2 padSize = new Vector2(0.2f, 0.2f);

	public float BPM {
		get {
			return LevelBuilder.Instance.BPM;
		}
	}

	public List<LBPad> Pads {
		get {
			return pads;
		}
	}

	public int BeatCount {
		get {
			// A 200-second clip at 120 BPM gives 0.5-second beats and 400 beats. A partial final
			// beat rounds up.
			return Mathf.CeilToInt(LevelBuilder.Instance.audioClip.length / BeatDuration);
		}
	}

	public float BeatDuration {
		get {
			return 60 / BPM;
		}
	}

	public int LineCount {
		get {
			// Eight rows per beat, so 400 beats give 3200 rows of four pads each.
			return BeatCount * 8;
		}
	}

	public float TrackLength {
		get {
			// Scaled by the parent's Y scale, as CurrentBeat and MoveBeat are.
			return (padSize.y + padsSpacing) * LineCount * ScreenScale;
		}
	}

	public float ScreenScale {
		get {
			return transform.parent.localScale.y;
		}
	}

	public float CameraOffset {
		get {
			return mainCamera.transform.localPosition.y;
		}
		set {
			var p = mainCamera.transform.localPosition;
			p.y = value;
			mainCamera.transform.localPosition = p;
		}
	}

	public int CurrentBeat {
		get {
			// One beat is eight rows high. With 0.2 pads and 0.02 spacing that is 1.76 units at
			// scale 1, so an offset of 3.6 rounds to beat 2.
			return Mathf.RoundToInt(CameraOffset / ((padSize.y + padsSpacing) * 8 * ScreenScale));
		}
	}

	public float TrackTime {
		get {
			// 0 at the start of the track and 1 at its end.
			return CameraOffset / TrackLength;
		}
		set {
			CameraOffset = value * TrackLength;
		}
	}

	public void MoveToNextBeat() {
		MoveBeat(1);
	}

	public void MoveToPreviousBeat() {
		MoveBeat(-1);
	}

	public void SetPad(int line, int column, Pad.Style style) {
		LBPad pad = GetPad(line, column);
		pad.IsEmpty = false;
		pad.Style = style;
	}

	public void SetPadEmpty(int line, int column) {
		LBPad pad = GetPad(line, column);
		pad.IsEmpty = true;
	}

	public LBPad GetPad(int line, int column) {
		int padIndex = line * 4 + column;
		return pads[padIndex];
	}

	public void ClearPads() {
		foreach (var pad in pads) {
			// Each pad goes back to Blue and empty.
			pad.Style = Pad.Style.Blue;
			pad.IsEmpty = true;
		}
	}

	void MoveBeat(int delta) {
		// The clamp allows BeatCount itself, so the last step can land on the track end. The seek
		// slider is synced only when the tween completes.
		int nextBeat = Mathf.Clamp(CurrentBeat + delta, 0, BeatCount);
		var tween = mainCamera.transform.DOLocalMoveY(nextBeat * (padSize.y + padsSpacing) * 8 * ScreenScale, 0.3f).SetEase(Ease.OutCubic);
		tween.OnComplete(() => {
			LBTrackSeek.Instance.slider.value = TrackTime;
		});
	}

	#region LifeCycle

	void Awake() {
		Instance = this;
		mainCamera = Camera.main;
		TapGesture.Add(gameObject, OnTap);
		PanGesture.Add(gameObject, OnDrag);
	}

	void OnTap() {
		// Taps are ignored during playback or when the touch is over UI, so the pad selector opens
		// only while editing.
		if (LevelBuilder.Instance.IsPlaying || UIHelper.ContainsTouch()) {
			return;
		}

		Vector3 clickPoint = mainCamera.ScreenToWorldPoint(Input.mousePosition);

		// A raycast with zero direction acts as a point test for the pad collider under the tap.
		RaycastHit2D hit = Physics2D.Raycast(clickPoint, Vector2.zero);
		if (hit.collider == null) {
			return;
		}

		var lbPad = hit.collider.gameObject.GetComponent<LBPad>();
		if (lbPad != null) {
			LBPadSelector.Instance.Show(lbPad);
		}
	}

	void OnDrag(Vector2 delta) {
		if (LevelBuilder.Instance.IsPlaying) {
			return;
		}
		// A positive delta.y lowers the offset. Setting the slider fires its listener, which
		// writes TrackTime back and gives the same offset.
		CameraOffset -= delta.y;
		LBTrackSeek.Instance.slider.value = TrackTime;
	}

	void LateUpdate() {
		// Runs after input and tweens each frame, keeping every scroll source inside the track.
		CameraOffset = Mathf.Clamp(CameraOffset, 0f, TrackLength);
	}

	void Start() {
		SetupPadInfo();
	}

	void SetupPadInfo() {
		GameObject clone = Instantiate(emptyPadPrefab);
		SpriteRenderer renderer = clone.GetComponent<SpriteRenderer>();
		// Replaces the default 0.2 by 0.2 size with the prefab sprite's bounds.
		padSize = renderer.sprite.bounds.size;
		Destroy(clone);
	}

	#endregion

	public void RebuildTrack() {
		// Destroy is deferred to the end of the frame, so childCount stays stable while this loop
		// runs.
		for (int i = 0; i < padsContainer.childCount; i++) {
			Destroy(padsContainer.GetChild(i).gameObject);
		}
		pads.Clear();

		InstantiateBeatSeparators();
		InstantiatePads();
	}

	void InstantiatePads() {
		int lineCount = LineCount;
		for (int l = 0; l < lineCount; l++) {
			for (int c = 0; c < 4; c++) {
				InstantiatePad(l, c);
			}
		}
	}

	void InstantiateBeatSeparators() {
		int beatCount = BeatCount;
		float beatHeight = (padSize.y + padsSpacing) * 8;
		for (int i = 0; i < beatCount; i++) {
			// Each separator sits half a spacing below its beat's first row, in the gap between
			// beats.
			InstantiateBeatSeparator((padsSpacing * -0.5f) + (beatHeight * i));
		}
	}

	void InstantiateBeatSeparator(float y) {
		GameObject clone = Instantiate(beatSeparatorPrefab);
		clone.transform.SetParent(padsContainer);
		clone.transform.localPosition = Vector3.up * y;
	}

	void InstantiatePad(int line, int column) {
		// Centres the four columns on x 0: with 0.2 pads and 0.02 spacing, column 0 is at -0.33
		// and column 3 at +0.33. Y starts half a pad up, so a centred sprite's bottom edge in row
		// 0 sits at 0.
		Vector2 origin = new Vector2(padSize.x * -1.5f - (padsSpacing * 1.5f), padSize.y * 0.5f);
		GameObject clone = Instantiate(emptyPadPrefab);
		clone.transform.parent = padsContainer;
		clone.transform.localRotation = Quaternion.identity;
		clone.transform.localScale = Vector3.one;
		clone.transform.localPosition = origin + new Vector2((padSize.x + padsSpacing) * column, (padSize.y + padsSpacing) * line);
		LBPad pad = clone.GetComponent<LBPad>();
		pad.line = line;
		pad.column = column;
		// Pads are added by line and then column, matching the GetPad index.
		pads.Add(pad);
	}

	void OnDestroy() {
		Instance = null;
	}

}
