/*
 * Settings window for the level builder. It saves a pad-effects flag and an input delay through
 * UserPreferences and binds them to a toggle and a slider. It also offers confirmed actions that
 * clear all pads, or clear them and reopen the track downloader. The delay is stored in seconds,
 * while the slider works in milliseconds.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LBSettings : MonoBehaviour {

	public static LBSettings Instance;

	public Image background;
	public Transform window;
	public TextMeshProUGUI delayLabel;
	public Slider delaySlider;
	public Toggle padEffectsToggle;

	static string padEffectsDisabledKey = "lb_pad_effects_disabled";
	static string delayKey = "lb_delay";

	/// <summary>
	/// The saved key records "disabled", so when no value has been saved this returns true.
	/// </summary>
	public static bool WantsPadEffects {
		get {
			return !UserPreferences.GetBool(padEffectsDisabledKey, false);
		}
		set {
			UserPreferences.SetBool(padEffectsDisabledKey, !value);
		}
	}

	public static float Delay {
		get {
			return UserPreferences.GetFloat(delayKey, 0f);
		}
		set {
			UserPreferences.SetFloat(delayKey, value);
		}
	}

	#region LifeCycle

	void Awake() {
		Instance = this;
		// The listener is added before the slider is set. Assigning the value therefore runs
		// OnDelayUpdate and fills the label, but only when the value differs from the slider's
		// current one.
		delaySlider.onValueChanged.AddListener(OnDelayUpdate);
		delaySlider.value = Delay * 1000;
		// The toggle is set before its listener is added, so loading it does not write the
		// preference back.
		padEffectsToggle.isOn = WantsPadEffects;
		padEffectsToggle.onValueChanged.AddListener(OnTogglePadEffects);
	}

	void OnTogglePadEffects(bool value) {
		WantsPadEffects = value;
	}

	void OnDelayUpdate(float value) {
		// A slider value of 250 stores 0.25 seconds and shows "250ms".
		Delay = value / 1000;
		delayLabel.text = Mathf.FloorToInt(value) + "ms";
	}

	#endregion

	public void Show() {
		background.raycastTarget = true;
		background.DOFade(0.7f, 0.4f).SetEase(Ease.OutCubic);
		window.DOScale(1f, 0.4f).SetEase(Ease.OutCubic);
	}

	public void Hide() {
		background.raycastTarget = false;
		background.DOFade(0f, 0.4f).SetEase(Ease.OutCubic);
		window.DOScale(0f, 0.4f).SetEase(Ease.OutCubic);
	}

	public void ClearPads() {
		AlertManager.Instance.ShowCancelable("Remover todos os pads?", "Você removerá todos os pads deste level.", "Remover", "Cancelar", () => {
			LBTrack.Instance.ClearPads();
			Hide();
		});
	}

	public void ChangeMusic() {
		// Clears the pads, hides this window, then opens the downloader so a new track can be
		// chosen.
		AlertManager.Instance.ShowCancelable("Mudar a música?", "Todos os pads serão removidos.", "Continuar", "Cancelar", () => {
			LBTrack.Instance.ClearPads();
			Hide();
			LBTrackDownloader.Instance.Show();
		});
	}

	void OnDestroy() {
		Instance = null;
	}

}
