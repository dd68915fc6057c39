// Stands in for UnityEngine.AsyncOperation: a background operation a coroutine can yield on (isDone, progress).
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool m_isDone;
		float m_progress;

		// Stand-in: virtual so operations that finish elsewhere (web requests) can report their own state.
		public virtual bool isDone { get { return m_isDone; } }
		public virtual float progress { get { return m_isDone ? 1f : m_progress; } }
		public bool allowSceneActivation { get; set; } = true;

		protected internal void SetProgress(float value) { m_progress = value; }

		// Marks the operation done.
		protected internal void Complete() { m_isDone = true; }
	}
}
