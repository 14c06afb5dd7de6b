/*
 * Repeats the calibration slider's increase or decrease on every frame while the pointer is held
 * on this element, so the delay changes smoothly. Releasing the pointer ends the hold, and a
 * paused level also ends it until the next press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CalibrationSliderButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    bool isDown;

    public bool increase = true;

    void Update() {
        if (!isDown) {
            return;
        }
        if (LevelController.Instance.IsPaused) {
            isDown = false;
            return;
        }
        if (increase) {
            CalibrationSlider.Instance.IncreaseDelay();
        }
        else {
            CalibrationSlider.Instance.DecreaseDelay();
        }
    }

    
    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
    }
}
