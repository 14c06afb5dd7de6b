/*
 * Record button for one of the four pad columns. A pointer press or the bound key dims the image
 * and asks LevelBuilder to record a pad in that column. Releasing restores full opacity.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LBRecordButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	[Range(0,3)]
	public int column;
	public KeyCode keyCode = KeyCode.A;

	Image image;

	void Awake() {
		image = GetComponentInChildren<Image>();
	}

	public void OnPointerDown(PointerEventData eventData) {
		image.color = image.color.WithAlpha(0.5f);
		Press();
	}

	public void OnPointerUp(PointerEventData eventData) {
		image.color = image.color.WithAlpha(1f);
	}

	public void Press() {
		LevelBuilder.Instance.RecordPad(column);
	}

	void Update() {
		if (Input.GetKeyDown(keyCode)) {
			// The key path reuses the pointer handlers with null event data, which they never
			// read.
			OnPointerDown(null);
		}
		else if (Input.GetKeyUp(keyCode)) {
			OnPointerUp(null);
		}
	}

}
