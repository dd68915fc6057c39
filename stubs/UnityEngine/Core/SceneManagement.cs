// Stands in for UnityEngine.SceneManagement: scenes are builder callbacks the host registers (RegisterScene is stand-in only);
// loading one, at the start of the next frame as in Unity, destroys the current scene's objects (Single) and runs its builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public class SceneManager
	{
		static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, LoadSceneMode>> s_pending = new List<KeyValuePair<string, LoadSceneMode>>();
		static readonly List<AsyncOperation> s_pendingOps = new List<AsyncOperation>();
		static string s_active;

		/// <summary>Stand-in only (not Unity's): the code that makes the objects of a scene, run when the scene loads.</summary>
		public static void RegisterScene(string name, Action build) { s_builders[name] = build; }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode, null); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			return Queue(sceneName, mode, op) ? op : null;
		}

		// Accepts the registered name or a path to it ("Assets/Scenes/Main.unity").
		static string Resolve(string sceneName)
		{
			if (sceneName == null) return null;
			if (s_builders.ContainsKey(sceneName)) return sceneName;
			string shortName = System.IO.Path.GetFileNameWithoutExtension(sceneName);
			return s_builders.ContainsKey(shortName) ? shortName : null;
		}

		static bool Queue(string sceneName, LoadSceneMode mode, AsyncOperation op)
		{
			string name = Resolve(sceneName);
			if (name == null)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			s_pending.Add(new KeyValuePair<string, LoadSceneMode>(name, mode));
			s_pendingOps.Add(op);
			return true;
		}

		// Called by the frame driver: loads queued scenes in order; an async load waits (at progress 0.9) while allowSceneActivation is false.
		internal static void ProcessPending()
		{
			while (s_pending.Count > 0)
			{
				AsyncOperation op = s_pendingOps[0];
				if (op != null && !op.allowSceneActivation)
				{
					op.SetProgress(0.9f);
					return;
				}
				KeyValuePair<string, LoadSceneMode> load = s_pending[0];
				s_pending.RemoveAt(0);
				s_pendingOps.RemoveAt(0);
				if (load.Value == LoadSceneMode.Single)
				{
					foreach (GameObject go in Lifecycle.s_gameObjects.ToArray())
						if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad) Lifecycle.DestroyNow(go);
					s_active = load.Key;
				}
				try { s_builders[load.Key](); }
				catch (Exception e) { Debug.LogException(e); }
				op?.Complete();
			}
		}

		internal static void Clear()
		{
			s_builders.Clear();
			s_pending.Clear();
			s_pendingOps.Clear();
			s_active = null;
		}
	}
}
