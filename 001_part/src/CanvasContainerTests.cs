/*
 * Insets its RectTransform by the notch and home-indicator heights read from CanvasContainer,
 * shows both values in labels, and lets AddTop and AddBottom change them at run time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CanvasContainerTests : MonoBehaviour
{
    float topOffset;
    float bottomOffset;

    public TextMeshProUGUI topLabel;
    public TextMeshProUGUI bottomLabel;

    void Start()
    {
        topOffset = CanvasContainer.NotchHeight;
        bottomOffset = CanvasContainer.HomeIndicatorHeight;
    }

    void Update()
    {
        RectTransform t = transform as RectTransform;
        // Applied every frame, so a change from AddTop or AddBottom shows on the next Update;
        // offsetMax (0, -top) pulls the top edge down and offsetMin (0, bottom) lifts the bottom
        // edge.
        t.offsetMax = Vector3.down * topOffset;
        t.offsetMin = Vector3.up * bottomOffset;

        topLabel.text = "TOP: " + topOffset;
        bottomLabel.text = "BOTTOM: " + bottomOffset;
    }

    public void AddTop(int delta)
    {
        topOffset += delta;
    }

    public void AddBottom(int delta)
    {
        bottomOffset += delta;
    }
}
