// Stands in for UnityEngine.MonoBehaviour: base of game scripts; starts and stops coroutines (the lifecycle messages are found by name).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Lifecycle.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Lifecycle.FindMethod(GetType(), methodName, 1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			return Start((IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null), methodName);
		}

		Coroutine Start(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (m_gameObject == null || !m_gameObject.activeInHierarchy || m_destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return CoroutineRunner.Start(this, routine, methodName);
		}

		public void StopCoroutine(Coroutine routine) { CoroutineRunner.Stop(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { CoroutineRunner.Stop(this, c => c.m_routine == routine); }
		public void StopCoroutine(string methodName) { CoroutineRunner.Stop(this, c => c.m_methodName == methodName); }
		public void StopAllCoroutines() { CoroutineRunner.Stop(this, c => true); }

		public static void print(object message) { Debug.Log(message); }
	}
}
