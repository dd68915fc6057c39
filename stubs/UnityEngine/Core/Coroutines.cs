// Stands in for Unity's coroutine types (YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction)
// and the engine's coroutine scheduler that the frame driver steps.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// A yield value that keeps the coroutine waiting while keepWaiting is true (checked once per frame).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	// A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what the top one waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_wakeTime;
		internal int m_yieldFrame;
		internal bool m_done;

		internal Coroutine() { }
	}

	internal static class CoroutineRunner
	{
		static readonly List<Coroutine> s_running = new List<Coroutine>();

		// Runs the routine at once up to its first yield, as StartCoroutine does.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
			c.m_stack.Push(routine);
			s_running.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_done)
			{
				IEnumerator top = c.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					c.m_done = true;
					break;
				}
				if (c.m_done) break;
				if (!more)
				{
					c.m_stack.Pop();
					c.m_done = c.m_stack.Count == 0;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction))
				{
					c.m_stack.Push(nested);
					continue;
				}
				c.m_wait = y;
				c.m_yieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) c.m_wakeTime = Time.time + w.m_Seconds;
				return;
			}
			c.m_wait = null;
			// Those waiting on this coroutine go on at once, as in Unity.
			foreach (Coroutine w in s_running.ToArray())
				if (!w.m_done && w.m_wait == (object)c) Advance(w);
		}

		// Resumes the coroutines whose wait is over: after Update (yielded in an earlier frame), or at the end of the frame (WaitForEndOfFrame).
		internal static void Step(bool endOfFrame)
		{
			for (int i = 0, n = s_running.Count; i < n; i++)
			{
				Coroutine c = s_running[i];
				if (c.m_done || (c.m_wait is WaitForEndOfFrame) != endOfFrame) continue;
				if (!endOfFrame && c.m_yieldFrame >= Time.frameCount) continue;
				if (c.m_owner.m_destroyed) { c.m_done = true; continue; }
				bool ready;
				switch (c.m_wait)
				{
					case WaitForSeconds _: ready = Time.time >= c.m_wakeTime - 1e-4f; break;
					case Coroutine other: ready = other.m_done; break;
					case AsyncOperation op: ready = op.isDone; break;
					case CustomYieldInstruction custom: ready = !custom.keepWaiting; break;
					default: ready = true; break;
				}
				if (ready) Advance(c);
			}
			if (endOfFrame) s_running.RemoveAll(c => c.m_done);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_running)
				if (!c.m_done && ReferenceEquals(c.m_owner, owner) && match(c)) c.m_done = true;
		}

		internal static void Clear() { s_running.Clear(); }
	}
}
