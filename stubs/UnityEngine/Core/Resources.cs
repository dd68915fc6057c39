// Stands in for UnityEngine.Resources: assets by path under a "Resources" folder; the host registers them (Register is stand-in only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly List<KeyValuePair<string, Object>> s_assets = new List<KeyValuePair<string, Object>>();

		// Paths are relative to the Resources folder, '/'-separated and without extension, as Unity takes them.
		static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		/// <summary>Stand-in only (not Unity's): makes an asset loadable at this path.</summary>
		public static void Register(string path, Object asset) { s_assets.Add(new KeyValuePair<string, Object>(Normalize(path), asset)); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string p = Normalize(path);
			foreach (KeyValuePair<string, Object> a in s_assets)
				if (a.Key == p && a.Value != null && systemTypeInstance.IsInstanceOfType(a.Value)) return a.Value;
			return null;
		}

		// Every asset at the path or in the folder below it.
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).ConvertAll(o => (T)o).ToArray(); }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)).ToArray(); }
		static List<Object> LoadAll(string path, Type type)
		{
			string p = Normalize(path);
			var found = new List<Object>();
			foreach (KeyValuePair<string, Object> a in s_assets)
				if ((p.Length == 0 || a.Key == p || a.Key.StartsWith(p + "/")) && a.Value != null && type.IsInstanceOfType(a.Value)) found.Add(a.Value);
			return found;
		}

		// Registered assets stay registered; there is nothing else to free.
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

		internal static void Clear() { s_assets.Clear(); }
	}
}
