// Stand-in for the game engine's object model: objects whose destroyed state reads as null,
// game objects with their components and hierarchy, and scripts (MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;
		static int instances;
		readonly int instanceID = ++instances;
		public virtual string name { get => objectName; set => objectName = value; }
		public int GetInstanceID() => instanceID;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);
		public static void Destroy(Object o) { if (o) Engine.destroyQueue.Add(o); }
		public static void DestroyImmediate(Object o) => Engine.DestroyNow(o);
		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			if (go) go.transform.root.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true, isAsset, keep, awoken;
		public int layer;
		public string tag = "Untagged";

		public GameObject(string name) : this(name, false) { awoken = !Engine.building; }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			components.Add(new Transform { gameObject = this });
			(asset ? Engine.assets : Engine.objects).Add(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => selfActive;
		public bool activeInHierarchy => !destroyed && !isAsset && selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public bool active { get => activeInHierarchy; set => SetActive(value); }
		public Rigidbody rigidbody => GetComponent(typeof(Rigidbody)) as Rigidbody;
		public Renderer renderer => GetComponent(typeof(Renderer)) as Renderer;
		public Collider collider => GetComponent(typeof(Collider)) as Collider;

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			var before = Engine.ActiveStates(this);
			selfActive = value;
			Engine.ActivationChanged(before);
		}

		public void SetActiveRecursively(bool value)
		{
			var before = Engine.ActiveStates(this);
			foreach (var t in transform.Descendants()) t.gameObject.selfActive = value;
			Engine.ActivationChanged(before);
		}

		public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && Engine.IsNamed(c.GetType(), type));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public T[] GetComponents<T>() where T : Component => components.Where(c => !c.destroyed).OfType<T>().ToArray();

		public Component AddComponent(string type) => AddComponent(Engine.FindType(type));
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			Cloner.FillDefaults(c, 0);
			components.Add(c);
			if (awoken && activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		/// <summary>
		/// A name is compared with each object's name as a whole here, so a path such as
		/// "Parent/Child" is not walked; Unity's Find treats a name containing a slash as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
		/// <summary>
		/// A tag that no object carries gives an empty array here, even when the tag is undefined;
		/// Unity throws a UnityException for a tag not defined in its tag manager.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Rigidbody rigidbody => gameObject.rigidbody;
		public Renderer renderer => gameObject.renderer;
		public Collider collider => gameObject.collider;
		public Component GetComponent(string type) => gameObject.GetComponent(type);
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public Component[] GetComponents(Type type) => gameObject.GetComponents(type);
		public T[] GetComponents<T>() where T : Component => gameObject.GetComponents<T>();
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour m && m.awoken && gameObject.activeInHierarchy) Engine.Send(m, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public bool useGUILayout = true;
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get => parentTransform;
			// Only the world position survives a reparent here, while local rotation and scale
			// stay as they are, so world rotation and scale change with the new parent; Unity's
			// parent setter keeps world rotation and scale as well.
			set
			{
				var world = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = world;
			}
		}
		public Transform root => parentTransform == null ? this : parentTransform.root;
		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * Scale(parentTransform.lossyScale, localPosition);
			set => localPosition = parentTransform == null ? value : Unscale(parentTransform.lossyScale, Inverse(parentTransform.rotation) * (value - parentTransform.position));
		}
		public Quaternion rotation
		{
			get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform == null ? value : Inverse(parentTransform.rotation) * value;
		}
		public Vector3 lossyScale => parentTransform == null ? localScale : Scale(parentTransform.lossyScale, localScale);
		public Vector3 up
		{
			get => rotation * Vector3.up;
			// Setting up here keeps only a turn about z toward the value's x and y and drops its
			// z; Unity's setter turns the up axis onto the full 3D direction.
			set => rotation = Quaternion.Euler(0, 0, (float)Math.Atan2(-value.x, value.y) * Mathf.Rad2Deg);
		}
		public Vector3 right => rotation * Vector3.right;
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		internal IEnumerable<Transform> Descendants() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Descendants()));
		static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static Vector3 Unscale(Vector3 s, Vector3 v) => new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
