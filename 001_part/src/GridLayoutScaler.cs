/*
 * Scales a GridLayoutGroup's cell size, and one descendant under each child, by the canvas width
 * over the CanvasScaler reference width. Awake keeps the original cell size so repeated
 * UpdateScales calls scale from it instead of compounding.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class GridLayoutScaler : MonoBehaviour {
	private GridLayoutGroup grid;
	private CanvasScaler canvasScaler;
	public int childLevel;
	private Vector2 cellSize;
	public float scaleUpMultiplier = 0.95f;
	public float scaleDownMultiplier = 1.05f;
	public bool scalesOnStart = true;

	public GridLayoutGroup GridLayoutGroup => grid;

	private void Awake() {
		canvasScaler = GetComponentInParent<CanvasScaler>();
		grid = GetComponent<GridLayoutGroup>();
		cellSize = grid.cellSize;
	}

	private void Start() {
		if (scalesOnStart) {
			UpdateScales();
		}
	}

	public void UpdateScales() {
		float scale = (canvasScaler.transform as RectTransform).sizeDelta.x / canvasScaler.referenceResolution.x;

		Vector2 cellSize = this.cellSize * scale;
		grid.cellSize = cellSize;

		// Damps the change for children: scale 1.2 with scaleUpMultiplier 0.95 gives 1.19, scale
		// 0.8 with scaleDownMultiplier 1.05 gives 0.79.
		float childScale = 1 + (scale - 1) * (scale >= 1 ? scaleUpMultiplier : scaleDownMultiplier);

		for (int i = 0; i < transform.childCount; i++) {
			SetChildScale(transform.GetChild(i), childScale);
		}
	}

	private void SetChildScale(Transform child, float scale) {
		Transform at = child;
		// Follows the first child childLevel times, so every child needs at least that depth.
		for (int i = 0; i < childLevel; i++) {
			at = at.GetChild(0);
		}
		at.localScale = Vector3.one * scale;
	}
}
