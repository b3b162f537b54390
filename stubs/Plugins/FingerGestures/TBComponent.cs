// Stand-in for the FingerGestures toolbox: TBComponent, the base of the per-object gesture components.
using UnityEngine;

public abstract class TBComponent : MonoBehaviour
{
	public delegate void EventHandler<T>(T sender) where T : TBComponent;

	public class Message
	{
		public bool enabled = true;
		public string methodName;

		public Message(string methodName)
		{
			this.methodName = methodName;
		}
	}

	public int FingerIndex { get; protected set; }
	public Vector2 FingerPos { get; protected set; }

	// Sends the message's method to this object's scripts, with this component as the argument.
	protected bool Send(Message msg)
	{
		if (!msg.enabled)
		{
			return false;
		}
		gameObject.SendMessage(msg.methodName, this, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
