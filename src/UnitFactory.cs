/*
 * Builds battle units, preview units, preview weapons, preview avatar models and posed units from
 * master-data ids. It looks up unit, weapon and avatar records, starts asset-bundle loads, then
 * instantiates a template and hands the loaded resources to its controller. Each public entry
 * starts a coroutine on this component, returns it, and reports the result through onComplete,
 * which receives null when a master record or the unit model is missing. Every model load goes
 * through LoadAsset, which, when cacheEnable is set, lets callers share one load per path through
 * loadedAssets. The static instance is assigned in Awake, so callers need that to have run first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class UnitFactory : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; if several factories exist, the last one to wake is the one callers
	/// reach.
	/// </summary>
	public static UnitFactory instance{ get; private set;}

	/// <summary>
	/// Instantiated by _CreateUnit and _CreateUnitForPreview, which read its UnitController
	/// component, so the prefab must carry one.
	/// </summary>
	public GameObject unitTemplate;
	/// <summary>
	/// Instantiated by _CreateUnitPose, which reads its UnitControllerPose component.
	/// </summary>
	public GameObject unitPoseTemplate;
	/// <summary>
	/// When true, LoadAsset records every requested path in loadedAssets; when false, each call
	/// goes straight to AssetBundleController.
	/// </summary>
	public bool cacheEnable = false;
	
	/// <summary>
	/// With caching on, the first call for a path creates its AssetData and stores it before the
	/// load finishes. A second caller for the same path, even while the first load is still
	/// running, finds that entry and waits on the same record instead of starting another load. The
	/// returned coroutine finishes only after onComplete has run.
	/// </summary>
	public Coroutine LoadAsset(string path, AssetBundleController.OnLoadDelegate onComplete)
	{
		if(cacheEnable){
			AssetData ad;
			if(!loadedAssets.TryGetValue(path, out ad)){
				ad = new AssetData();
				loadedAssets.Add(path, ad);
				
				// This callback only fills the shared record; onComplete is invoked later by
				// DownloadWaiting. A null object still sets done, so every waiter then receives
				// null.
				AssetBundleController.instance.LoadAsset(path, false, delegate(UnityEngine.Object o) {
					ad.done = true;
					ad.obj = o;
					return null;
				
				}, null);
			}
			// If the entry is already done, DownloadWaiting calls onComplete before its first
			// yield, so the callback runs inside StartCoroutine, before LoadAsset returns.
			return StartCoroutine(DownloadWaiting(ad, onComplete));
		}else{
			return AssetBundleController.instance.LoadAsset(path, false, onComplete, null);
		}
	}
	/// <summary>
	/// Polls once per frame until the shared record is marked done, then passes the stored object
	/// to this caller's callback.
	/// </summary>
	IEnumerator DownloadWaiting(AssetData ad, AssetBundleController.OnLoadDelegate onComplete)
	{
		while(!ad.done){ yield return null; }
		onComplete(ad.obj);
	}

	/// <summary>
	/// Shared load record; obj is only meaningful once done is true.
	/// </summary>
	public class AssetData
	{
		public UnityEngine.Object obj;
		public bool done;
	}
	/// <summary>
	/// Keyed by resource path; this class adds entries and never removes them.
	/// </summary>
	Dictionary<string, AssetData> loadedAssets = new Dictionary<string, AssetData>();

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Starts from the default inner upper and lower wear at level 1, then adds each cloth id
	/// paired by index with clothsLevel, so clothsLevel must be at least as long as cloths_mst_id.
	/// A cloth id with no master record is passed to Add as null.
	/// </summary>
	public Avatar CreateAvatar(EntryUnit unit)
	{
		Avatar avatar = new Avatar();
		//初期状態
		MstDefaultAvatar.Param defAvatar = MstDefaultAvatar.instance.Search(unit.mst_id);
		if(defAvatar != null){
			avatar.Add(defAvatar.innerUpper, 1, AvatarType.Upper);
			avatar.Add(defAvatar.innerDowner, 1, AvatarType.Downer);
		}
		//装飾アバター
		for(int i=0;i<unit.cloths_mst_id.Length;++i){
			MstAvatar.Param cloth = MstAvatar.instance.Search(unit.cloths_mst_id[i]);
			avatar.Add(cloth, unit.clothsLevel[i]);
		}
		return avatar;
	}

	/// <summary>
	/// Looks the weapon up from the entry's weapon_mst_id; if that finds nothing, _CreateUnit falls
	/// back to the side-weapon and main-weapon rules.
	/// </summary>
	public Coroutine CreateUnit(EntryUnit unit, Vector3 position, Quaternion rotation, UnitControllerBase.Side side, int option, Action<UnitController, int> onComplete)
	{
		Avatar avatar = CreateAvatar(unit);
		MstWeapon.Param weapon = MstWeapon.instance.Search(unit.weapon_mst_id);
		return StartCoroutine(_CreateUnit(unit, position, rotation, side, weapon, avatar, option, onComplete));
	}
	/// <summary>
	/// Passes no weapon, so the weapon always comes from the unit master's side-weapon or
	/// main-weapon rules, and uses the caller's avatar as given.
	/// </summary>
	public Coroutine CreateUnit(EntryUnit unit, Vector3 position, Quaternion rotation, UnitControllerBase.Side side, Avatar avatar, int option, Action<UnitController, int> onComplete)
	{
		return StartCoroutine(_CreateUnit(unit, position, rotation, side, null, avatar, option, onComplete));
	}

	/// <summary>
	/// Resolves masters and picks a weapon, starts all model loads at once, waits for them,
	/// preloads weapon effects, then instantiates unitTemplate and calls Initialize. Each early
	/// exit still calls onComplete with null and the caller's option.
	/// </summary>
	IEnumerator _CreateUnit(EntryUnit entryUnit, Vector3 position, Quaternion rotation, UnitControllerBase.Side side, MstWeapon.Param weapon, Avatar avatar, int option, Action<UnitController, int> onComplete)
	{
		MstUnit.Param mstUnit = MstUnit.instance.Search(entryUnit.mst_id);
		if(mstUnit == null){
			if(onComplete != null){ onComplete(null, option); }
			yield break;
		}
		// For example, with mstUnit.model 0 and mst_id 1203, the database entry with id 1203 is
		// used; a non-zero model overrides the entry id.
		int loadModelId = mstUnit.model != 0 ? mstUnit.model : entryUnit.mst_id;
		UnitDatabase.Unit unit = Array.Find(UnitDatabase.instance.unit, u => (u.id == loadModelId));
		if(unit == null){
			if(onComplete != null){ onComplete(null, option); }
			yield break;
		}
		MstWeapon.Param loadWeapon = weapon;
		bool subWeaponDraw = false;
		// The side weapon is only considered when the caller supplied no weapon.
		if(loadWeapon == null){
			MstWeapon.Param subWeapon = MstWeapon.instance.Search(mstUnit.subweapon);
			// The side weapon is drawn only if the normal, attack and skill side poses all exist
			// and all share the weapon type of the side weapon master. If any of them differs, the
			// main weapon in mstUnit.weapon is loaded instead.
			if(subWeapon != null &&
				unit.subWeaponNormal != null &&
				unit.subWeaponAttack != null &&
				unit.subWeaponSkill != null &&
				unit.subWeaponNormal.weaponType == unit.subWeaponAttack.weaponType && 
				unit.subWeaponNormal.weaponType == unit.subWeaponSkill.weaponType &&
				unit.subWeaponNormal.weaponType == subWeapon.weaponType
			){
				subWeaponDraw = true;
				loadWeapon = subWeapon;
			}else{
				subWeapon = null;
			}
		}
		// This is reached when the side weapon was rejected or when no weapon was passed in. It
		// may still stay null if mstUnit.weapon matches nothing, and then no weapon is loaded.
		if(loadWeapon == null){
			loadWeapon = MstWeapon.instance.Search(mstUnit.weapon);
		}

		UnitController ucon = null;
		GameObject unitRes = null;
		EquipMeshRoot head = null;
		// These locals are written by the load callbacks below and read only after every load has
		// been waited on.
		List<GameObject> avatarList = new List<GameObject>();
		GameObject weaponRes = null;
		GameObject weaponRes2 = null;
		List<Coroutine> waitFor = new List<Coroutine>();
		// The unit, head, cloth and weapon loads are all started before any wait, so they run
		// concurrently.
		waitFor.Add(LoadAsset(ResourceNames.UnitModel(unit.model), delegate(UnityEngine.Object o) {
			unitRes = o as GameObject;
			return null;
		}));
		if(avatar != null){
			if(avatar.head != null){
				waitFor.Add(LoadAsset(ResourceNames.HeadModel(avatar.head.avatarId), delegate(UnityEngine.Object o) {
					GameObject go = o as GameObject;
					if(go != null){
						head = go.GetComponent<EquipMeshRoot>();
					}
					if(head == null){
						// A failed head load is only logged; the unit is still built with head
						// left null.
						Debug.LogError(string.Format("Head model {0} is not found!", avatar.head.avatarId));
					}
					return null;
				}));
			}
			MstAvatar.Param[] avatarArray = avatar.GetClothArray();
			for(int i=0;i<avatarArray.Length;++i){
				MstAvatar.Param avatar_model = avatarArray[i];
				waitFor.Add(LoadAsset(ResourceNames.AvatarModel(avatar_model.avatarId), delegate(UnityEngine.Object o) {
					if(o == null){
						Debug.LogError(string.Format("Avatar model {0} is not found!", avatar_model.avatarId));
					}
					// Failed loads still add a null entry, and entries are appended in the order
					// the callbacks fire, which need not match avatarArray's order.
					avatarList.Add(o as GameObject);
					return null;
				}));
			}
		}
		if(loadWeapon != null){
			// The model id falls back to the weapon's own id when model is 0.
			waitFor.Add(LoadAsset(ResourceNames.WeaponModel(loadWeapon.model != 0 ? loadWeapon.model : loadWeapon.id), delegate(UnityEngine.Object o) {
				if(o == null){
					Debug.LogError(string.Format("Weapon model {0} is not found!", loadWeapon.model));
				}else{
					// A knife fills both slots with the same prefab, a bow or long bow fills only
					// the second slot, and every other type fills only the first.
					switch(loadWeapon.weaponType)
					{
					case WeaponType.Knife:
						weaponRes = o as GameObject;
						weaponRes2 = o as GameObject;
						break;
					case WeaponType.Bow:
					case WeaponType.LongBow:
						weaponRes2 = o as GameObject;
						break;
					default:
						weaponRes = o as GameObject;
						break;
					}
				}
				return null;
			}));
		}
		// Yielding on each coroutine in turn still lets the others keep running, so this ends once
		// the slowest load has finished.
		for(int i=0;i<waitFor.Count;i++){ yield return waitFor[i]; }	//すべてのロードが揃うのを待つ
		waitFor.Clear();
		
		//各種初期化
		if(unitRes != null){
			// Only reached when the unit model loaded; Map.instance must exist because the new
			// unit is parented under it.
			var unitInstance = (GameObject)Instantiate(unitTemplate, position, rotation);
			unitInstance.transform.parent = Map.instance.transform;
			ucon = unitInstance.GetComponent<UnitController>();

			WeaponController wc = null;
			// The second slot is checked first, so knives and bows take their effect names from
			// that prefab.
			if(weaponRes2 != null){
				wc = weaponRes2.GetComponent<WeaponController>();
			}else if(weaponRes != null){
				wc = weaponRes.GetComponent<WeaponController>();
			}
			if(wc != null){
				// The trail and hit effects are each awaited in sequence, so Initialize only runs
				// after these effect loads have finished.
				if(!string.IsNullOrEmpty(wc.trailName)){
					yield return AssetBundleController.instance.LoadAsset(
						ResourceNames.EffectModel(wc.trailName),
						true, null, null);
				}
				if(!string.IsNullOrEmpty(wc.hitEffectName)){
					yield return AssetBundleController.instance.LoadAsset(
						ResourceNames.EffectModel(wc.hitEffectName),
						true, null, null);
				}
			}

			ucon.Initialize(unitRes, weaponRes, weaponRes2, head, avatarList.ToArray(), entryUnit, unit, mstUnit, subWeaponDraw, loadWeapon, avatar, side);
		}
		// ucon is null when the unit model failed to load; option is passed back unchanged so the
		// caller can match the result to its request.
		if(onComplete != null){ onComplete(ucon, option); }
	}

	/// <summary>
	/// Builds a full default outfit: head, inner upper and lower wear, plus the outer upper and
	/// lower items under their own master avatar types. Without a default record, the unit is built
	/// with no avatar.
	/// </summary>
	public Coroutine CreateUnitForPreview(int mstUnitId, Vector3 position, Quaternion rotation, bool forceMainWeapon, MstWeapon.Param weapon, Action<UnitController> onComplete)
	{
		MstDefaultAvatar.Param avatar = MstDefaultAvatar.instance.Search(mstUnitId);
		if(avatar != null){
			Avatar avatarParam = new Avatar();
			avatarParam.Add(avatar.head, 1, AvatarType.Head);
			avatarParam.Add(avatar.innerUpper, 1, AvatarType.Upper);
			avatarParam.Add(avatar.innerDowner, 1, AvatarType.Downer);
			MstAvatar.Param upper = MstAvatar.instance.Search(avatar.upper);
			if(upper != null){
				avatarParam.Add(upper.id, 1, upper.avatarType);
			}
			MstAvatar.Param downer = MstAvatar.instance.Search(avatar.downer);
			if(downer != null){
				avatarParam.Add(downer.id, 1, downer.avatarType);
			}
			return CreateUnitForPreview(mstUnitId, position, rotation, forceMainWeapon, weapon, avatarParam, onComplete);
		}else{
			return CreateUnitForPreview(mstUnitId, position, rotation, forceMainWeapon, weapon, null, onComplete);
		}
	}
	public Coroutine CreateUnitForPreview(int mstUnitId, Vector3 position, Quaternion rotation, bool forceMainWeapon, MstWeapon.Param weapon, Avatar avatar, Action<UnitController> onComplete)
	{
		return StartCoroutine(_CreateUnitForPreview(mstUnitId, position, rotation, forceMainWeapon, weapon, avatar, onComplete));
	}
	/// <summary>
	/// Follows _CreateUnit except that forceMainWeapon can veto the side weapon, the head loads
	/// only for a positive avatarId, the instance is not parented to the map, and
	/// InitializeForPreview receives no entry, avatar or side.
	/// </summary>
	IEnumerator _CreateUnitForPreview(int mstUnitId, Vector3 position, Quaternion rotation, bool forceMainWeapon, MstWeapon.Param weapon, Avatar avatar, Action<UnitController> onComplete)
	{
		MstUnit.Param mstUnit = MstUnit.instance.Search(mstUnitId);
		if(mstUnit == null){
			if(onComplete != null){ onComplete(null); }
			yield break;
		}
		int loadModelId = mstUnit.model != 0 ? mstUnit.model : mstUnitId;
		UnitDatabase.Unit unit = Array.Find(UnitDatabase.instance.unit, u => (u.id == loadModelId));
		if(unit == null){
			if(onComplete != null){ onComplete(null); }
			yield break;
		}
		MstWeapon.Param loadWeapon = weapon;
		bool subWeaponDraw = false;
		if(loadWeapon == null){
			MstWeapon.Param subWeapon = MstWeapon.instance.Search(mstUnit.subweapon);
			// forceMainWeapon is checked first, so setting it always falls through to
			// mstUnit.weapon unless the caller passed a weapon.
			if(!forceMainWeapon && subWeapon != null && 
				unit.subWeaponNormal != null &&
				unit.subWeaponAttack != null &&
				unit.subWeaponSkill != null &&
				unit.subWeaponNormal.weaponType == unit.subWeaponAttack.weaponType && 
				unit.subWeaponNormal.weaponType == unit.subWeaponSkill.weaponType &&
				unit.subWeaponNormal.weaponType == subWeapon.weaponType
			){
				subWeaponDraw = true;
				loadWeapon = subWeapon;
			}else{
				subWeapon = null;
			}
		}
		if(loadWeapon == null){
			loadWeapon = MstWeapon.instance.Search(mstUnit.weapon);
		}

		UnitController ucon = null;
		GameObject unitRes = null;
		EquipMeshRoot head = null;
		List<GameObject> avatarList = new List<GameObject>();
		GameObject weaponRes = null;
		GameObject weaponRes2 = null;
		List<Coroutine> waitFor = new List<Coroutine>();
		waitFor.Add(LoadAsset(ResourceNames.UnitModel(unit.model), delegate(UnityEngine.Object o) {
			unitRes = o as GameObject;
			return null;
		}));
		if(avatar != null){
			if(avatar.head != null && avatar.head.avatarId > 0){
				waitFor.Add(LoadAsset(ResourceNames.HeadModel(avatar.head.avatarId), delegate(UnityEngine.Object o) {
					GameObject go = o as GameObject;
					if(go != null){
						head = go.GetComponent<EquipMeshRoot>();
					}
					if(head == null){
						Debug.LogError(string.Format("Head model {0} is not found!", avatar.head.avatarId));
					}
					return null;
				}));
			}
			MstAvatar.Param[] avatarArray = avatar.GetClothArray();
			for(int i=0;i<avatarArray.Length;++i){
				MstAvatar.Param avatar_model = avatarArray[i];
				waitFor.Add(LoadAsset(ResourceNames.AvatarModel(avatar_model.avatarId), delegate(UnityEngine.Object o) {
					if(o == null){
						Debug.LogError(string.Format("Avatar model {0} is not found!", avatar_model.avatarId));
					}
					avatarList.Add(o as GameObject);
					return null;
				}));
			}
		}
		if(loadWeapon != null){
			waitFor.Add(LoadAsset(ResourceNames.WeaponModel(loadWeapon.model != 0 ? loadWeapon.model : loadWeapon.id), delegate(UnityEngine.Object o) {
				if(o == null){
					Debug.LogError(string.Format("Weapon model {0} is not found!", loadWeapon.model));
				}
				// Unlike _CreateUnit, the slot switch runs even when o is null, which just leaves
				// the chosen slot null.
				switch(loadWeapon.weaponType)
				{
				case WeaponType.Knife:
					weaponRes = o as GameObject;
					weaponRes2 = o as GameObject;
					break;
				case WeaponType.Bow:
				case WeaponType.LongBow:
					weaponRes2 = o as GameObject;
					break;
				default:
					weaponRes = o as GameObject;
					break;
				}
				return null;
			}));
		}
		for(int i=0;i<waitFor.Count;i++){ yield return waitFor[i]; }	//すべてのロードが揃うのを待つ
		waitFor.Clear();
		
		//各種初期化
		if(unitRes != null){
			var unitInstance = (GameObject)Instantiate(unitTemplate, position, rotation);
			ucon = unitInstance.GetComponent<UnitController>();

			WeaponController wc = null;
			if(weaponRes2 != null){
				wc = weaponRes2.GetComponent<WeaponController>();
			}else if(weaponRes != null){
				wc = weaponRes.GetComponent<WeaponController>();
			}
			if(wc != null){
				if(!string.IsNullOrEmpty(wc.trailName)){
					yield return AssetBundleController.instance.LoadAsset(
						ResourceNames.EffectModel(wc.trailName),
						true, null, null);
				}
				if(!string.IsNullOrEmpty(wc.hitEffectName)){
					yield return AssetBundleController.instance.LoadAsset(
						ResourceNames.EffectModel(wc.hitEffectName),
						true, null, null);
				}
			}

			ucon.InitializeForPreview(unitRes, weaponRes, weaponRes2, head, avatarList.ToArray(), unit, mstUnit, subWeaponDraw, loadWeapon);
		}
		// Receives null when the master record, the database entry or the unit model is missing.
		if(onComplete != null){ onComplete(ucon); }
	}

	public Coroutine CreateWeaponForPreview(int mstWeaponId, Vector3 position, Quaternion rotation, Action<WeaponController> onComplete)
	{
		return StartCoroutine(_CreateWeaponForPreview(mstWeaponId, position, rotation, onComplete));
	}
	/// <summary>
	/// Loads a single weapon model by master id and instantiates it on its own.
	/// </summary>
	IEnumerator _CreateWeaponForPreview(int mstWeaponId, Vector3 position, Quaternion rotation, Action<WeaponController> onComplete)
	{
		MstWeapon.Param mstWeapon = MstWeapon.instance.Search(mstWeaponId);
		if(mstWeapon == null){
			if(onComplete != null){ onComplete(null); }
			yield break;
		}
		WeaponController wc = null;
		{
			GameObject weapon = null;
			yield return LoadAsset(ResourceNames.WeaponModel(mstWeapon.model != 0 ? mstWeapon.model : mstWeapon.id), delegate(UnityEngine.Object o) {
				weapon = o as GameObject;
				return null;
			});
			if(weapon != null){
				GameObject go = GameObject.Instantiate(weapon);
				wc = go.GetComponent<WeaponController>();
				// The owner is cleared so the instantiated weapon is not tied to any unit.
				wc.owner = null;
			}
		}
		if(onComplete != null){ onComplete(wc); }
	}

	public Coroutine CreateAvatarForPreview(int mstAvatarId, Vector3 position, Quaternion rotation, Action<GameObject> onComplete)
	{
		return StartCoroutine(_CreateAvatarForPreview(mstAvatarId, position, rotation, onComplete));
	}
	/// <summary>
	/// Loads a single avatar item, optionally dresses it on a mannequin unit model, and returns the
	/// built object set up for model-image display.
	/// </summary>
	IEnumerator _CreateAvatarForPreview(int mstAvatarId, Vector3 position, Quaternion rotation, Action<GameObject> onComplete)
	{
		MstAvatar.Param mstAvatar = MstAvatar.instance.Search(mstAvatarId);
		if(mstAvatar == null){
			if(onComplete != null){ onComplete(null); }
			yield break;
		}
		GameObject go = null;
		GameObject avatar = null;
		GameObject mannequin = null;

		// Head items come from the head-model path and every other type from the avatar-model
		// path.
		if(mstAvatar.avatarType == AvatarType.Head)
		{
			yield return LoadAsset(ResourceNames.HeadModel(mstAvatarId), delegate(UnityEngine.Object o) {
				avatar = o as GameObject;
				return null;
			});
		}
		else
		{
			yield return LoadAsset(ResourceNames.AvatarModel(mstAvatarId), delegate(UnityEngine.Object o) {
				avatar = o as GameObject;
				return null;
			});
		}
		if(avatar != null)
		{
			var emr = avatar.GetComponent<EquipMeshRoot>();
			var misSrc = avatar.GetComponent<ModelImageSetup>();

			// The mannequin is loaded only when the item's ModelImageSetup names one.
			if(misSrc != null && !string.IsNullOrEmpty(misSrc.m_MannequinName)) {
				yield return LoadAsset(ResourceNames.UnitModel(misSrc.m_MannequinName), delegate(UnityEngine.Object o) {
					mannequin = o as GameObject;
					return null;
				});
			}

			MeshLink ml;
			// A mannequin already carries a MeshLink; otherwise an empty object receives a fresh
			// one.
			if(mannequin != null) {
				go = GameObject.Instantiate(mannequin);
				ml = go.GetComponent<MeshLink>();
				Debug.Log("GetComponent<MeshLink>()");
			}else{
				go = new GameObject("model");
				ml = go.AddComponent<MeshLink>();
				Debug.Log("AddComponent<MeshLink>()");
			}

			//新スタイル
			if(emr.m_SingleMesh == null)
			{
				ml.m_EquipMeshes = new GameObject[1];
				ml.m_EquipMeshes[0] = avatar;
			}

			var cmr = ml.BuildMesh();
			//新スタイル
			if(emr.m_SingleMesh != null)
			{
				// Items with a single mesh are instantiated whole and attached to the head_item
				// child for heads, or to the root when no matching child is found.
				var head = GameObject.Instantiate(emr.m_SingleMesh);
				var t = Util.FindInChildren(go.transform, mstAvatar.avatarType == AvatarType.Head ? "head_item" : "");
				if(t != null){
					head.transform.parent = t;
				}else{
					head.transform.parent = go.transform;
				}
				// The local position is zeroed, but the rotation is reset in world space rather
				// than relative to the parent.
				head.transform.localPosition = Vector3.zero;
				head.transform.rotation = Quaternion.identity;
			}
			
			// Puts the whole built hierarchy on layer 17.
			NGUITools.SetLayer(go, 17);
			// The camera depth, target centre and rotation are copied from the source item so the
			// display matches its setup.
			ModelImageSetup misDst = go.GetComponent<ModelImageSetup>();
			if(misDst == null){
				misDst = go.AddComponent<ModelImageSetup>();
			}
			if(misSrc != null){
				misDst.m_CameraDepth = misSrc.m_CameraDepth;
				misDst.m_TargetCenter = misSrc.m_TargetCenter;
				misDst.m_TargetRotate = misSrc.m_TargetRotate;
			}

			Animation anm = go.GetComponentInChildren<Animation>();
			if(anm != null){
				// Only the first animation state is sampled, at time 0, and the loop then breaks,
				// so the model shows the first frame of its first clip.
				foreach(AnimationState st in anm){
					st.clip.SampleAnimation(anm.gameObject, 0.0f);	//　先頭フレーム
					break;
				}
			}
		}
		
		// go is null when the master record or the item model is missing.
		if(onComplete != null){ onComplete(go); }
	}

	public Coroutine CreateUnitPose(int mstUnitId, Vector3 position, Quaternion rotation, MstWeapon.Param weapon, Avatar avatar, Action<UnitControllerPose> onComplete)
	{
		return StartCoroutine(_CreateUnitPose(mstUnitId, position, rotation, weapon, avatar, onComplete));
	}
	/// <summary>
	/// Like _CreateUnit, but it also fails when UnitDatabase.instance is null, builds from
	/// unitPoseTemplate and ignores any entry or side.
	/// </summary>
	IEnumerator _CreateUnitPose(int mstUnitId, Vector3 position, Quaternion rotation, MstWeapon.Param weapon, Avatar avatar, Action<UnitControllerPose> onComplete)
	{
		MstUnit.Param mstUnit = MstUnit.instance.Search(mstUnitId);
		if(mstUnit == null){
			if(onComplete != null){ onComplete(null); }
			yield break;
		}
		int loadModelId = mstUnit.model != 0 ? mstUnit.model : mstUnitId;
		if(UnitDatabase.instance == null){
			if(onComplete != null){ onComplete(null); }
			yield break;
		}
		UnitDatabase.Unit unit = Array.Find(UnitDatabase.instance.unit, u => (u.id == loadModelId));
		if(unit == null){
			if(onComplete != null){ onComplete(null); }
			yield break;
		}
		MstWeapon.Param loadWeapon = weapon;
		bool subWeaponDraw = false;
		if(loadWeapon == null){
			MstWeapon.Param subWeapon = MstWeapon.instance.Search(mstUnit.subweapon);
			if(subWeapon != null && 
				unit.subWeaponNormal != null &&
				unit.subWeaponAttack != null &&
				unit.subWeaponSkill != null &&
				unit.subWeaponNormal.weaponType == unit.subWeaponAttack.weaponType && 
				unit.subWeaponNormal.weaponType == unit.subWeaponSkill.weaponType &&
				unit.subWeaponNormal.weaponType == subWeapon.weaponType
			){
				subWeaponDraw = true;
				loadWeapon = subWeapon;
			}else{
				subWeapon = null;
			}
		}
		if(loadWeapon == null){
			loadWeapon = MstWeapon.instance.Search(mstUnit.weapon);
		}

		UnitControllerPose ucon = null;
		GameObject unitRes = null;
		EquipMeshRoot head = null;
		List<GameObject> avatarList = new List<GameObject>();
		GameObject weaponRes = null;
		GameObject weaponRes2 = null;
		List<Coroutine> waitFor = new List<Coroutine>();
		waitFor.Add(LoadAsset(ResourceNames.UnitModel(unit.model), delegate(UnityEngine.Object o) {
			unitRes = o as GameObject;
			return null;
		}));
		if(avatar != null){
			if(avatar.head != null){
				waitFor.Add(LoadAsset(ResourceNames.HeadModel(avatar.head.avatarId), delegate(UnityEngine.Object o) {
					GameObject go = o as GameObject;
					if(go != null){
						head = go.GetComponent<EquipMeshRoot>();
					}
					if(head == null){
						Debug.LogError(string.Format("Head model {0} is not found!", avatar.head.avatarId));
					}
					return null;
				}));
			}
			MstAvatar.Param[] avatarArray = avatar.GetClothArray();
			for(int i=0;i<avatarArray.Length;++i){
				MstAvatar.Param avatar_model = avatarArray[i];
				waitFor.Add(LoadAsset(ResourceNames.AvatarModel(avatar_model.avatarId), delegate(UnityEngine.Object o) {
					if(o == null){
						Debug.LogError(string.Format("Avatar model {0} is not found!", avatar_model.avatarId));
					}
					avatarList.Add(o as GameObject);
					return null;
				}));
			}
		}
		if(loadWeapon != null){
			waitFor.Add(LoadAsset(ResourceNames.WeaponModel(loadWeapon.model != 0 ? loadWeapon.model : loadWeapon.id), delegate(UnityEngine.Object o) {
				if(o == null){
					Debug.LogError(string.Format("Weapon model {0} is not found!", loadWeapon.model));
				}else{
					switch(loadWeapon.weaponType)
					{
						case WeaponType.Knife:
							weaponRes = o as GameObject;
							weaponRes2 = o as GameObject;
							break;
						case WeaponType.Bow:
						case WeaponType.LongBow:
							weaponRes2 = o as GameObject;
							break;
						default:
							weaponRes = o as GameObject;
							break;
					}
				}
				return null;
			}));
		}
		for(int i=0;i<waitFor.Count;i++){ yield return waitFor[i]; }	//すべてのロードが揃うのを待つ
		waitFor.Clear();
		
		//各種初期化
		if(unitRes != null){
			// Instantiated at the origin and moved only after Initialize, so Initialize runs with
			// the instance at the origin with identity rotation.
			var unitInstance = (GameObject)Instantiate(unitPoseTemplate, Vector3.zero, Quaternion.identity);
			ucon = unitInstance.GetComponent<UnitControllerPose>();

			WeaponController wc = null;
			if(weaponRes2 != null){
				wc = weaponRes2.GetComponent<WeaponController>();
			}else if(weaponRes != null){
				wc = weaponRes.GetComponent<WeaponController>();
			}
			if(wc != null){
				if(!string.IsNullOrEmpty(wc.trailName)){
					yield return AssetBundleController.instance.LoadAsset(
						ResourceNames.EffectModel(wc.trailName),
						true, null, null);
				}
				if(!string.IsNullOrEmpty(wc.hitEffectName)){
					yield return AssetBundleController.instance.LoadAsset(
						ResourceNames.EffectModel(wc.hitEffectName),
						true, null, null);
				}
			}

			ucon.Initialize(unitRes, weaponRes, weaponRes2, head, avatarList.ToArray(), unit, mstUnit, subWeaponDraw, loadWeapon, avatar);
			unitInstance.transform.position = position;
			unitInstance.transform.rotation = rotation;
		}
		// ucon is null when the unit model failed to load.
		if(onComplete != null){ onComplete(ucon); }
	}

}
