using UnityEngine;

public class OnCollisionEffect : MonoBehaviour {

	public enum Type
	{
		Parent,
		ContactPoint
	}
	
	public GameObject effect;

	/// <summary>
	/// Defaults to layers 15 and 16.
	/// </summary>
	public LayerMask mask = LayerSettings.PLAYER_UNIT_MASK | LayerSettings.ENEMY_UNIT_MASK;
	public bool destroyOnCollision = false;
	public Type type = Type.Parent;
	public float collisionSpeed = 2.0f;

	void OnCollisionEnter(Collision collision)
	{
		// Ignores collisions with objects whose layer is outside the mask.
		if((mask.value & (1<<collision.gameObject.layer))==0)
		{
			return;
		}
		
		RaycastHit hit;
		// Compares the speed of the two bodies relative to each other, not this object's own
		// speed.
		if (collision.relativeVelocity.magnitude > collisionSpeed)
		{
			// Regular effect mode
			if (type == Type.Parent)
			{
				// Spawn the collision effect
				Instantiate(effect, transform.position, transform.rotation);

			}
			// Contact Point Mode
			else if (type == Type.ContactPoint)
			{
				// Perform a raycast to find the exact hit position and normal
				if(collision.collider.Raycast(new Ray(collision.contacts[0].point - collision.contacts[0].normal * 10, collision.contacts[0].normal), out hit, float.MaxValue))
				{
						// Spawn the collision effect
						Instantiate(effect, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
				}
				else
				{
					// Spawn the collision effect
					Instantiate(effect, collision.contacts[0].point, Quaternion.FromToRotation(Vector3.up, -collision.contacts[0].normal));
				}
				
			}
			// Remove particles on collision.
			if (destroyOnCollision)
			{
				// Destroys this whole object, not only the component.
				Destroy(gameObject);
			}	
		}
	}
}
