/*
 * Shows a copy of a unit's model under modelAnchor. Initialize replaces any previous copy and
 * removes its colliders. It moves the copy to the GUI layer, resets its transform and starts idle
 * on real-time animation. Close destroys the copy.
 */
using UnityEngine;


public class UnitPanelModelPreviewer : MonoBehaviour
{
	[SerializeField]
	private GameObject modelAnchor;

	private GameObject m_Model;

	/// <summary>
	/// Non-looping states switch to ClampForever so they hold their last frame instead of ending.
	/// </summary>
	private static void AnimetionStateInit( Animation anim )
	{
		foreach( AnimationState anim_state in anim )
		{
			if( anim_state.wrapMode != WrapMode.Loop )
			{
				anim_state.wrapMode = WrapMode.ClampForever;
			}
		}
	}

	public void Initialize( UnitController uc )
	{
		// Called first so only one copy exists at a time.
		Close();

		GameObject obj = ModelTool.CopyModel( uc.gameObject );

		Collider[] col = obj.GetComponentsInChildren<Collider>();
		foreach( Collider item in col )
		{
			Object.Destroy( item );
		}

		// The anchor's rotation is reset, so any rotation left from a previous model is cleared.
		modelAnchor.transform.localRotation = Quaternion.identity;

		NGUITools.SetLayer( obj, LayerSettings.GUI );

		obj.transform.parent = modelAnchor.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;

		Animation[] animation = obj.GetComponentsInChildren<Animation>();
		foreach( Animation item in animation )
		{
			item.animatePhysics = false;
			AnimetionStateInit( item );

			// Each Animation gets a RealTimeAnimation. It cross-fades to idle with zero fade time
			// only if that Animation has the idle clip.
			item.gameObject.AddComponent<RealTimeAnimation>();
			if( item.GetClip( Util.ClipName( uc.normalMotion.idle ) ) != null )
			{
				item.CrossFade( Util.ClipName( uc.normalMotion.idle ), 0 );
			}
		}

		m_Model = obj;
	}

	public void Close()
	{
		if( m_Model != null )
		{
			Destroy( m_Model );
			m_Model = null;
		}
	}
}
