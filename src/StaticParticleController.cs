/*
 * Runs a particle effect for a fixed lifetime after each spawn. Spawn or SpawnPosition places and
 * activates the object and starts the clock. Once _LifeTimeSec passes, Update deactivates a
 * non-looping effect. A looping effect instead has looping turned off and marked as suspended, so
 * its running particles can finish; the next spawn turns looping back on and replays it.
 */
using UnityEngine;

public class StaticParticleController : MonoBehaviour
{
	#region SerializeField
	[SerializeField] private ParticleSystem _ParticleSystem = null;
	[SerializeField] private float _LifeTimeSec = 1f;
	#endregion SerializeField

	#region enum
	private enum State
	{
		None,
		Play,
		Stop,
	}
	#endregion enum

	#region private variable 
	private float _StartTimeSec = 0f;
	private State _State = State.None;
	private bool _LoopSuspended = false;
	#endregion private variable

	#region public method
	public bool Loop
	{
		get { return this.GetParticleSystem().loop; }
		set { this.GetParticleSystem().loop = value; }
	}

	#region Spawnに渡した位置を更新する場合
	public void SetPosition(Vector3 position)
	{
		transform.position = position;
	}
	#endregion 

	public void Spawn(Vector3 localPosition)
	{
		transform.localPosition = localPosition;
		// Each spawn restarts the clock, so repeated spawns keep the effect alive.
		_StartTimeSec = Time.time;
		_State = State.Play;
		gameObject.SetActive(true);
		this.RestoreLoop();
	}

	public void SpawnPosition(Vector3 position)
	{
		transform.position = position;
		_StartTimeSec = Time.time;
		_State = State.Play;
		gameObject.SetActive(true);
		this.RestoreLoop();
	}

	public ParticleSystem GetParticleSystem()
	{
		// Falls back to the first ParticleSystem in the children when the field is unassigned.
		return _ParticleSystem ? _ParticleSystem : this.GetComponentInChildren<ParticleSystem>();
	}

	private void RestoreLoop()
	{
		if (!_LoopSuspended) {
			return;
		}
		_LoopSuspended = false;
		Loop = true;
		this.GetParticleSystem().Play();
	}
	#endregion

	#region MonoBehaviour Method
	private void Update()
	{
		// Only the first expiry after a spawn acts, since the state then moves to Stop.
		if (_State == State.Play && (Time.time - _StartTimeSec) >= _LifeTimeSec) {
			if (Loop) {
				_LoopSuspended = true;
				Loop = false;
			} else {
				gameObject.SetActive(false);
			}
			_State = State.Stop;
		}
	}
	#endregion
}
