/*
 * At Start, scales its object in proportion to how much wider the screen is than the canvas
 * reference resolution. The result is clamped and applied only to the chosen axes, and it is
 * computed once, so later screen changes are not followed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScaleAccordingToCanvas : MonoBehaviour
{
    [Header("Scale")]
    public float minScale = 0;
    public float maxScale = 2;
    public float scaleMultiplier = 1;

    [Header("Axis")]
    public bool applyOnX = true;
    public bool applyOnY = true;
    public bool applyOnZ = true;

    void Start() {
        UpdateScale();
    }

    public float CalculateScale() {
        var canvasSize = new Vector2(750, 1334);
        var scaler = GetComponentInParent<CanvasScaler>();

        if (scaler != null) {
            canvasSize = scaler.referenceResolution;
        }

        var aspect = Screen.width / (float) Screen.height;

        var fittedWidth = canvasSize.y * aspect;
        var referenceWidth = canvasSize.x;
        
        // For a 1125x2436 screen, aspect ≈ 0.462 and fitted width ≈ 1334 × 0.462 ≈ 616, so the
        // factor is 616 / 750 ≈ 0.82.
        var scaleFactor = fittedWidth / referenceWidth;
        var proportionalScale = scaleFactor * scaleMultiplier;
        
        return Mathf.Clamp(proportionalScale, minScale, maxScale);
    }

    void UpdateScale() {
        var scale = CalculateScale();
        var localScale = new Vector3(
            applyOnX ? scale: 1,
            applyOnY ? scale: 1,
            applyOnZ ? scale: 1
        );

        transform.localScale = localScale;
    }
}
