/*
 * One input lane, index 0 to 3. A key press or pointer down forwards the lane index to PadsManager
 * unless LevelController has locked input, and the lane's Image highlights while touched.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TrackColumn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [Range(0, 3)]
    public int index;
    public KeyCode keyCode;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(keyCode))
        {
            Press();
        }
    }

    public void Press()
    {
        if (!LevelController.Instance.IsInputLocked)
        {
            PadsManager.Instance.OnPressColumn(index);
        }
    }

    /// <summary>
    /// A pointer press shows at 0.7 alpha. Key presses call Press without any highlight.
    /// </summary>
    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        var img = GetComponent<Image>();
        if (img != null)
        {
            img.color = img.color.WithAlpha(0.7f);
        }

        Press();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        var img = GetComponent<Image>();
        if (img != null)
        {
            img.color = img.color.WithAlpha(0f);
        }
    }
}
