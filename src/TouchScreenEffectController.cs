/*
 * Shows touch feedback particles on finger input through FingerGestures events. A press shows a
 * one-shot touch effect at the finger, moves keep a looping trace effect spawned at the finger,
 * and lifting turns the trace's looping off. Screen positions become world positions through the
 * UI camera.
 */
using UnityEngine;

public class TouchScreenEffectController : MonoBehaviour
{
	#region SerializeField
	[SerializeField] private StaticParticleController _TouchEffect = null;
	[SerializeField] private StaticParticleController _TraceEffect = null;
	[SerializeField] private Camera _UICamera = null;
	#endregion SerializeField

	#region MonoBehaviour Method
	private void Awake()
	{
		_TouchEffect.gameObject.SetActive(false);
		_TraceEffect.gameObject.SetActive(false);
	}

	/// <summary>
	/// Handlers are added on enable and removed on disable, so a disabled controller spawns
	/// nothing.
	/// </summary>
	private void OnEnable()
	{
		OnFingerEnable();
	}
	
	private void OnDisable()
	{
		OnFingerDisable();
	}

	private void OnFingerEnable()
	{
		FingerGestures.OnFingerDown += OnFingerDown;
		FingerGestures.OnFingerMove += OnFingerMove;
		FingerGestures.OnFingerUp += OnFingerUp;
	}
	
	private void OnFingerDisable()
	{
		FingerGestures.OnFingerDown -= OnFingerDown;
		FingerGestures.OnFingerMove -= OnFingerMove;
		FingerGestures.OnFingerUp -= OnFingerUp;
	}
	#endregion

	#region private method
	private void OnFingerDown(int fingerIndex, Vector2 fingerPos)
	{
		// A new press hides any trace left from the previous drag before the touch effect spawns.
		_TouchEffect.gameObject.SetActive(false);
		_TraceEffect.gameObject.SetActive(false);

		SpawnParticle(_TouchEffect, fingerPos);
	}

	private void OnFingerMove(int fingerIndex, Vector2 fingerPos)
	{
		// Looping is set on before each spawn, and every move restarts the trace's lifetime clock,
		// so the trace stays on while the finger moves.
		_TraceEffect.Loop = true;
		SpawnParticle(_TraceEffect, fingerPos);
	}
	
	private void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		// Turning looping off lets the trace stop instead of repeating. If its lifetime is still
		// running, its controller deactivates it when that ends.
		_TraceEffect.Loop = false;
	}
	
	private void SpawnParticle(StaticParticleController particle, Vector2 screenPos)
	{
		// No particle is spawned without a UI camera; the screen position is passed with z 0.
		if (_UICamera != null) {
			var worldPos = _UICamera.ScreenToWorldPoint(screenPos);
			particle.SpawnPosition(worldPos);
		}
	}
	#endregion
}
