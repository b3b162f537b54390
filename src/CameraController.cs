/*
 * Positions the field camera. Start picks an initial look point, LateUpdate eases toward the focus
 * or center unit, and Scroll moves along the map's z range. When ShaderReplacement has bent the
 * world onto a sphere, ScreenToWorld, FlatToSphere and WorldToScreen convert between flat and bent
 * positions around the center from GetSphereCenter, and LateUpdate passes that center to shaders.
 * The skill, clear, celebration and opening sequences reparent the camera, and the cleared flag
 * and the parent check stop normal following meanwhile.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour
{
	public Transform notReplacedCameraPosition;
	public GameObject skillBackground;
	public float clearAnimationDelay = 0f;
	public float scale;

	public static CameraController instance { get; private set; }

	public Transform cachedTransform { get; private set; }
	public Camera fieldCamera { get; private set; }
	public float cameraLength { get; private set; }

	Vector3 direction;
	Vector3 prevPos;
	Quaternion prevRotation;
	Transform defaultParent;

	/// <summary>
	/// Offsets of the sphere center: y below the look point, z from the camera's z.
	/// </summary>
	Vector3 sphereOffset = new Vector3(0f, -45f, 20f);
	float lookPointOffset = 2f;

	Vector3 initialPosition;

	/// <summary>
	/// While set, LateUpdate does nothing.
	/// </summary>
	bool cleared;

	void Awake()
	{
		// Only the first instance registers, but every instance still initialises its own fields.
		if (instance == null)
		{
			instance = this;
		}

		cachedTransform = transform;
		fieldCamera = GetComponent<Camera>();
		defaultParent = cachedTransform.parent;
	}

	void Start()
	{
		if( Map.instance.sphericalShader)
		{
			ShaderReplacement.instance.Replace();
		}
		else
		{
			cachedTransform.position = notReplacedCameraPosition.position;
			cachedTransform.rotation = notReplacedCameraPosition.rotation;
		}

		direction = cachedTransform.forward;
		// Distance along the forward axis from the camera to the y = 0 plane. For example, height
		// 10 with direction.y of -0.5 gives 20, and placing the camera at lookAt - direction *
		// cameraLength keeps that distance for any look point.
		cameraLength = -cachedTransform.position.y / direction.y;

		// The look point is chosen from the focus unit, then the center unit, then the map's
		// initial look-at, then the enemy destination; the z offset is not added for the initial
		// look-at. If none exists, the camera keeps its position.
		if (GameController.instance.forcusUnit != null)
		{
			Vector3 lookAt = GameController.instance.forcusUnit.cachedTransform.position;
			lookAt.y = 0f;
			lookAt.z += lookPointOffset;
			cachedTransform.position = lookAt - direction * cameraLength;
		}
		else if (GameController.instance.centerUnit != null)
		{
			Vector3 lookAt = GameController.instance.centerUnit.cachedTransform.position;
			lookAt.y = 0f;
			lookAt.z += lookPointOffset;
			cachedTransform.position = lookAt - direction * cameraLength;
		}
		else if (Map.instance.initialCameraLookAt != null)
		{
			Vector3 lookAt = Map.instance.initialCameraLookAt.position;
			lookAt.y = 0f;
			cachedTransform.position = lookAt - direction * cameraLength;
		}
		else if (Map.instance.enemyDestination != null)
		{
			Vector3 lookAt = Map.instance.enemyDestination.position;
			lookAt.y = 0f;
			lookAt.z += lookPointOffset;
			cachedTransform.position = lookAt - direction * cameraLength;
		}
		initialPosition = cachedTransform.position;
	}

	void LateUpdate()
	{
		if (cleared)
			return;

		// Following runs only while the camera is not reparented, so a skill camera bone is not
		// overridden.
		if (cachedTransform.parent == defaultParent)
		{
			Vector3 lookAt;
			if (GameController.instance.forcusUnit != null)
			{
				lookAt = GameController.instance.forcusUnit.cachedTransform.position;
				lookAt.z += lookPointOffset;
				Vector3 newPos = lookAt - direction * cameraLength;
				// Moves a fraction of the way each frame, for example 60% on a 0.1 s frame; the
				// factor is capped at 1 for long frames.
				cachedTransform.position = Vector3.Lerp(cachedTransform.position, newPos, Mathf.Min(RealTime.deltaTime * 6f, 1f));
			}
			else if (GameController.instance.centerUnit != null)
			{
				lookAt = GameController.instance.centerUnit.cachedTransform.position;
				lookAt.z += lookPointOffset;
				Vector3 newPos = lookAt - direction * cameraLength;
				cachedTransform.position = Vector3.Lerp(cachedTransform.position, newPos, Mathf.Min(RealTime.deltaTime * 6f, 1f));
			}
			else
			{
				// With no unit to follow, the look point is the ground point ahead along the view
				// direction.
				lookAt = cachedTransform.position + direction * cameraLength;
			}
			if(ShaderReplacement.instance.replaced)
			{
				Shader.SetGlobalFloat("_CenterX", Map.instance.GetSphereCenterX(lookAt));
				Shader.SetGlobalFloat("_CenterY", lookAt.y + sphereOffset.y);
				Shader.SetGlobalFloat("_CenterZ", sphereOffset.z);
			}
		}
	}

	public void Scroll(Vector2 delta)
	{
		Vector3 panel = cachedTransform.position + direction * cameraLength;
		// Dragging moves the look point along z within the map's bounds, and the camera is then
		// placed at the same offset from it.
		panel.z = Mathf.Clamp(panel.z - delta.y * scale, Map.instance.minLookAt, Map.instance.maxLookAt);
		cachedTransform.position = panel - direction * cameraLength;
	}

	public Vector3 ScreenToWorld(Vector2 fingerPos, float y)
	{
		if( !ShaderReplacement.instance.replaced)
		{
			Ray ray = fieldCamera.ScreenPointToRay(fingerPos);
			if (GameController.instance.forcusUnit != null)
			{
				y = GameController.instance.forcusUnit.cachedTransform.position.y;
			}
			else if (GameController.instance.centerUnit != null)
			{
				y = GameController.instance.centerUnit.cachedTransform.position.y;
			}
			// In the flat case the ray is intersected with a horizontal plane at y, which is
			// replaced by the focus or center unit's height when one exists.
			Plane plane = new Plane(new Vector3(0, 1, 0), new Vector3(0, y, 0));
			
			float t;
			plane.Raycast(ray, out t);
			return ray.origin + ray.direction * t;
		}
		else
		{
			
			Ray ray = fieldCamera.ScreenPointToRay(fingerPos);
			
			if (GameController.instance.forcusUnit != null)
			{
				y = GameController.instance.forcusUnit.cachedTransform.position.y;
			}
			else if (GameController.instance.centerUnit != null)
			{
				y = GameController.instance.centerUnit.cachedTransform.position.y;
			}
			
			Vector3 center = GetSphereCenter();
			// In the sphere case, r is the radius from the center up to height y. c projects the
			// center onto the ray relative to the camera position, so cp is the ray's closest
			// point to the center and hen is its distance.
			float r = y - center.y;
			float c = Vector3.Dot(ray.direction.normalized, center - cachedTransform.position);
			Vector3 cp = ray.origin + c * ray.direction;
			Vector3 h = cp - center;
			float hen = h.magnitude;
			if (hen < r)
			{
				// The ray hits the sphere, and Th is half the chord, so c - Th gives the nearer
				// hit. The angle a from straight up times r is an arc length, which is laid out
				// horizontally from the center at height y to recover the flat position.
				float Th = Mathf.Sqrt(r * r - hen * hen);
				Vector3 ch = (ray.origin + ray.direction * (c - Th)) - center;
				float a = Mathf.Acos(Vector3.Dot(ch.normalized, Vector3.up));
				ch.y = 0f;
				ch.Normalize();
				return center + ch * r * a + new Vector3(0f, r, 0f);
			}
			else
			{
				// A miss returns the sphere point nearest the ray.
				return h.normalized * r + center;
			}
		}
	}

	public Vector3 FlatToSphere(Vector3 pos)
	{
		Vector3 center = GetSphereCenter();
		Vector3 cp = pos - center;
		// Points at or below the sphere center are returned unchanged.
		if (cp.y <= 0f)
		{
			return pos;
		}
		float v = Mathf.Sqrt(cp.x * cp.x + cp.z * cp.z);
		
		// Inverse of the sphere mapping: horizontal distance v is treated as arc length on a
		// circle of radius cp.y, so the angle is t = v / cp.y. v = 0 leaves the point unchanged,
		// and the v > 0 check avoids dividing by zero.
		float t = v / cp.y;
		pos.y = cp.y * Mathf.Cos(t) + center.y;
		if (0 < v)
		{
			var h = cp.y * Mathf.Sin(t) / v;
			pos.x = cp.x * h + center.x;
			pos.z = cp.z * h + center.z;
		}
		return pos;
	}

	public Vector2 WorldToScreen(Vector3 pos)
	{
		if( !ShaderReplacement.instance.replaced)
		{
			return fieldCamera.WorldToScreenPoint(pos);
		}
		else
		{
			Vector3 sp = FlatToSphere(pos);
			return fieldCamera.WorldToScreenPoint(sp);
		}
	}

	Vector3 GetSphereCenter()
	{
		Vector3 lookAt;
		if (GameController.instance.forcusUnit != null)
		{
			lookAt = GameController.instance.forcusUnit.cachedTransform.position;
			lookAt.z += lookPointOffset;
		}
		else if (GameController.instance.centerUnit != null)
		{
			lookAt = GameController.instance.centerUnit.cachedTransform.position;
			lookAt.z += lookPointOffset;
		}
		else
		{
			lookAt = cachedTransform.position + direction * cameraLength;
		}
		// Uses the same look point priority as LateUpdate. x comes from the map, y sits below the
		// look point, and z is offset from the camera's current z.
		return new Vector3(Map.instance.GetSphereCenterX(lookAt), lookAt.y + sphereOffset.y, sphereOffset.z + cachedTransform.position.z);
	}

	public void PlaySkillCamera(UnitController unit)
	{
		// Saves the pose that EndSkillCamera restores and changes the culling mask for the skill
		// view. If the unit has no child named Camera, the camera is not reparented and shader
		// replacement stays on.
		prevPos = cachedTransform.position;
		prevRotation = cachedTransform.rotation;
		skillBackground.SetActive(true);
		skillBackground.transform.position = unit.cachedTransform.position;
		fieldCamera.cullingMask &= (-20994);
		fieldCamera.cullingMask |= 0x1 << 24;

		Transform bone = Util.FindInChildren(unit.cachedTransform, "Camera");
		if (bone != null)
		{
			ShaderReplacement.instance.Reset();
			cachedTransform.parent = bone;
			cachedTransform.localPosition = Vector3.zero;
			cachedTransform.localRotation = Quaternion.identity;
		}
	}

	public void EndSkillCamera()
	{
		skillBackground.SetActive(false);
		fieldCamera.cullingMask &= (-16777217);
		fieldCamera.cullingMask |= 20993;
		// Replacement is reapplied only if the map uses the spherical shader and it was reset, and
		// the saved pose is restored only if PlaySkillCamera reparented the camera.
		if (Map.instance.sphericalShader && !ShaderReplacement.instance.replaced)
		{
			ShaderReplacement.instance.Replace();
		}

		if (cachedTransform.parent != defaultParent)
		{
			cachedTransform.parent = defaultParent;
			cachedTransform.position = prevPos;
			cachedTransform.rotation = prevRotation;
		}
	}

	public void ResetPosition()
	{
		cachedTransform.position = initialPosition;
	}

	public IEnumerator PlayClearCamera(UnitController target)
	{
		// Slows game time to 0.3, waits clearAnimationDelay measured with RealTime, then attaches
		// the camera to the target and waits until the clear clip ends. cleared stays set
		// afterwards, so following does not resume.
		Time.timeScale = 0.3f;

		float playTime = RealTime.time + clearAnimationDelay;
		while (playTime > RealTime.time)
		{
			yield return 0;
		}

		cleared = true;
		ShaderReplacement.instance.Reset();
		cachedTransform.parent = target.cachedTransform;
		cachedTransform.localPosition = Vector3.zero;
		cachedTransform.localRotation = Quaternion.identity;
		var aa = ActiveAnimation.Play(GetComponent<Animation>(),"Camera_StageClear",AnimationOrTween.Direction.Forward);

		while (aa.isPlaying)
		{
			yield return 0;
		}
	}

	public IEnumerator PlayCelebrationCamera(UnitController target)
	{
		Time.timeScale = 1f;

		float playTime = RealTime.time ;
		while (playTime > RealTime.time)
		{
			yield return 0;
		}
		
		target.cachedTransform.localRotation =  Quaternion.Euler(0, 180, 0);
		cleared = true;
		ShaderReplacement.instance.Reset();
		cachedTransform.parent = target.cameraRoot.transform;
		cachedTransform.localPosition = Vector3.zero;
		cachedTransform.localRotation = Quaternion.identity;

		var clip =  (target.normalMotion.celebration!= null)? 
			Util.ClipName (target.normalMotion.celebration)
			: Util.ClipName(target.normalMotion.idle);

		var aa = ActiveAnimation.Play(target.anim,clip,AnimationOrTween.Direction.Forward);
		
		while (aa.isPlaying)
		{
			yield return 0;
		}
	}

	public IEnumerator PlayOpeningCamera(Animation target)
	{
		if (target == null ||target.gameObject == null)
			yield break;

		float playTime = RealTime.time ;
		while (playTime > RealTime.time)
		{
			yield return 0;
		}

		// The parent and local pose are saved so they can be restored after the clip.
		var oldParent = cachedTransform.parent;
		var oldPosition = cachedTransform.localPosition;
		var oldRotation = cachedTransform.localRotation;

		cleared = true;
		ShaderReplacement.instance.Reset();
		cachedTransform.parent = target.gameObject.transform;
		cachedTransform.localPosition = Vector3.zero;
		cachedTransform.localRotation = Quaternion.identity;

		target.Play();

		// The wait counts the clip length down with scaled Time.deltaTime.
		for(float len = target.clip.length; 0f < len; len -= Time.deltaTime)
		{
			yield return 0;
		}
		cachedTransform.parent = oldParent;
		cachedTransform.localPosition = oldPosition;
		cachedTransform.localRotation = oldRotation;

		target.gameObject.SetActive(false);

		//エネミー画面シェーダを復帰
		if( Map.instance.sphericalShader)
		{
			ShaderReplacement.instance.Replace();
		}

		// Clearing the flag lets LateUpdate resume following.
		cleared = false;
	}
}
