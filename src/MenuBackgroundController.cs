/*
 * Switches the menu's 3D background between a normal model, loaded by ID from an asset bundle, and
 * a barrack model that is loaded once at Start. Each swap is hidden behind a black mask whose
 * alpha Update moves at 2 per second: up while a change is pending and down once it is done.
 * Callers set targets through NextBackground, NextNormalType and NextBarrackType, and Update
 * compares target and current state every frame. SetScroll stores the scroll value and maximum so
 * that a newly shown model starts at the same place. The filter-effect calls hold the mask at a
 * partial alpha.
 */
using UnityEngine;

public class MenuBackgroundController : MonoBehaviour {
	#region MODELTYPE enum
	enum MODELTYPE
	{
		NORMAL,
		BARRACK,
	}
	#endregion	//MODELTYPE

	/// <summary>NextBarrackType に渡すバラック背景の番号</summary>
	public static class BarrackType
	{
		/// <summary>
		/// Models whose fade switch is on take this number as their scroll position instead of the
		/// stored scroll value.
		/// </summary>
		public const int BARRACK_MAIN = 0;
		public const int Personal = 1;
		public const int GOLD_GATE = 2;
	}

		/// <summary>
		/// Target is what callers asked for and current is what is shown; Update swaps models while
		/// the two differ.
		/// </summary>
		MODELTYPE m_TargetModelType = MODELTYPE.NORMAL;
		MODELTYPE m_CurrentModelType = MODELTYPE.NORMAL;
		int m_TargetModelBarrackID = 0;
		int m_CurrentModelBarrackID = 0;
	/// <summary>
	/// m_NextID is -1 when no normal background load is pending; m_CurrentID is the ID last
	/// delivered by a load, and -1 before any load.
	/// </summary>
	int m_NextID = -1;
	int m_CurrentID = -1;
	/// <summary>
	/// Set by the load callback and cleared by Update once the instantiated model has replaced
	/// m_CurrentModel.
	/// </summary>
	GameObject m_NextPrefab = null;
	MenuBackgroundRoot m_CurrentModel = null;
	[SerializeField] Camera m_Camera = null;
	[SerializeField] MeshRenderer m_MeshRenderer = null;

	[SerializeField] GameObject m_Blank = null;
	MenuBackgroundRoot m_BarrackModel = null;
	/// <summary>
	/// The model that receives scroll and offset calls, either m_CurrentModel or m_BarrackModel.
	/// </summary>
	MenuBackgroundRoot m_Model = null;

	/// <summary>
	/// Mask alpha, where 1 covers everything; it starts at 1 so the first frames are hidden.
	/// </summary>
	float m_MaskLevel = 1.0f;

	/// <summary>
	/// Last values passed to SetScroll, reapplied to a model as soon as it is shown.
	/// </summary>
	float m_V;
	int m_Max;

	enum State
	{
		None,
		FadeIn,
		FadeOut,
	}

	State _State;
	/// <summary>
	/// Upper alpha limit while the filter effect is in the FadeOut state.
	/// </summary>
	readonly float _LockFadeAlpha = 0.25f;

	// 背景参照
	public MenuBackgroundRoot CurrentBackground {
		get {
			return m_CurrentModel;
		}
	}
	public MenuBackgroundRoot BarrackBackground {
		get {
			return m_BarrackModel;
		}
	}

	// Use this for initialization
	void Start () {
		// Blank placeholder so there is a model to show and scroll before any real background has
		// loaded.
		GameObject blankModel = Util.Instantiate(m_Blank, transform);
		MenuBackgroundTest mmt = blankModel.GetComponent<MenuBackgroundTest>();
		if(mmt != null)
		{
			// MenuBackgroundTest calls SetScroll every frame from its own fields, so it is turned
			// off here to leave scrolling to this controller.
			mmt.enabled = false;
		}
		
		m_CurrentModel = blankModel.GetComponent<MenuBackgroundRoot>();
		m_Model = m_CurrentModel;
		
		m_MeshRenderer.material.color = new Color(0.0f, 0.0f, 0.0f, m_MaskLevel);
		
		{
			// Until this callback runs, m_BarrackModel is null, and a barrack target only keeps
			// the mask raised. After the callback, the model stays inactive until a barrack target
			// is set.
			AssetBundleController.instance.LoadAsset(ResourceNames.WorldBackground(999999), false, (o)=>{
				GameObject go = o as GameObject;
				GameObject goModel = Util.Instantiate(go, transform);
				
				MenuBackgroundTest mmt2 = goModel.GetComponent<MenuBackgroundTest>();
				if(mmt2 != null)
				{
					mmt2.enabled = false;
				}
				
				m_BarrackModel = goModel.GetComponent<MenuBackgroundRoot>();
				m_BarrackModel.gameObject.SetActive(false);

				return null;
			},null);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(m_CurrentModelType == MODELTYPE.NORMAL)
		{
			// The mask falls only when no load is pending, no prefab is waiting and the target is
			// still normal. Otherwise it rises, and the swap happens on the first frame its data
			// is ready, not when the mask reaches 1.
			if(m_NextID == -1 && m_NextPrefab == null && m_TargetModelType == MODELTYPE.NORMAL)
			{
				m_MaskLevel = Mathf.Max(0.0f, m_MaskLevel - Time.deltaTime * 2.0f);
			}
			else
			{
				m_MaskLevel = Mathf.Min(m_MaskLevel + Time.deltaTime * 2.0f, 1.0f);
				
				switch(m_TargetModelType)
				{
				case MODELTYPE.NORMAL:
				{
					if(m_NextPrefab != null)
					{
						if(m_CurrentModel != null)
						{
							GameObject.Destroy(m_CurrentModel.gameObject);
							// Frees assets that no object references any longer.
							Resources.UnloadUnusedAssets();
						}
						if(m_BarrackModel != null)
						{
							m_BarrackModel.gameObject.SetActive(false);
						}
						
						GameObject goModel = Util.Instantiate(m_NextPrefab, transform);
						
						MenuBackgroundTest mmt = goModel.GetComponent<MenuBackgroundTest>();
						if(mmt != null)
						{
							mmt.enabled = false;
						}
						
						m_CurrentModel = goModel.GetComponent<MenuBackgroundRoot>();
						// For a normal target this is 0, set by NextNormalType.
						m_CurrentModelBarrackID = m_TargetModelBarrackID;
						m_NextPrefab = null;
						
						m_Model = m_CurrentModel;
						// A model with the fade switch scrolls to the barrack ID instead of m_V.
						if(m_Model.GetFadeSwitch())
						{
							m_Model.SetScroll(m_CurrentModelBarrackID, m_Max, true);
						}
						else
						{
							m_Model.SetScroll(m_V, m_Max, true);
						}
					}
				}
				break;
				
				case MODELTYPE.BARRACK:
				{
					// If the barrack model is not loaded yet, nothing changes and this case is
					// retried every frame with the mask kept rising.
					if(m_BarrackModel != null)
					{
						
					{
							if(m_CurrentModel != null)
							{
								m_CurrentModel.gameObject.SetActive(false);
							}
						
						m_BarrackModel.gameObject.SetActive(true);
						
						// Calls ReInit on every component under the model that defines it, so a
						// reshown model can reset itself; components without it are skipped.
						m_BarrackModel.gameObject.BroadcastMessage("ReInit", SendMessageOptions.DontRequireReceiver);
						
						m_CurrentModelType = m_TargetModelType;
						m_CurrentModelBarrackID = m_TargetModelBarrackID;
						
						m_Model = m_BarrackModel;
						if(m_Model.GetFadeSwitch())
						{
							m_Model.SetScroll(m_CurrentModelBarrackID, m_Max, true);
						}
						else
						{
							m_Model.SetScroll(m_V, m_Max, true);
						}
					}
				}
				}
				break;
				
				default:
				break;
				}
			}
		}
		else
		{
			// In barrack mode a different sub-ID also counts as a change, so moving between
			// barrack types raises the mask and reapplies the scroll.
			if(m_CurrentModelType == m_TargetModelType && m_CurrentModelBarrackID == m_TargetModelBarrackID)
			{
				m_MaskLevel = Mathf.Max(0.0f, m_MaskLevel - Time.deltaTime * 2.0f);
			}
			else
			{
				m_MaskLevel = Mathf.Min(m_MaskLevel + Time.deltaTime * 2.0f, 1.0f);
				
				switch(m_TargetModelType)
				{
				case MODELTYPE.NORMAL:
				{
					// Returning to normal reshows the existing model. A pending m_NextPrefab is
					// instantiated on a later frame by the normal branch.
					if(m_CurrentModel != null)
					{
						m_CurrentModel.gameObject.SetActive(true);
						m_CurrentModel.gameObject.BroadcastMessage("ReInit", SendMessageOptions.DontRequireReceiver);
					}
					if(m_BarrackModel != null)
					{
						m_BarrackModel.gameObject.SetActive(false);
					}
					m_Model = m_CurrentModel;
				}
				break;
				
				case MODELTYPE.BARRACK:
				{
					if(m_CurrentModel != null)
					{
						m_CurrentModel.gameObject.SetActive(false);
					}
					if(m_BarrackModel != null)
					{
						m_BarrackModel.gameObject.SetActive(true);
						m_BarrackModel.gameObject.BroadcastMessage("ReInit", SendMessageOptions.DontRequireReceiver);
					}
					m_Model = m_BarrackModel;
				}
				break;
				}
				
				m_CurrentModelType = m_TargetModelType;
				m_CurrentModelBarrackID = m_TargetModelBarrackID;
				
				if(m_Model != null)
				{
					if(m_Model.GetFadeSwitch())
					{
						m_Model.SetScroll(m_CurrentModelBarrackID, m_Max, true);
					}
					else
					{
						m_Model.SetScroll(m_V, m_Max, true);
					}
				}
			}
		}
		
		if(m_MeshRenderer.material.color.a != m_MaskLevel)
		{
			SetMeshColor(m_MaskLevel);
		}
	}

	private void SetMeshColor(float alpha)
	{
	    // In FadeIn the state goes back to None once alpha reaches 0. In FadeOut alpha is capped
	    // at 0.25, so the mask can rise only that far while the filter effect is on.
	    if (_State == State.FadeIn)
	    {
	        if (alpha <= 0)
	        {
	            _State = State.None;
	        }
	    }
	    else if (_State == State.FadeOut)
	    {
	        alpha = alpha <= _LockFadeAlpha ? alpha : _LockFadeAlpha;
	    }

	    m_MeshRenderer.material.color = new Color(0.0f, 0.0f, 0.0f, alpha);
        // The camera is enabled only while alpha is above 0.
        m_Camera.enabled = 0 < alpha;
	}

	/// <summary>
	/// When the loaded ID is no longer the requested one, the result is dropped and the newest ID
	/// is loaded instead. For example, NextBackground(3) and then NextBackground(5) before 3
	/// arrives: the callback for 3 sees m_NextID = 5 and calls Load(5).
	/// </summary>
	void Load(int id)
	{
		AssetBundleController.instance.LoadAsset(ResourceNames.WorldBackground(id), false, (o)=>{

			GameObject go = o as GameObject;
			
			if(m_NextID == id)
			{
				m_NextID = -1;
				m_CurrentID = id;
				m_NextPrefab = go;
			
			}
			else
			{
				if(m_NextID != -1)
				{
					Load(m_NextID);
				}
			}
			
			return null;
		},null);
	}
	
	public void NextBackground(int id)
	{
		// With nothing pending, a request for the ID already loaded is ignored. While a load is
		// running, only m_NextID is replaced and the running callback starts the follow-up load.
		if(m_NextID == -1)
		{
			if(m_CurrentID != id)
			{
				m_NextID = id;
				m_NextPrefab = null;
				Load(id);
			}
		}
		else
		{
			m_NextID = id;
		}
	}

	public void BackgroundFilterEffectStart()
	{
		// Setting m_NextID to the current ID makes the normal branch of Update raise the mask from
		// 0, capped at 0.25 by SetMeshColor, instead of lowering it. The barrack branch ignores
		// m_NextID.
		_State = State.FadeOut;
	    m_MaskLevel = 0.0f;
		m_NextID = m_CurrentID;
	}
	
	public void BackgroundFilterEffectEnd()
	{
		// Starts at 0.25 and clears the pending ID so the mask falls to 0, where SetMeshColor
		// returns the state to None.
		_State = State.FadeIn;
        m_MaskLevel = _LockFadeAlpha;
		m_NextID = -1;
	}
	
	public void NextNormalType()
	{
		m_TargetModelType = MODELTYPE.NORMAL;
		m_TargetModelBarrackID = 0;
	}
	
	public void NextBarrackType(int subID)
	{
		m_TargetModelType = MODELTYPE.BARRACK;
		m_TargetModelBarrackID = subID;
	}

	public void SetScroll(float v, int max)
	{
		// The values are stored even when no model is active, so the next model shown uses them.
		if(m_Model != null)
		{
			if(m_Model.GetFadeSwitch())
			{
				m_Model.SetScroll(m_CurrentModelBarrackID, max, true);
			}
			else
			{
				m_Model.SetScroll(v, max, true);
			}
		}
		m_V = v;
		m_Max = max;
	}
	
	public void SetOffset(Vector2 ofs)
	{
		if(m_Model != null)
		{
			m_Model.SetOffset(ofs);
		}
	}
	
	public Camera GetModelCamera()
	{
		// m_Model is null only before Start has set the blank model.
		if(m_Model != null)
		{
			return m_Model.SourceCamera;
		}
		return null;
	}
}
