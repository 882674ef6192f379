// Stand-in for the game engine's serializer: fills script fields as it does when a script is
// added, and copies them when an object is instantiated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Clones a GameObject tree in two passes: the objects and live components are built and mapped
	/// to their copies first, then fields are copied through that map, so references into the tree
	/// lead to the clones.
	/// </summary>
	internal static class Cloner
	{
		/// <summary>
		/// Unity's serializer goes ten levels deep; nesting here stops at seven.
		/// </summary>
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		/// <summary>Public or [SerializeField] instance fields, down to the engine's own base classes.</summary>
		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var found)) return found;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && Supported(f.FieldType)));
			return fieldCache[type] = list.ToArray();
		}

		static bool IsData(Type t) => t.IsClass && !t.IsArray && t.IsSerializable && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t)
			&& t != typeof(string) && !(t.Namespace ?? "").StartsWith("System");

		/// <summary>
		/// Generic fields such as List&lt;T&gt; are skipped here, so they are neither filled nor
		/// copied; Unity serializes List&lt;T&gt; of supported types.
		/// </summary>
		static bool Supported(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && !t.IsGenericType)
			|| typeof(Object).IsAssignableFrom(t) || IsData(t) || (t.IsArray && Supported(t.GetElementType()));

		/// <summary>A [Serializable] class field is never null and a null array becomes empty.</summary>
		internal static void FillDefaults(object target, int depth)
		{
			if (depth > MaxDepth) return;
			foreach (var f in Fields(target.GetType()))
			{
				var value = f.GetValue(target);
				if (f.FieldType.IsArray)
				{
					var array = (Array)value ?? Array.CreateInstance(f.FieldType.GetElementType(), 0);
					if (IsData(f.FieldType.GetElementType()))
						for (int i = 0; i < array.Length; i++) array.SetValue(Filled(array.GetValue(i), f.FieldType.GetElementType(), depth), i);
					f.SetValue(target, array);
				}
				else if (IsData(f.FieldType)) f.SetValue(target, Filled(value, f.FieldType, depth));
			}
		}

		static object Filled(object value, Type type, int depth)
		{
			if (depth >= MaxDepth) return value;
			value ??= Activator.CreateInstance(type, true);
			FillDefaults(value, depth + 1);
			return value;
		}

		static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			if (value is Array array)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), type.GetElementType(), map, depth), i);
				return copy;
			}
			if (IsData(type) && depth < MaxDepth)
			{
				if (value == null) return Filled(null, type, depth);
				var copy = Activator.CreateInstance(value.GetType(), true);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in Fields(source.GetType())) f.SetValue(target, Copy(f.GetValue(source), f.FieldType, map, depth));
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			var component = original as Component;
			var go = original as GameObject ?? component?.gameObject;
			if (go == null) return original;
			var map = new Dictionary<Object, Object>();
			var created = new List<GameObject>();
			var root = CloneTree(go.transform, null, map, created);
			if (position is Vector3 p) root.transform.position = p;
			if (rotation is Quaternion r) root.transform.rotation = r;
			foreach (var pair in map.ToList())
				if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map, 0);
			Engine.Activate(created);
			return component != null ? map[component] : root;
		}

		static GameObject CloneTree(Transform source, Transform parent, Dictionary<Object, Object> map, List<GameObject> created)
		{
			var src = source.gameObject;
			var copy = new GameObject(parent == null ? src.name + "(Clone)" : src.name, false)
				{ layer = src.layer, tag = src.tag, selfActive = src.selfActive };
			created.Add(copy);
			map[src] = copy;
			map[source] = copy.transform;
			if (parent != null) copy.transform.parent = parent;
			copy.transform.localPosition = source.localPosition;
			copy.transform.localRotation = source.localRotation;
			copy.transform.localScale = source.localScale;
			foreach (var c in src.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				var cc = (Component)Activator.CreateInstance(c.GetType());
				cc.gameObject = copy;
				if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source) CloneTree(child, copy.transform, map, created);
			return copy;
		}
	}
}
