// Stands in for UnityEngine.AsyncOperation: a background operation a coroutine can yield on (isDone, progress, completed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		static readonly List<AsyncOperation> s_watched = new List<AsyncOperation>();
		bool m_isDone, m_fired;
		float m_progress;
		Action<AsyncOperation> m_completed;

		// Stand-in: virtual so operations that finish elsewhere (web requests) can report their own state;
		// the frame driver then raises completed once isDone turns true.
		public virtual bool isDone { get { return m_isDone; } }
		public virtual float progress { get { return m_isDone ? 1f : m_progress; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		// A handler added after completion is called at once, as in Unity.
		public event Action<AsyncOperation> completed
		{
			add
			{
				if (m_fired || isDone) { m_fired = true; value?.Invoke(this); return; }
				m_completed += value;
				if (!s_watched.Contains(this)) s_watched.Add(this);
			}
			remove { m_completed -= value; }
		}

		protected internal void SetProgress(float value) { m_progress = value; }

		// Marks the operation done and raises completed.
		protected internal void Complete()
		{
			m_isDone = true;
			Fire();
		}

		void Fire()
		{
			if (m_fired) return;
			m_fired = true;
			s_watched.Remove(this);
			Action<AsyncOperation> handlers = m_completed;
			m_completed = null;
			try { handlers?.Invoke(this); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void PollCompleted()
		{
			foreach (AsyncOperation op in s_watched.ToArray())
				if (op.isDone) op.Fire();
		}

		internal static void ClearWatched() { s_watched.Clear(); }
	}
}
