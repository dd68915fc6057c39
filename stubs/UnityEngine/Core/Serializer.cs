// Stand-in machinery (not a Unity type): what Unity's serializer does for scripts. Fills serialized fields left null
// (AddComponent, CreateInstance, Instantiate) and copies objects for Instantiate (serialized fields deep-copied by value,
// references into the copied hierarchy re-pointed at the copies, other objects (assets) shared).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

// [Serializable] and [NonSerialized] are what Unity reads, so the (obsolete for .NET formatters) flags are used on purpose.
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	internal static class Serializer
	{
		const int MaxDepth = 10;
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_copyFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> s_fillFields = new Dictionary<Type, FieldInfo[]>();

		static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }
		// The core classes keep their own state (name, hierarchy, lifecycle); it is copied explicitly, not field by field.
		static bool IsCore(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(ScriptableObject) || t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform);
		}
		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		// A [Serializable] class of the game or the engine (not the .NET library's, not an Object, not a delegate).
		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsSerializable && !t.ContainsGenericParameters && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
		}
		static bool IsSerializableStruct(Type t) { return t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.IsSerializable && t.Assembly != typeof(object).Assembly; }

		// Field types Unity's serializer keeps: primitives, enums, strings, Object references, engine structs,
		// [Serializable] classes and structs, and one-dimensional arrays and Lists of those.
		static bool Keeps(Type t, bool inCollection = false)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return !inCollection && t.GetArrayRank() == 1 && Keeps(t.GetElementType(), true);
			if (IsList(t)) return !inCollection && Keeps(t.GetGenericArguments()[0], true);
			if (IsEngine(t) && t.IsValueType) return true;
			return IsSerializableClass(t) || IsSerializableStruct(t);
		}

		// Serialized fields of a script type: public or [SerializeField], not static, readonly or [NonSerialized], of a kept type.
		// The engine's own component and asset classes (in this assembly) have all their fields copied, except [NonSerialized] ones.
		static FieldInfo[] Fields(Type type, bool forCopy)
		{
			Dictionary<Type, FieldInfo[]> cache = forCopy ? s_copyFields : s_fillFields;
			if (cache.TryGetValue(type, out FieldInfo[] found)) return found;
			var list = new List<FieldInfo>();
			for (Type k = type; k != null && k != typeof(object) && !IsCore(k); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Declared))
				{
					if (f.IsNotSerialized) continue;
					bool serialized = !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Keeps(f.FieldType);
					if (serialized || (forCopy && IsEngine(k))) list.Add(f);
				}
			return cache[type] = list.ToArray();
		}

		internal static object New(Type t)
		{
			return t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// --- Fill ---
		internal static void Fill(object obj, int depth)
		{
			if (depth > MaxDepth) return;
			foreach (FieldInfo f in Fields(obj.GetType(), false))
			{
				Type t = f.FieldType;
				object v = f.GetValue(obj);
				if (v == null)
				{
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (IsList(t) || IsSerializableClass(t)) v = New(t);
					else continue;
					f.SetValue(obj, v);
				}
				if (IsSerializableClass(t))
					Fill(v, depth + 1);
				else if (IsSerializableStruct(t) && !IsEngine(t))
				{
					Fill(v, depth + 1);
					f.SetValue(obj, v);
				}
				else if (v is IList items && (t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null) is Type e && IsSerializableClass(e))
					for (int i = 0; i < items.Count; i++)
					{
						if (items[i] == null) items[i] = New(e);
						Fill(items[i], depth + 1);
					}
			}
		}

		// --- Copy ---
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType(), true))
				f.SetValue(to, Copy(f.GetValue(from), map, depth, IsEngine(f.DeclaringType)));
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth, bool engine)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (depth > MaxDepth) return null;
			if (t.IsValueType)
			{
				if (IsSerializableStruct(t) && !IsEngine(t)) CopyFields(v, v, map, depth + 1);
				return v;
			}
			if (v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1, engine), i);
				return r;
			}
			if (IsList(t))
			{
				var src = (IList)v;
				var r = (IList)Activator.CreateInstance(t, src.Count);
				foreach (object item in src) r.Add(Copy(item, map, depth + 1, engine));
				return r;
			}
			if (IsSerializableClass(t))
			{
				object r = New(t);
				CopyFields(v, r, map, depth + 1);
				return r;
			}
			if (!engine) return v;
			// Engine-internal state: delegates re-pointed at copied targets, collections copied, anything else shared.
			if (v is Delegate d)
			{
				Delegate r = null;
				foreach (Delegate part in d.GetInvocationList())
					r = Delegate.Combine(r, part.Target is Object target && map.TryGetValue(target, out Object to)
						? Delegate.CreateDelegate(part.GetType(), to, part.Method) : part);
				return r;
			}
			if (t.Namespace == "System.Collections.Generic")
				foreach (ConstructorInfo c in t.GetConstructors())
				{
					ParameterInfo[] ps = c.GetParameters();
					if (ps.Length == 1 && ps[0].ParameterType.IsInterface && ps[0].ParameterType.IsAssignableFrom(t)) return c.Invoke(new[] { v });
				}
			return v;
		}

		// Instantiate of an Object outside any hierarchy (ScriptableObject, material, ...): a copy by the same rules.
		internal static Object CloneObject(Object original)
		{
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var copy = (Object)New(original.GetType());
			map[original] = copy;
			CopyFields(original, copy, map, 0);
			copy.m_name = original.m_name + "(Clone)";
			copy.m_destroyed = copy.m_destroying = false;
			Fill(copy, 0);
			(copy as ScriptableObject)?.Begin();
			return copy;
		}

		// Instantiate of a GameObject (or one of its components): the whole hierarchy copied, returned inactive for the caller
		// to place and activate. Returns the copy of the original (the root, or the matching component).
		internal static Object CloneHierarchy(Object original, GameObject source, out GameObject root)
		{
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var components = new List<Component>();
			root = CloneTree(source, null, map, components);
			root.m_name = source.m_name + "(Clone)";
			root.m_activeSelf = false;
			root.m_transform.m_localPosition = source.m_transform.position;
			root.m_transform.m_localRotation = source.m_transform.rotation;
			foreach (Component c in components)
			{
				CopyFields(c, map[c], map, 0);
				Fill(map[c], 0);
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> components)
		{
			var go = new GameObject(src.m_name);
			if (src.m_transform is RectTransform srt)
			{
				go.MakeRectTransform();
				var rt = (RectTransform)go.m_transform;
				rt.m_anchorMin = srt.m_anchorMin;
				rt.m_anchorMax = srt.m_anchorMax;
				rt.m_pivot = srt.m_pivot;
				rt.m_sizeDelta = srt.m_sizeDelta;
			}
			Transform t = go.m_transform;
			t.m_localPosition = src.m_transform.m_localPosition;
			t.m_localRotation = src.m_transform.m_localRotation;
			t.m_localScale = src.m_transform.m_localScale;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			go.m_activeSelf = src.m_activeSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			map[src.m_transform] = t;
			foreach (Component c in src.m_components)
			{
				if (c is Transform) continue;
				var copy = (Component)New(c.GetType());
				copy.m_gameObject = go;
				if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
				go.m_components.Add(copy);
				Lifecycle.Register(copy);
				map[c] = copy;
				components.Add(c);
			}
			foreach (Transform child in src.m_transform.m_children)
				CloneTree(child.m_gameObject, t, map, components);
			return go;
		}
	}
}
