// Stand-in for the engine's old script runtime: UnityScript.Lang.Array, a growable list of
// objects, and the Boo namespaces that the converted scripts only name in their usings.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		readonly List<object> items;
		public Array() { items = new List<object>(); }
		Array(IEnumerable<object> values) { items = new List<object>(values); }
		public static implicit operator Array(System.Array values) => values == null ? null : new Array(values.Cast());

		public int length => items.Count;
		public object this[int index] { get => items[index]; set => items[index] = value; }
		public void Add(object value) => items.Add(value);
		public void Push(object value) => items.Add(value);
		public object Pop() { var last = items[items.Count - 1]; items.RemoveAt(items.Count - 1); return last; }
		public void RemoveAt(int index) => items.RemoveAt(index);
		public void Clear() => items.Clear();
		public Array Concat(Array other) { var joined = new Array(items); joined.items.AddRange(other.items); return joined; }
		public void Sort(Comparison<object> comparison) => items.Sort(comparison);
		public System.Array ToBuiltin(Type type)
		{
			var array = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
			return array;
		}
		public IEnumerator GetEnumerator() => items.GetEnumerator();
	}

	static class Enumerables
	{
		internal static IEnumerable<object> Cast(this System.Array values) { foreach (var v in values) yield return v; }
	}
}

namespace Boo.Lang { static class Namespace { } }
namespace Boo.Lang.Runtime { static class Namespace { } }
