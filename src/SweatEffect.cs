/*
 * Pins an effect to its target's position plus offset after each frame's updates and destroys
 * itself once the target is gone. Depending on game and movie state, it hides the effect or turns
 * it toward the active camera.
 */
using UnityEngine;

public class SweatEffect : MonoBehaviour
{
	public Transform target { get; set; }
	public Vector3 offset;
	Transform		cachedTransform;
	
	void Awake()
	{
		cachedTransform = transform;
	}
	
	void LateUpdate()
	{
		if (target == null)
		{
			Destroy(this.gameObject);
			return;
		}
		
		cachedTransform.position = target.position + offset;
		Renderer r = GetComponent<Renderer>();
		
		// Branch order sets priority: the non-InGame check beats skill movies, which beat stage
		// movies, which beat the main camera.
		if ((GameController.instance != null) && (GameController.instance.state != GameController.State.InGame))
		{
			if (r != null)
				r.enabled = false;
		}
		else if ((SkillMovieController.instance != null) && (SkillMovieController.instance.Playing))
		{
			if (r != null)
				r.enabled = true;
			
			cachedTransform.transform.forward = SkillMovieController.instance.GetMovieCamera().transform.forward;
		}
		else if (StageMovieController.instance.Playing)
		{
			if (r != null)
				r.enabled = false;
		}
		else if (CameraController.instance != null)
		{
			if (r != null)
				r.enabled = true;
			
			cachedTransform.transform.forward = CameraController.instance.cachedTransform.forward;
		}
	}
}
