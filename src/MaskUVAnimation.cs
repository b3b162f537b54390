/*
 * Drives the mask UV offset, scale and tint shader properties on the NGUI draw call material that
 * renders this widget, in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaskUVAnimation : MonoBehaviour {
	public Vector2 offset;
	private Material target;
	public Vector2 scale = Vector2.one;
	public Color color = Color.white;
	public Vector2 baseOffset = Vector2.zero;
	public Vector2 baseScale = Vector2.one;

	private void LateUpdate () {
		// The material is found lazily and cached: it is the first draw call whose main texture
		// matches the widget material's texture.
		if (target == null) {
			var widget = GetComponent<UIWidget>();
			if (widget == null) {
				return;
			}
			var tex = widget.material.mainTexture;
			var panel = widget.panel;
			if (panel == null) {
				return;
			}
			for (int i = 0; i < panel.drawCalls.Count; i++) {
				var drawCall = panel.drawCalls[i];
				if (drawCall.dynamicMaterial.mainTexture == tex)
				{
					target = drawCall.dynamicMaterial;
					break;
				}
			}
		}
		// With no match, nothing is set and the search runs again next frame.
		if (target == null) {
			Debug.Log("non target");
			return;
		}
		// Offsets add to baseOffset and scales multiply baseScale; e.g. scale.x 2 with baseScale.x
		// 0.5 gives _ScaleX 1.
		target.SetFloat("_OffsetX", offset.x + baseOffset.x);
		target.SetFloat("_OffsetY", offset.y + baseOffset.y);
		target.SetFloat("_ScaleX", scale.x * baseScale.x);
		target.SetFloat("_ScaleY", scale.y * baseScale.y);
		target.SetColor("_Color", color);
	}
}
