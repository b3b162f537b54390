/*
 * A reward dialog loaded from a Resources prefab. The static _Instance holds its object, and the
 * instance property creates one when none exists. Callers call Open, then give either a flat
 * Reward array or request-grouped work, optionally set a close callback, and call SetContents. A
 * coroutine then spawns one RewardContent per reward. The get-reward button either messages the
 * callback target and removes the dialog at the end of the frame, or removes it at once.
 */
using System.Collections;
using UnityEngine;

public class RewardDialog : MonoBehaviour
{
	/// <summary>
	/// Set by CreateInstance; cleared by ReleaseInstance and DeleteDialog.
	/// </summary>
	private static GameObject _Instance;

	[SerializeField]
	private GameObject m_Pivot = null;

	//------------------------------

	[SerializeField]
	private UILabel _TitleLabel;

	[SerializeField]
	private GameObject _ContentParent;

	[SerializeField]
	private GameObject _ContentPrefab;

	[SerializeField]
	private Reward[] _Reward;

	[SerializeField]
	private RewardDataTroopsWork[] _RewardWork;

	/// <summary>
	/// A notice shown only while auto tap is on.
	/// </summary>
	public GameObject _Elea_AutoTapOFF;

	//------------------------------

	private GameObject _TargetObject;
	/// <summary>
	/// Name of the method sent to _TargetObject on close. Open resets it to empty, so
	/// SetCloseThread must come after Open.
	/// </summary>
	private string _ThreadName;

	[SerializeField]
	private GameObject _BackScreenObject;	// 終了後に切る場合（不要で切っちゃうと地味に重い）

	//------------------------------

	private static string PrefabName = "Prefabs/RewardDialog";

	//------------------------------

	private void Start()
	{
	}

	private void Update()
	{
	}

	//------------------------------

	public static RewardDialog CreateInstance(string prefabName)
	{
		// Each call makes a new object and overwrites _Instance, and any earlier object is not
		// destroyed here.
		_Instance = (GameObject)Instantiate(Resources.Load(prefabName));
		return _Instance.GetComponent<RewardDialog>();
	}

	public static RewardDialog instance
	{
		get
		{
			if (_Instance != null)
			{
				return _Instance.GetComponent<RewardDialog>();
			}
			else
			{
				return CreateInstance(PrefabName);
			}
		}
	}

	private static void ReleaseInstance()
	{
		if (_Instance != null)
		{
			Destroy(_Instance);
			_Instance = null;
		}
	}

	public static GameObject IsInstance()
	{
		return _Instance;
	}

	/// <summary>
	/// Clears the static first, so the next access to instance builds a new dialog.
	/// </summary>
	public void DeleteDialog()
	{
		_Instance = null;
		Destroy(this.gameObject);
	}

	//------------------------------

	public void Open(string title)
	{
		// Starts 1000 units to the right and springs to the origin at strength 20.
		m_Pivot.transform.localPosition = new Vector3(1000,0,0);

		SpringPosition.Begin(m_Pivot, Vector3.zero, 20);

		_TitleLabel.text = title;
		_ThreadName = string.Empty;

		_Elea_AutoTapOFF.SetActive(false);
		if (AutoTapSwitch.Instance != null && AutoTapSwitch.Instance.GetAutoTapUse())
		{
			_Elea_AutoTapOFF.SetActive(true);
		}
	}

	public void SetRewardData(Reward[] reward)
	{
		// The two setters exclude each other: each one nulls the other's data.
		_Reward = reward;
		_RewardWork = null;
	}

	public void SetRewardData(RewardDataTroopsWork[] reward)
	{
		_Reward = null;
		_RewardWork = reward;
	}

	public void SetCloseThread(GameObject target, string thread)
	{
		_TargetObject = target;
		_ThreadName = thread;
	}

	public void SetContents(bool autoReposition = false)
	{
		StartCoroutine(SetContent_Coroutine(autoReposition));
	}

	public void Reposition()
	{
		if (_ContentParent.GetComponent<UIGrid>() != null)
		{
			_ContentParent.GetComponent<UIGrid>().Reposition();
		}
	}

	public void UIGridOFF()
	{
		if (_ContentParent.GetComponent<UIGrid>() != null)
		{
			_ContentParent.GetComponent<UIGrid>().enabled = false;
		}
	}

	public void SetBackScreen( bool active )
	{
		if (_BackScreenObject != null)
		{
			_BackScreenObject.SetActive (active);
		}
	}

	//------------------------------

	private IEnumerator SetContent_Coroutine(bool autoReposition)
	{
		// Flat mode spawns one item per frame and repositions the grid after each one. If the
		// prefab lacks RewardContent, it destroys the copy and stops.
		if (_Reward != null)
		{
			Debug.Log("Reward");

			// 開始ループ
			foreach (Reward reward in _Reward)
			{
				GameObject contentObject = Instantiate(_ContentPrefab);
				if (contentObject.GetComponent<RewardContent>() == null)
				{
					Destroy(contentObject);
					yield break;
				}
				contentObject.transform.parent = _ContentParent.transform;

				RewardContent content = contentObject.GetComponent<RewardContent>();
				content.Set_Reward(reward);
				RewardDialog.instance.Reposition();

				yield return new WaitForEndOfFrame();
			}

		}else if (_RewardWork != null)
		{
			Debug.Log("RewardWork");

			// The first item of each group gets its title and moves ypos by _TitleEnableSize; the
			// other items move it by _TitleDisableSize. The very first item is reset to 0. With
			// sizes 60 and 40 and two groups of two items, the positions are 0, -40, -100 and
			// -140.
			int ypos = 0;
			bool isListFirst = true;

			// 開始ループ
			foreach (RewardDataTroopsWork work in _RewardWork)
			{
				string workname = work.requestname;
				Debug.Log("Reward:workname=" + workname);

				bool isFirst = true;

				foreach (Reward reward in work.reward)
				{
					GameObject contentObject = Instantiate(_ContentPrefab);
					if (contentObject.GetComponent<RewardContent>() == null)
					{
						Destroy(contentObject);
						yield break;
					}
					contentObject.transform.parent = _ContentParent.transform;

					RewardContent content = contentObject.GetComponent<RewardContent>();
					if (isFirst)
					{
						content.Set_Reward(reward, workname);
						ypos -= content._TitleEnableSize;
						isFirst = false;
					}
					else
					{
						content.Set_Reward(reward);						
						ypos -= content._TitleDisableSize;
					}

					if( isListFirst ){
						ypos = 0;
						isListFirst = false;
					}

					content.transform.localPosition = new Vector3(0,ypos,0);
				}

				// After each group, the grid either repositions or is turned off, so the positions
				// set above are kept.
				if (autoReposition)
				{
					RewardDialog.instance.Reposition();
				}
				else
				{
					RewardDialog.instance.UIGridOFF();
				}
			}
		}

		yield return null;
	}

	//------------------------------

	public void OnButton_GetReward()
	{
		// With a callback, the dialog sends the message and then deletes itself after the frame
		// ends; without one, it deletes itself at once.
		if (string.IsNullOrEmpty(_ThreadName) == false)
		{
			if (_TargetObject != null)
			{
				_TargetObject.SendMessage(_ThreadName, this.gameObject);
			}

			// 消去処理以外がスレッドで動く可能性を考えて少し遅延させる
			StartCoroutine(DeleteCoroutine());
		}
		else
		{
			// スレッドができないので普通に消す
			DeleteDialog();
		}
	}

	/// <summary>
	/// Hides the notice, then turns off auto tap in the saved options and resets the switch, but
	/// only if the switch exists.
	/// </summary>
	public void OnButton_AutoTapOff(){
		_Elea_AutoTapOFF.SetActive(false);
		if (AutoTapSwitch.Instance != null)
		{
			GameOptionManager.GetGameOption()._AutoTapUse = false;
			GameOptionManager.instance.SaveData();
			AutoTapSwitch.Instance.SetAutoTapInit(false, 2);
		}
	}

	//------------------------------

	private IEnumerator DeleteCoroutine()
	{
		yield return new WaitForEndOfFrame();

		DeleteDialog();

		yield return null;
	}
}
