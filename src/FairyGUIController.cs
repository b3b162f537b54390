/*
 * Keeps a fairy model following the map cursor and drawn in the same NGUI render queue as a
 * sprite. Each Update hides the fairy while the sprite is inactive in the hierarchy. It copies the
 * render queue of the panel draw call that uses the sprite's material onto the body and star
 * materials. It then eases the fairy toward the cursor node of the current stage graph with a
 * small wobble.
 */
using UnityEngine;

public class FairyGUIController : MonoBehaviour
{
	#region SerializeField
	[SerializeField] private AdvanceMapView m_AdvanceMapView = null;
	[SerializeField] private UISprite       m_InjectionSprite = null;
	[SerializeField] private Renderer       m_Body = null;
	[SerializeField] private Renderer       m_Star = null;
	[SerializeField] private GameObject     m_Fairy = null;
	#endregion

	#region private member variable
	private int m_RenderQueue;
	#endregion

	#region MonoBehaviour Method
	private void Update()
	{	
		if( !m_InjectionSprite.gameObject.activeInHierarchy ) {
			m_Fairy.SetActive( false );
			return;
		}
		m_Fairy.SetActive( true );	

		// RenderQueueの取得
		int  renderqueue = 0;
		UIPanel panel = m_InjectionSprite.panel;
		if( panel != null ) {
			for( int i=0; i<panel.drawCalls.Count; ++i ) {
				if( panel.drawCalls[i] != null && panel.drawCalls[i].baseMaterial == m_InjectionSprite.material ) {
					renderqueue = panel.drawCalls[i].renderQueue;
					break;
				}
			}
		}
		
		// RenderQueueの設定
		if( m_RenderQueue != renderqueue ) {
			// New material copies are made only when the queue changes. Since m_RenderQueue starts
			// at 0, nothing is touched until a matching draw call with a non-zero queue is found.
			Material  mat = new Material( m_Body.material );
			mat.renderQueue = renderqueue;
			m_Body.material = mat;
			
			mat = new Material( m_Star.material );
			mat.renderQueue = renderqueue;
			m_Star.material = mat;
			
			m_RenderQueue = renderqueue;
		}

		// 位置の取得
		float deltaTime = Mathf.Min( Time.deltaTime, 0.1f );
		// Real time since startup drives the wobble, so it ignores the time scale.
		float time = Time.realtimeSinceStartup;
	
		Vector3 targetpos;
		const float SPEED_MAX = 16f;
		float       scale = 1f;

		var curGraph = m_AdvanceMapView.CurrentStageGraphRoot();
		if( curGraph != null && curGraph.CursorNode() != null ) {
			transform.localScale = curGraph.transform.localScale;
			scale = curGraph.transform.localScale.x;

			targetpos = curGraph.CursorNode().transform.position; 
		} else {
			transform.localScale = Vector3.one;

			// Without a graph or cursor node, the fairy heads for a fixed point at scale 1.
			targetpos = new Vector3( 2f, 0f, 0f );
		}
		targetpos.z = transform.position.z;
		
		// The offset circles around (-0.1, 0.1) with amplitude 0.05, with y moving at twice the
		// speed of x. It is multiplied by the graph's x scale.
		Vector3 adjustpos = new Vector3( Mathf.Sin( time ) * 0.05f - 0.1f, Mathf.Sin( time + time ) * 0.05f + 0.1f, 0f );
		targetpos += adjustpos * scale;
		
		// The step is capped both by 16 units per second over the remaining distance and by 3
		// times deltaTime, with deltaTime itself capped at 0.1. For example, deltaTime 0.016 at
		// distance 2 gives min(0.128, 0.048), so the fairy moves 0.048 of the gap this frame.
		float lerp = Mathf.Min( 1f, SPEED_MAX * deltaTime / Vector3.Distance( transform.position, targetpos ) );
		lerp = Mathf.Min( lerp, 3f * deltaTime );
		
		transform.position = Vector3.Lerp( transform.position, targetpos, lerp );
	}
	#endregion
}
