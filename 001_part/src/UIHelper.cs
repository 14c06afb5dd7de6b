/*
 * Reports whether a screen point, or the first touch, hits any UI element by raycasting through
 * each GraphicRaycaster in the scene, stopping at the first hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class UIHelper {
	public static bool ContainsTouch() {
		if (Input.touchCount == 0) {
			return false;
		}
		// Only the first touch is tested; others are ignored.
		var position = Input.touches[0].position;
		return ContainsTouch(position);
	}

	public static bool ContainsTouch(Vector3 position) {
		// Both lookups search the whole scene on every call.
		EventSystem eventSystem = Object.FindObjectOfType<EventSystem>();
		GraphicRaycaster[] raycasters = Object.FindObjectsOfType<GraphicRaycaster>();
		List<RaycastResult> results = new List<RaycastResult>();

		foreach (var raycaster in raycasters) {
			var data = new PointerEventData(eventSystem);
			data.position = position;
			raycaster.Raycast(data, results);
			if (results.Count != 0) {
				return true;
			}
		}
		return false;
	}
}
