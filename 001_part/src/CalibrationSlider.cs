using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CalibrationSlider : MonoBehaviour {
    public static CalibrationSlider Instance;

    public Slider slider;
    public Slider sugestionSlider;
    [Range(0, 0.4f)]
    public float delay;

    public float minDelay;

    public float editorDefault;
    public float maxDelay = 0.4f;

    public float increaseAmount = 0.01f;
    public float androidDefault = 0.285f;
    public float iOSDefault = 0.285f;

    List<float> lastDelays = new List<float>();

    public float DefaultDeviceDelay {
        get {
#if UNITY_EDITOR
            return editorDefault;
#elif UNITY_IOS
            return iOSDefault;
#else
            return androidDefault;
#endif
        }
    }
    /// <summary>
    /// The last one to wake becomes Instance; OnDestroy clears it.
    /// </summary>
    void Awake() {
        Instance = this;
    }

    // Use this for initialization
    void Start() {
        PadsManager.Instance.onPadStart += OnPadStart;
        PadsManager.Instance.onPadFinish += OnPadFinish;
        // Falls back to the device default when no calibration is saved.
        float savedDelay = UserPreferences.GetFloat("calibration", DefaultDeviceDelay);
        sugestionSlider.value = CalculateSliderValue(savedDelay);
        SetDelay(savedDelay);
    }

    void OnPadStart(Pad pad) {
        pad.onPress += OnPressPad;
    }

    void OnPadFinish(Pad pad) {
        pad.onPress -= OnPressPad;
    }

    float CalculateSliderValue(float delay) {
        // Maps a delay into 0..1 across minDelay..maxDelay. With min 0 and max 0.4, a delay of 0.1
        // gives 0.25.
        float value = (delay - minDelay) / (maxDelay - minDelay);
        return Mathf.Clamp01(value);
    }

    /// <summary>
    /// Keeps a rolling window of the last 5 tap offsets. The suggestion slider shows their mean,
    /// and the saved delay is not changed.
    /// </summary>
    void OnPressPad(Pad pad) {
        float hitDelay = delay - pad.TimeToPerfect;
        if (lastDelays.Count >= 5) {
            lastDelays.RemoveAt(0);
        }
        lastDelays.Add(hitDelay);

        float average = lastDelays.Average();

        sugestionSlider.value = CalculateSliderValue(average);
    }

    public void RestoreDelayToDefault() {
        SetDelay(DefaultDeviceDelay);
    }

    public void SetDelay(float delay) {
        this.delay = delay;
        UpdateSlider();
        UserPreferences.SetFloat("calibration", this.delay);
        LevelController.Instance.RecalculateMusicDelay();
    }

    public void IncreaseDelay() {
        // Scaled by deltaTime because this is called every frame while held, so the rate is
        // increaseAmount per second.
        SetDelay(delay + increaseAmount * Time.deltaTime);
    }

    public void DecreaseDelay() {
        SetDelay(delay - increaseAmount * Time.deltaTime);
    }

    void UpdateSlider() {
        delay = Mathf.Clamp(delay, minDelay, maxDelay);
        slider.value = CalculateSliderValue(delay);
    }

    private void OnDestroy() {
        Instance = null;
    }
}
