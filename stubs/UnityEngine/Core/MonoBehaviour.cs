// Stands in for UnityEngine.MonoBehaviour: base of game scripts; starts and stops coroutines (the lifecycle messages are found by name).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }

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
	}
}
