// Stands in for UnityEngine.ScriptableObject: a data object outside any scene; Awake and OnEnable run when it is created.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal bool m_live;

		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("CreateInstance: '" + type + "' is not a non-abstract ScriptableObject type.");
				return null;
			}
			var so = (ScriptableObject)Serializer.New(type);
			Serializer.Fill(so, 0);
			so.Begin();
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		// Registers the new (or cloned) object and calls its Awake then OnEnable.
		internal void Begin()
		{
			Lifecycle.s_scriptableObjects.Add(this);
			Messages m = Messages.Of(GetType());
			Lifecycle.Call(this, m.Awake);
			if (m_destroyed) return;
			m_live = true;
			Lifecycle.Call(this, m.OnEnable);
		}
	}
}
