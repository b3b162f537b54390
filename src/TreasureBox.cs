/*
 * A treasure box that falls from the controller's drop height onto its spawn point. If it holds a
 * mimic, the mimic unit is moved to the box and activated once the leader comes within
 * mimicDistance, and the box is removed. When the leader enters its trigger, the box is destroyed;
 * the pickup is reported to the controller only when no mimic is set.
 */
using UnityEngine;

public class TreasureBox : MonoBehaviour
{
	public Treasure treasure { get; set; }
	public UnitController mimic { get; set; }
	
	Transform cachedTransform = null;
	Vector3 targetPos = Vector3.zero;
	float height = 0f;
	float speed = 0f;
	
	void Start()
	{
		cachedTransform = transform;
		targetPos = cachedTransform.position;
		height = TreasureBoxController.instance.treasureBoxDropHeight;
		cachedTransform.position = targetPos + Vector3.up * height;
	}
		
	void Update()
	{
		if (height > 0f)
		{
			// Speed and height are stepped by gravity each frame until height reaches zero or
			// below; the box is then snapped to targetPos and stops moving.
			speed += Physics.gravity.y * Time.deltaTime;
			height += speed * Time.deltaTime;
			if (height > 0f)
				cachedTransform.position = targetPos + Vector3.up * height;
			else
				cachedTransform.position = targetPos;
		}
		if (mimic != null)
		{
			float d = Vector3.Distance(cachedTransform.position, GameController.instance.leader.cachedTransform.position);
			if (d < TreasureBoxController.instance.mimicDistance)
			{
				mimic.cachedTransform.position = cachedTransform.position;
				mimic.cachedTransform.rotation = cachedTransform.rotation;
				// The mimic is registered with the buff controller only when one exists.
				mimic.UnitSetActive();
				if (BuffController.instance != null)
					BuffController.instance.OnEntry(mimic);
				Destroy(this.gameObject);
			}
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		UnitController u = NGUITools.FindInParents<UnitController>(collider.transform);
		if ((u != null) && (u.isLeader))
		{
			if (mimic == null)
			{
				TreasureBoxController.instance.PickupBox(treasure, this);
			}
			Destroy(this.gameObject);
		}
	}
}
