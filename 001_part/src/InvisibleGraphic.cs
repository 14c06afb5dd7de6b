/*
 * Draws an empty mesh and skips material and vertex rebuilds, leaving an invisible Graphic.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvisibleGraphic : Graphic {
	public override void SetMaterialDirty() { }
	public override void SetVerticesDirty() { }

	protected override void OnPopulateMesh(VertexHelper vh) {
		vh.Clear();
	}
}
