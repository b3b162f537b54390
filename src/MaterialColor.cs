/*
 * Sets a color on this renderer's material each time the renderer is about to draw, using the main
 * color when propertyName is empty.
 */
using UnityEngine;

public class MaterialColor : MonoBehaviour {
	public string propertyName;
	public Color color;
	
	private void OnWillRenderObject () {
		var rend = GetComponent<Renderer>();
		if (rend != null) {
			if (string.IsNullOrEmpty(propertyName)) {
				rend.material.color = color;
			} else {
				rend.material.SetColor(propertyName, color);
			}
		}
	}
}
