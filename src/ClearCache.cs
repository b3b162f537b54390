/*
 * Clears the asset cache once caching is ready and waits for it to be ready again. It then fades
 * the label in over half a second and out over one second before loading the Splash scene.
 */
using UnityEngine;

public class ClearCache : MonoBehaviour {
	public UILabel m_Label;

	private int m_CachingStage;

	private void Update () {
		switch (m_CachingStage) {
		case 0 :
			if (Caching.enabled && Caching.ready == true) {
				m_CachingStage = 1;
				Caching.CleanCache ();
			}
			break;

		case 1:
			if (Caching.enabled && Caching.ready == true) {
				m_CachingStage = 2;
			}
			break;

		case 2:
			// Unscaled time keeps the fade running even when timeScale is 0.
			m_Label.alpha += Time.unscaledDeltaTime * 2.0f;
			m_Label.alpha = Mathf.Min( m_Label.alpha, 1.0f );
			if (m_Label.alpha == 1.0f) {
				m_CachingStage = 3;
			}
			break;

		case 3:
			m_Label.alpha -= Time.unscaledDeltaTime;
			m_Label.alpha = Mathf.Max( 0.0f, m_Label.alpha );
			if (m_Label.alpha == 0.0f) {
				m_CachingStage = 4;
				Application.LoadLevel ("Splash");
			}
			break;
		}
	}
}
