/*
 * Drives a unit preview scene where the main camera orbits a pivot under one-finger drags and
 * zooms under two-finger drags, while checkboxes and buttons pick the unit and its avatar parts.
 * Start builds the avatar checkboxes and asks UnitDatabase to load. Its callback, UpdateUnitDB,
 * adds a button for each loadable unit, selects the stored unit and sets init. Every change only
 * raises dirty, and once init is set, Update rebuilds the model through UnitFactory at most once
 * per frame. The selected id and the avatar are static, so they persist across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitPreviewController : MonoBehaviour
{
	/// <summary>
	/// Pivot the camera orbits and looks at; every camera placement below adds the orbit offset to
	/// it.
	/// </summary>
	public Vector3 cameraAt;
	[SerializeField]
	private UITable avatarTable;
	[SerializeField]
	private GameObject avatarCheckbox;
	[SerializeField]
	private UITable unitTable;
	[SerializeField]
	private GameObject unitButton;
	[SerializeField]
	private GameObject stageButton;
	[SerializeField]
	private GameObject skillButton;
	[SerializeField]
	private GameObject defaultButton;
	[SerializeField]
	private GameObject motionButton;
	[SerializeField]
	private UIPopupList motionList;
	[SerializeField]
	private Camera fieldCamera;
	[SerializeField]
	private GameObject mainPanel;
	[SerializeField]
	private Transform frontPanel;
	[SerializeField]
	private GameObject skillCutinPrefab;
	[SerializeField]
	private GameObject map;

	/// <summary>
	/// Static, so the choice outlives this component; the avatar property reads it when it rebuilds
	/// the default outfit.
	/// </summary>
	public static int selectedUnit = 100000;
	public static UnitPreviewController instance { get; private set; }
	private List<AvatarCheckbox> checkboxList = new List<AvatarCheckbox>();
	private List<AnimationClip> animationClip = new List<AnimationClip>();
	private static Avatar _avatar;
	/// <summary>
	/// Built lazily from the default-avatar row for selectedUnit, and only while _avatar is null,
	/// so changing units keeps the current outfit until OnDefaultButtonClicked clears it; with no
	/// row found the avatar stays empty.
	/// </summary>
	public static Avatar avatar
	{
		get
		{
			if (_avatar == null)
			{
				_avatar = new Avatar();
				MstDefaultAvatar.Param defaultAvatar = MstDefaultAvatar.instance.Search(selectedUnit);
				if (defaultAvatar != null)
				{
					_avatar.Add(defaultAvatar.head, 1, AvatarType.Head);
					_avatar.Add(defaultAvatar.upper, 1, AvatarType.Upper);
					_avatar.Add(defaultAvatar.downer, 1, AvatarType.Downer);
					// The Whole slot is filled from the row's upper value, not from a field of its
					// own.
					_avatar.Add(defaultAvatar.upper, 1, AvatarType.Whole);
				}
			}
			return _avatar;
		}
	}

	private float rotX;
	private float rotY;
	/// <summary>
	/// Orbit distance from cameraAt, kept between 2 and 10 by the two-finger zoom.
	/// </summary>
	private float length = 5f;
	private GameObject unit;
	private GameObject unitShadow;

	private void OnEnable()
	{
		instance = this;
		FingerGestures.OnTwoFingerDragMove += FingerGestures_OnTwoFingerDragMove;
	}

	private void OnDisable()
	{
		FingerGestures.OnTwoFingerDragMove -= FingerGestures_OnTwoFingerDragMove;
	}

	/// <summary>
	/// NGUI delivers drags that hit no widget here because Start sets UICamera.fallThrough to this
	/// object; input is ignored while the main panel is inactive.
	/// </summary>
	private void OnDrag(Vector2 delta)
	{
		if (!mainPanel.gameObject.activeSelf)
		{
			return;
		}

		rotX += delta.y * 0.25f;
		// Pitch moves 0.25 degrees per pixel and stops at plus or minus 80, so the camera never
		// looks straight down or up at the pivot; yaw moves 0.5 degrees per pixel and is
		// unbounded.
		rotX = Mathf.Clamp(rotX, -80f, 80f);
		rotY += delta.x * 0.5f;
		// The offset is (0,0,length) turned by pitch and yaw: with both at 0, length 5 and
		// cameraAt (0,1,0), the camera sits at (0,1,5) looking along -z.
		Camera.main.transform.position = cameraAt + Quaternion.Euler(rotX, rotY, 0f) * new Vector3(0f, 0f, length);
		Camera.main.transform.rotation = Quaternion.LookRotation(cameraAt - Camera.main.transform.position);
	}

	void FingerGestures_OnTwoFingerDragMove(Vector2 fingerPos, Vector2 delta)
	{
		if (!mainPanel.gameObject.activeSelf)
		{
			return;
		}

		// A 100-pixel vertical drag changes the distance by 1 unit, and the camera is then
		// re-placed on the same orbit.
		length += delta.y * 0.01f;
		length = Mathf.Clamp(length, 2f, 10f);
		Camera.main.transform.position = cameraAt + Quaternion.Euler(rotX, rotY, 0f) * new Vector3(0f, 0f, length);
		Camera.main.transform.rotation = Quaternion.LookRotation(cameraAt - Camera.main.transform.position);
	}

	private void Start()
	{
		UICamera.fallThrough = this.gameObject;
		Camera.main.transform.position = cameraAt + Quaternion.Euler(rotX, rotY, 0f) * new Vector3(0f, 0f, length);
		Camera.main.transform.rotation = Quaternion.LookRotation(cameraAt - Camera.main.transform.position);

		// The loop variable hides the static avatar property, so the property is reached through
		// the class name.
		foreach (var avatar in MstAvatar.instance.list)
		{
			var go = Util.Instantiate(avatarCheckbox, avatarTable.transform);
			var checkbox = go.GetComponent<AvatarCheckbox>();
			checkbox.Initialize(avatar, UnitPreviewController.avatar.Contains(avatar));
			checkboxList.Add(checkbox);
		}

		// UpdateUnitDB runs as the callback, and init stays false until it finishes, so Update
		// builds no unit before the database is ready.
		UnitDatabase.Initialize(UpdateUnitDB);
		SceneFade.instance.StartSceneWithFadeIn();
	}

	void UpdateUnitDB()
	{
		foreach (var param in MstUnit.instance.list)
		{
			// A model of 0 means the unit uses its own id as its model; rows whose model is not in
			// UnitDatabase get no button.
			int modelId = param.model != 0 ? param.model : param.id;
			var u = System.Array.Find(UnitDatabase.instance.unit, _u => _u.id == modelId);
			if (u == null)
			{
				continue;
			}

			var go = Util.Instantiate(unitButton, unitTable.transform);
			// The button's name carries the unit id, which OnUnitButtonClicked parses back, and
			// the button's message is routed to this controller.
			go.name = "" + param.id;
			go.GetComponentInChildren<UILabel>().text = param.name + "\n(" + param.id + ")";
			go.GetComponent<UIButtonMessage>().target = gameObject;
		}

		unitTable.Reposition();

		// Marks the stored unit dirty; setting init afterwards lets the next Update build it.
		ChangeUnit(selectedUnit);
		init = true;
	}

	void OnStageSelectButtonClicked()
	{
		SceneFade.instance.ChangeScene("StageSelect");
	}

	public void OnAvatarCheckboxValueChange(MstAvatar.Param addAvatar, bool check)
	{
		// Ticking a part already in the avatar changes nothing and leaves dirty unset.
		if (check == true)
		{
			// チェックボックスはひとつだけチェックできるので（ラジオボタン的に）
			if (avatar.Contains(addAvatar))
			{
				return;
			}

			// Avatar.Add returns the parts the new one displaced, and their checkboxes are
			// unticked so the list keeps matching the avatar.
			foreach (var removeAvatar in avatar.Add(addAvatar, 1))
			{
				checkboxList.Find(c => c.avatar == removeAvatar).value = false;
			}
			dirty = true;
		}
		else
		{
			// Only a part that was actually removed marks the model dirty.
			if (avatar.Remove(addAvatar))
			{
				dirty = true;
			}
		}
	}

	public void OnSkillButtonClicked()
	{
		// Reads the current unit's controller, so a unit must already be built; the skill movie
		// plays only when that controller has a skill row.
		UnitController uc = unit.GetComponent<UnitController>();
		if (uc.mstSkill != null)
		{
			SkillMovieController.instance.Play(uc, null);
		}
	}

	#region variable
	private bool init = false;
	/// <summary>
	/// Several changes within one frame set dirty once and cause a single rebuild in Update.
	/// </summary>
	private bool dirty = false;
	private Vector3 prevPos;
	private Quaternion prevRotation;
	private SkillCutin skillCutin;
	#endregion
	
	#region instance method

	void OnUnitButtonClicked(GameObject sender)
	{
		// The sender's name holds the unit id set in UpdateUnitDB; a non-numeric name would make
		// int.Parse throw.
		ChangeUnit(int.Parse(sender.name));
	}

	// コスチューム変更
	void ChangeUnit(int id)
	{
		selectedUnit = id;

		var unit = MstUnit.instance.Search(selectedUnit);
		foreach (var checkbox in checkboxList)
		{
			checkbox.UpdateState(unit);
		}

		dirty = true;
	}

	// ユニット作成
	void UpdateUnit()
	{
		// The callback destroys whatever unit the field holds by then before storing the new one,
		// so when rebuilds overlap only the last to finish stays on screen.
		Destroy(unit);
		UnitFactory.instance.CreateUnitForPreview(selectedUnit, Vector3.zero, Quaternion.identity, true, null, avatar, (UnitController uc) => {
			if (uc != null)
			{
				Destroy(unit);
				unit = uc.gameObject;

				// モーション追加
				foreach (var clip in animationClip)
				{
					// Clips are registered under a file_ prefix, the same name
					// OnMotionButtonClicked cross-fades to.
					uc.anim.AddClip(clip, "file_" + clip.name);
				}
				// OnCleanButtonClicked toggles this shadow, so that button needs a built unit.
				unitShadow = uc.GetComponentInChildren<UnitShadow>().gameObject;
			}
		});
	}

	// リセットボタン
	public void OnDefaultButtonClicked()
	{
		// Dropping the cached avatar makes the next access rebuild the default outfit for
		// selectedUnit, and the loop then resyncs every checkbox to it.
		_avatar = null;
		foreach (var avatarCheckbox in checkboxList)
		{
			avatarCheckbox.value = UnitPreviewController.avatar.Contains(avatarCheckbox.avatar);
		}

		dirty = true;
	}

	// clean UI
	public void OnCleanButtonClicked()
	{
		// Every element follows the avatar table's state, so repeated presses flip them all
		// together.
		var show = !avatarTable.gameObject.activeSelf;
		avatarTable.gameObject.SetActive(show);
		unitTable.gameObject.SetActive(show);
		stageButton.SetActive(show);
		skillButton.SetActive(show);
		defaultButton.SetActive(show);
		motionButton.SetActive(show);
		map.SetActive(show);
		unitShadow.SetActive(show);
	}

	// motion button AddCallBack
	public void OnMotionButtonClicked()
	{
		if (unit == null) return;
		foreach (var clip in animationClip)
		{
			// A result of 0 means the clip name and the popup's current value match exactly,
			// compared case-sensitively under the current culture.
			if (string.Compare(clip.name, motionList.value) == 0)
			{
				UnitController uc = unit.GetComponent<UnitController>();
				// Cross-fades over 0.2 seconds and stops the other animations on the same layer.
				uc.anim.CrossFade("file_" + clip.name, 0.2f, PlayMode.StopSameLayer);
				break;
			}
		}
	}

	// スキルカメラ消す
	public void EndSkillCamera()
	{
		// Hides the skill background layer and turns the field layers back on, then detaches the
		// camera and returns it to the saved pose.
		fieldCamera.cullingMask &= ~LayerSettings.SKILL_BACKGROUND_MASK;
		fieldCamera.cullingMask |= LayerSettings.DEFAULT_MASK | LayerSettings.BACKGROUND2D_MASK | LayerSettings.FIELD_OBJECT_MASK | LayerSettings.FIELD_MASK;
		fieldCamera.transform.parent = null;
		fieldCamera.transform.position = prevPos;
		fieldCamera.transform.rotation = prevRotation;
	}

	void Update()
	{
		if (!init)
		{
			return;
		}

		// dirty is cleared before the rebuild, so a change raised during UpdateUnit still triggers
		// the next one.
		if (dirty)
		{
			dirty = false;
			UpdateUnit();
		}
	}
	#endregion
}
