/*
 * Drags move its RectTransform vertically by the pointer's vertical delta, and horizontal movement
 * is ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollView : MonoBehaviour, IDragHandler
{
	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		RectTransform rectTransform = transform as RectTransform;
		rectTransform.anchoredPosition += Vector2.up * eventData.delta.y;
	}
}
