// Stand-in for the game engine's built-in components and assets: bodies, sphere colliders,
// renderers with materials and blank textures, text, audio, camera, joints and emitters.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Built-in components here are mostly plain fields; material getters copy the material per
	/// component on first use.
	/// </summary>
	public enum RigidbodyConstraints { None = 0, FreezePosition = 14, FreezeRotationZ = 64 }
	public enum PhysicMaterialCombine { Average, Minimum, Multiply, Maximum }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		internal bool sleeping;
		public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() => sleeping = false;
		public bool IsSleeping() => sleeping;
		/// <summary>
		/// Moves the transform at once; Unity's MovePosition takes effect during the next physics
		/// step.
		/// </summary>
		public void MovePosition(Vector3 position) => transform.position = position;
	}

	public class PhysicMaterial : Object
	{
		public float bounciness;
		public PhysicMaterialCombine bounceCombine;
	}

	/// <summary>A sphere of diameter transform.localScale.x around its object.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		[SerializeField] PhysicMaterial shared;
		PhysicMaterial own;
		/// <summary>The collider's own copy of the material it was given, made on first use.</summary>
		public PhysicMaterial material { get => own ??= new PhysicMaterial { bounciness = shared?.bounciness ?? 0, bounceCombine = shared?.bounceCombine ?? 0 }; set { shared = value; own = null; } }
		internal float radius => Mathf.Abs(transform.lossyScale.x) * 0.5f;
	}

	public class SphereCollider : Collider { }

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		/// <summary>A blank placeholder of that size.</summary>
		public Texture2D(int width, int height) { this.width = width; this.height = height; name = "texture"; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		/// <summary>
		/// The string becomes the name here; Unity's string constructor takes shader source.
		/// </summary>
		public Material(string name) { this.name = name; properties["_Color"] = Color.white; properties["_MainTex"] = null; }
		public Material(Material source) { name = source.name; foreach (var p in source.properties) properties[p.Key] = p.Value; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => properties["_MainTex"] as Texture; set => properties["_MainTex"] = value; }
		public bool HasProperty(string property) => properties.ContainsKey(property);
		public Color GetColor(string property) => properties.TryGetValue(property, out var c) && c is Color color ? color : new Color(0, 0, 0, 0);
		public void SetColor(string property, Color value) => properties[property] = value;
		public void SetTexture(string property, Texture value) => properties[property] = value;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] Material shared;
		bool owned;
		public Material sharedMaterial { get => shared; set { shared = value; owned = false; } }
		/// <summary>The renderer's own copy of its material, made on first use.</summary>
		public Material material
		{
			get { if (!owned && shared != null) { shared = new Material(shared); owned = true; } return shared; }
			set { shared = value; owned = false; }
		}
		public bool isVisible => enabled && gameObject.activeInHierarchy && Camera.InView(transform);
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text;
	}

	public class GUIText : Behaviour
	{
		public string text;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public int timeSamples;
		/// <summary>
		/// Play and Stop are empty; Unity plays and stops the clip.
		/// </summary>
		public void Play() { }
		public void Stop() { }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public int pixelHeight => Screen.height;
		/// <summary>
		/// Unity picks the first enabled camera tagged MainCamera; this takes the first Camera on
		/// an active object, ignoring tag and enabled state.
		/// </summary>
		public static Camera main => Engine.FindComponent<Camera>();

		/// <summary>True when the object's bounds overlap the main camera's orthographic view.</summary>
		internal static bool InView(Transform t)
		{
			var cam = main;
			if (cam == null) return false;
			float halfHeight = cam.orthographicSize, halfWidth = halfHeight * Screen.width / Screen.height;
			Vector3 c = cam.transform.position, p = t.position, s = t.lossyScale;
			return Mathf.Abs(p.x - c.x) <= halfWidth + Mathf.Abs(s.x) / 2 && Mathf.Abs(p.y - c.y) <= halfHeight + Mathf.Abs(s.y) / 2;
		}
	}

	public struct JointLimits
	{
		public float min, max, minBounce, maxBounce;
	}

	public class HingeJoint : Component
	{
		public Rigidbody connectedBody;
		public JointLimits limits;
	}

	public class ParticleEmitter : Component
	{
		public float minSize = 0.1f, maxSize = 0.1f;
		public Vector3 worldVelocity, localVelocity, rndVelocity;
	}
}
