// Stand-in for the Unity engine: AsyncOperation and ResourceRequest.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Only 0 or 1 here, whereas Unity's progress rises step by step while the operation runs.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
