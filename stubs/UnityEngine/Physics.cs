// Stand-in for the game engine's physics: plain motion under gravity and sphere contacts,
// no physics engine. Bodies are moved, contacts reported, and two colliders that meet exchange
// their velocities along the contact normal by their masses and bounciness.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
		public Collider collider { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
	}

	public static class LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Bullets", "CollideNone", "Balls", "Gun", "Walls", "Shield" };
		public static int NameToLayer(string name) => System.Array.IndexOf(names, name);
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
		{
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
			else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}
		public static bool GetIgnoreLayerCollision(int a, int b) => ignored.Contains((a, b));

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) =>
			Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Distance(c.transform.position, position) <= radius + c.radius).ToArray();

		static IEnumerable<Collider> Colliders() => Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Collider>()).Where(c => c.enabled);
		static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

		internal static void Reset() { ignored.Clear(); touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }

		/// <summary>One fixed step: gravity and motion for awake bodies (not moved while their position is frozen), then contact messages.</summary>
		internal static void Step(float dt)
		{
			foreach (var body in Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.rigidbody).Where(b => b != null && !b.sleeping).ToList())
			{
				if (body.useGravity) body.velocity += gravity * dt;
				if (body.drag > 0) body.velocity *= Mathf.Clamp01(1 - body.drag * dt);
				if (!Frozen(body)) body.transform.position += body.velocity * dt;
				if ((body.constraints & RigidbodyConstraints.FreezeRotationZ) == 0 && body.angularVelocity.z != 0)
					body.transform.rotation = Quaternion.Euler(0, 0, body.angularVelocity.z * dt * Mathf.Rad2Deg) * body.transform.rotation;
			}
			var all = Colliders().ToList();
			var moving = all.Where(c => c.rigidbody != null && !c.rigidbody.sleeping).ToList();
			var now = new HashSet<(Collider, Collider)>();
			foreach (var a in moving)
				foreach (var b in all)
				{
					if (a == b || a.gameObject == b.gameObject || (moving.Contains(b) && b.GetHashCode() < a.GetHashCode())) continue;
					if (ignored.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
					if (Distance(a.transform.position, b.transform.position) > a.radius + b.radius) continue;
					var pair = touching.Contains((b, a)) ? (b, a) : (a, b);
					now.Add(pair);
				}
			var before = touching;
			touching = now;
			foreach (var pair in now.ToList())
				Report(pair, before.Contains(pair) ? "OnCollisionStay" : "OnCollisionEnter");
			foreach (var pair in before.Where(p => !now.Contains(p)).ToList())
				Report(pair, "OnCollisionExit");
		}

		static void Report((Collider a, Collider b) pair, string message)
		{
			if (!pair.a || !pair.b) return;
			Collision seenByA = Contact(pair.a, pair.b), seenByB = Contact(pair.b, pair.a);
			if (message == "OnCollisionEnter") Bounce(pair.a, pair.b);
			Engine.SendAll(pair.a.gameObject, message, seenByA);
			Engine.SendAll(pair.b.gameObject, message, seenByB);
		}

		/// <summary>The response when two colliders meet: velocities along the normal in the plane of play
		/// exchanged by mass, with the combined bounciness; a collider without an awake body, or whose body's
		/// position is frozen, does not move.</summary>
		static void Bounce(Collider a, Collider b)
		{
			Rigidbody ra = Movable(a), rb = Movable(b);
			var normal = ((Vector3)(Vector2)(b.transform.position - a.transform.position)).normalized;
			if ((ra == null && rb == null) || normal == Vector3.zero) return;
			float closing = (ra ? Vector3.Dot(ra.velocity, normal) : 0) - (rb ? Vector3.Dot(rb.velocity, normal) : 0);
			if (closing <= 0) return;
			float change = (1 + Bounciness(a.material, b.material)) * closing;
			float shareA = ra == null ? 0 : rb == null ? 1 : rb.mass / (ra.mass + rb.mass);
			if (ra) ra.velocity -= normal * (change * shareA);
			if (rb) rb.velocity += normal * (change * (1 - shareA));
		}

		static Rigidbody Movable(Collider c) => c.rigidbody != null && !c.rigidbody.sleeping && !Frozen(c.rigidbody) ? c.rigidbody : null;
		static bool Frozen(Rigidbody body) => (body.constraints & RigidbodyConstraints.FreezePosition) != 0;

		/// <summary>The two materials' bounciness, combined by the mode of higher priority.</summary>
		static float Bounciness(PhysicMaterial a, PhysicMaterial b) => (PhysicMaterialCombine)System.Math.Max((int)a.bounceCombine, (int)b.bounceCombine) switch
		{
			PhysicMaterialCombine.Minimum => System.Math.Min(a.bounciness, b.bounciness),
			PhysicMaterialCombine.Multiply => a.bounciness * b.bounciness,
			PhysicMaterialCombine.Maximum => System.Math.Max(a.bounciness, b.bounciness),
			_ => (a.bounciness + b.bounciness) / 2,
		};

		/// <summary>The collision as seen by self: the other object, the point on self's surface toward it.</summary>
		static Collision Contact(Collider self, Collider other)
		{
			Vector3 from = self.transform.position, to = other.transform.position;
			var dir = (to - from).normalized;
			Vector3 selfVelocity = self.rigidbody ? self.rigidbody.velocity : Vector3.zero, otherVelocity = other.rigidbody ? other.rigidbody.velocity : Vector3.zero;
			return new Collision
			{
				gameObject = other.gameObject, collider = other, relativeVelocity = selfVelocity - otherVelocity,
				contacts = new[] { new ContactPoint { point = from + dir * self.radius, normal = -dir } },
			};
		}
	}
}
