/*
 * Pop-up for editing one pad on the track. Show stores the tapped pad, makes it blink and slides
 * the content in over a dimmed background that blocks input. Delete or a style button then edits
 * that pad, and Hide clears it. Show must come before any edit or Hide, because they use the
 * stored pad.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LBPadSelector : MonoBehaviour {

	public static LBPadSelector Instance;

	public Image background;
	public RectTransform content;

	LBPad pad;

	#region LifeCycle

	void Awake() {
		Instance = this;
		// Starts at pivot Y 1, the same state that Hide tweens back to.
		content.pivot = new Vector2(content.pivot.x, 1);
	}

	#endregion

	public void DeletePad() {
		pad.IsEmpty = true;
		Hide();
	}

	/// <summary>
	/// Changing the style also clears IsEmpty, so picking a colour on an empty pad fills it.
	/// </summary>
	public void ChangePad(Pad.Style style) {
		pad.IsEmpty = false;
		pad.Style = style;
		Hide();
	}

	public void ChangePadToBlue() {
		ChangePad(Pad.Style.Blue);
	}

	public void ChangePadToOrange() {
		ChangePad(Pad.Style.Orange);
	}

	public void ChangePadToGreen() {
		ChangePad(Pad.Style.Green);
	}

	public void ChangePadToPink() {
		ChangePad(Pad.Style.Pink);
	}

	public void Show(LBPad pad) {
		this.pad = pad;
		pad.IsBlinking = true;

		background.raycastTarget = true;
		background.DOFade(0.4f, 0.4f);
		content.DOPivotY(0f, 0.4f).SetEase(Ease.OutCubic);
	}

	public void Hide() {
		pad.IsBlinking = false;
		pad = null;

		background.raycastTarget = false;
		background.DOFade(0f, 0.4f);
		content.DOPivotY(1f, 0.4f).SetEase(Ease.InOutCubic);
	}

	void OnDestroy() {
		Instance = null;
	}

}
