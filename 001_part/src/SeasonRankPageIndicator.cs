/*
 * Page dot that takes the enabled color when its page is the controller's current page and, when
 * pressed, asks SeasonRankController to switch to that page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SeasonRankPageIndicator : MonoBehaviour, IPointerDownHandler
{
    private Image image;

    public int page;

    public Color disabledColor = Color.gray;
    public Color enabledColor = Color.red;

    /// <summary>
    /// Reads the static Instance, so a SeasonRankController must exist.
    /// </summary>
    public bool isEnabled => SeasonRankController.Instance.Page == page;

    private void Start()
    {
        image = GetComponentInChildren<Image>();

        UpdateContent();
    }

    public void UpdateContent()
    {
        image.color = isEnabled ? enabledColor : disabledColor;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        SeasonRankController.Instance.SetCurrentPage(page);
    }
}
