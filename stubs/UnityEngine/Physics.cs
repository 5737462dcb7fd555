// Stand-in for the engine's physics (not the engine's code): colliders as world boxes, ray casts, a plain wheeled-body motion model, trigger/collision messages.
using System.Collections.Generic;

namespace UnityEngine
{
	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64
	}

	public struct JointSpring { public float spring, damper, targetPosition; }

	public struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }

	public struct WheelHit
	{
		public Vector3 point;
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		[System.NonSerialized] internal Bounds cb;
		[System.NonSerialized] internal Rigidbody body;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		internal virtual Bounds World() => new Bounds(transform.position, Vector3.zero);

		// World AABB of a local box (center, half extents) through the transform.
		internal Bounds Box(Vector3 c, Vector3 e)
		{
			Transform t = transform;
			Bounds b = new Bounds(t.TransformPoint(c - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return b;
		}

		internal Bounds Ball(Vector3 c, float r)
		{
			Transform t = transform;
			Vector3 p = t.TransformPoint(c);
			float s = Mathf.Max((t.TransformPoint(c + Vector3.right) - p).magnitude,
				Mathf.Max((t.TransformPoint(c + Vector3.up) - p).magnitude, (t.TransformPoint(c + Vector3.forward) - p).magnitude));
			return new Bounds(p, Vector3.one * (2 * r * s));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Bounds World() => Box(center, size * 0.5f);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Bounds World() => Ball(center, radius);
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2;
		public int direction = 1;
		internal override Bounds World()
		{
			Vector3 e = Vector3.one * radius;
			e[direction] = Mathf.Max(radius, height * 0.5f);
			return Box(center, e);
		}
	}

	public class WheelCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, suspensionDistance = 0.1f;
		public JointSpring suspensionSpring;
		/// <summary>
		/// Friction curves are stored but never read by the motion model, unlike Unity, where they
		/// shape tyre grip.
		/// </summary>
		public WheelFrictionCurve forwardFriction, sidewaysFriction;
		public float motorTorque, brakeTorque, steerAngle;
		[System.NonSerialized] float spin;
		[System.NonSerialized] internal bool grounded;
		[System.NonSerialized] internal WheelHit hit;
		[System.NonSerialized] internal float err;

		public float rpm { get => spin; internal set => spin = value; }
		public bool isGrounded => grounded;

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = grounded ? this.hit : default(WheelHit);
			return grounded;
		}
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// centerOfMass is stored but never read by the motion model, unlike Unity, where it moves
		/// the point that forces act through.
		/// </summary>
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic;
		public RigidbodyConstraints constraints;
		[System.NonSerialized] internal bool moving;
		[System.NonSerialized] internal Vector3 movePos;
		[System.NonSerialized] internal List<WheelCollider> wheels = new List<WheelCollider>();

		public void MovePosition(Vector3 position) { movePos = position; moving = true; }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		static HashSet<long> ignored = new HashSet<long>(), contacts = new HashSet<long>(), fresh = new HashSet<long>();
		static readonly List<Collider> scene = new List<Collider>(), query = new List<Collider>();
		static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static readonly List<WheelCollider> wheels = new List<WheelCollider>();
		static readonly List<(Collider a, Collider b, bool trigger)> events = new List<(Collider, Collider, bool)>();

		/// <summary>
		/// Hits are tested against world axis-aligned bounds, so rotated boxes, spheres and
		/// capsules are hit on their enclosing box, unlike Unity, which tests the real shape.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			Gather(query, false);
			return Cast(query, origin, direction, distance, layerMask, null, false, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			ignored.Add(Key(collider1, collider2));
		}

		static long Key(Collider a, Collider b)
		{
			int i = a.GetInstanceID(), j = b.GetInstanceID();
			if (i > j) (i, j) = (j, i);
			return ((long)i << 32) | (uint)j;
		}

		static bool Live(Component c) => c.gameObject.activeInHierarchy;

		// Enabled colliders on active objects (wheels apart), with their bodies and world bounds; for a step also bodies and wheels.
		static void Gather(List<Collider> list, bool step)
		{
			list.Clear();
			if (step) { bodies.Clear(); wheels.Clear(); }
			foreach (Component c in Scene.Components)
			{
				if (c is Collider k)
				{
					if (!k.enabled || !Live(k)) continue;
					if (k is WheelCollider w) { if (step) wheels.Add(w); continue; }
					k.body = k.attachedRigidbody;
					k.cb = k.World();
					list.Add(k);
				}
				else if (step && c is Rigidbody r && Live(r)) { r.wheels.Clear(); bodies.Add(r); }
			}
		}

		// Nearest hit of the ray on the cached bounds of the listed colliders; a ray starting inside a box does not hit it.
		static bool Cast(List<Collider> list, Vector3 o, Vector3 d, float maxDist, int mask, Rigidbody skip, bool skipTriggers, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			d = d.normalized;
			if (d.sqrMagnitude == 0) return false;
			// Colliders on the Ignore Raycast layer are skipped even when the caller's mask
			// includes that layer, unlike Unity, which honours an explicit mask.
			mask &= DefaultRaycastLayers;
			float best = maxDist;
			bool found = false;
			foreach (Collider c in list)
			{
				if ((mask & (1 << c.gameObject.layer)) == 0 || (skipTriggers && c.isTrigger)) continue;
				if (skip != null && ReferenceEquals(c.body, skip)) continue;
				Vector3 lo = c.cb.min, hi = c.cb.max;
				float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					if (Mathf.Abs(d[i]) < 1e-9f) { miss = o[i] < lo[i] || o[i] > hi[i]; continue; }
					float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
					if (a > b) (a, b) = (b, a);
					if (a > tIn) { tIn = a; axis = i; }
					if (b < tOut) tOut = b;
					miss = tIn > tOut;
				}
				if (miss || axis < 0 || tIn < 0 || tIn > best) continue;
				best = tIn;
				found = true;
				Vector3 n = Vector3.zero;
				n[axis] = d[axis] > 0 ? -1 : 1;
				hit = new RaycastHit { point = o + d * tIn, normal = n, distance = tIn, collider = c };
			}
			return found;
		}

		// Called by the frame loop after each FixedUpdate pass.
		internal static void Simulate(float dt)
		{
			Gather(scene, true);
			foreach (WheelCollider w in wheels)
			{
				Rigidbody r = w.attachedRigidbody;
				if (r != null && bodies.Contains(r)) r.wheels.Add(w);
				else { w.grounded = false; w.rpm = 0; }
			}
			// There is no collision response: bodies pass through colliders and through each
			// other, and a body with no grounded wheel falls freely under gravity, unlike Unity.
			foreach (Rigidbody r in bodies) Move(r, dt);
			foreach (Collider k in scene) k.cb = k.World();
			Contacts();
		}

		static void Move(Rigidbody rb, float dt)
		{
			Transform t = rb.transform;
			if (rb.moving) { t.position = rb.movePos; rb.moving = false; }
			if (rb.isKinematic) return;
			List<WheelCollider> ws = rb.wheels;
			int on = 0, steerN = 0;
			float push = 0, brake = 0, steer = 0, lo = float.PositiveInfinity, hi = float.NegativeInfinity;
			foreach (WheelCollider w in ws)
			{
				if (Ground(w, rb, ws.Count))
				{
					on++;
					float r = Mathf.Max(w.radius, 0.01f);
					push += w.motorTorque / r;
					brake += Mathf.Abs(w.brakeTorque) / r;
				}
				if (w.steerAngle != 0) { steer += w.steerAngle; steerN++; }
				float z = t.InverseTransformPoint(w.transform.TransformPoint(w.center)).z;
				lo = Mathf.Min(lo, z);
				hi = Mathf.Max(hi, z);
			}
			Vector3 fwd = t.forward;
			fwd.y = 0;
			fwd = fwd.sqrMagnitude > 1e-6f ? fwd.normalized : Vector3.forward;
			float decay = Mathf.Clamp01(1 - rb.drag * dt);
			Vector3 step;
			if (on > 0)
			{
				// Wheels grip: only the forward speed survives; torque pushes, brakes slow toward 0, steering turns the heading.
				float s = Vector3.Dot(rb.velocity, fwd);
				float m = Mathf.Max(rb.mass, 1e-4f);
				s += push / m * dt;
				s = Mathf.MoveTowards(s, 0, brake / m * dt);
				s *= decay;
				float wheelbase = hi - lo > 0.1f ? hi - lo : 2f;
				float yaw = steerN > 0 ? s * Mathf.Tan(steer / steerN * Mathf.Deg2Rad) / wheelbase : 0;
				rb.angularVelocity = new Vector3(0, yaw, 0);
				rb.velocity = fwd * s;
				t.rotation = Quaternion.AngleAxis(yaw * dt * Mathf.Rad2Deg, Vector3.up) * t.rotation;
				step = rb.velocity * dt;
			}
			else
			{
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.velocity *= decay;
				rb.angularVelocity *= Mathf.Clamp01(1 - rb.angularDrag * dt);
				RigidbodyConstraints f = rb.constraints;
				Vector3 w = rb.angularVelocity;
				if ((f & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
				if ((f & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
				if ((f & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
				if (w.sqrMagnitude > 0) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
				step = rb.velocity * dt;
				if ((f & RigidbodyConstraints.FreezePositionX) != 0) step.x = 0;
				if ((f & RigidbodyConstraints.FreezePositionY) != 0) step.y = 0;
				if ((f & RigidbodyConstraints.FreezePositionZ) != 0) step.z = 0;
			}
			if (step.sqrMagnitude > 0) t.position += step;
			if (ws.Count == 0) return;

			// Hold the body on the ground: its height is set so the wheels rest on the hit points.
			int g = 0;
			float err = 0;
			foreach (WheelCollider w in ws)
				if (Ground(w, rb, ws.Count)) { g++; err += w.err; }
			if (g > 0)
			{
				t.position -= Vector3.up * (err / g);
				Vector3 v = rb.velocity;
				v.y = 0;
				rb.velocity = v;
			}
			float speed = Vector3.Dot(rb.velocity, fwd);
			foreach (WheelCollider w in ws) w.rpm = speed / (2 * Mathf.PI * Mathf.Max(w.radius, 0.01f)) * 60;
		}

		// Casts down from above the wheel's centre over its travel; err is how far the body stands above its rest height.
		static bool Ground(WheelCollider w, Rigidbody rb, int count)
		{
			float r = Mathf.Max(w.radius, 0.01f), travel = Mathf.Max(w.suspensionDistance, 0);
			Vector3 p = w.transform.TransformPoint(w.center);
			w.grounded = Cast(scene, p + Vector3.up * r, Vector3.down, 2 * r + travel, DefaultRaycastLayers, rb, true, out RaycastHit h);
			if (!w.grounded) return false;
			JointSpring js = w.suspensionSpring;
			float load = rb.mass * gravity.magnitude / count;
			float squeeze = Mathf.Clamp(js.targetPosition * travel + (js.spring > 0 ? load / js.spring : travel), 0, travel);
			w.err = h.distance - 2 * r - travel + squeeze;
			w.hit = new WheelHit { point = h.point };
			return true;
		}

		static GameObject Owner(Collider c) => c.body != null ? c.body.gameObject : c.gameObject;

		// Starts of overlap between a body's collider and another collider, sent once as OnTriggerEnter / OnCollisionEnter to both.
		static void Contacts()
		{
			fresh.Clear();
			events.Clear();
			for (int i = 0; i < scene.Count; i++)
			{
				Collider a = scene[i];
				for (int j = i + 1; j < scene.Count; j++)
				{
					Collider b = scene[j];
					if (ReferenceEquals(a.body, b.body) || !a.cb.Intersects(b.cb)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !Dynamic(a.body) && !Dynamic(b.body)) continue;
					long k = Key(a, b);
					if (ignored.Contains(k)) continue;
					fresh.Add(k);
					if (!contacts.Contains(k)) events.Add((a, b, trigger));
				}
			}
			(contacts, fresh) = (fresh, contacts);
			foreach (var e in events)
			{
				if (e.trigger)
				{
					Send(e.a, "OnTriggerEnter", e.b);
					Send(e.b, "OnTriggerEnter", e.a);
				}
				else
				{
					Send(e.a, "OnCollisionEnter", Hit(e.b));
					Send(e.b, "OnCollisionEnter", Hit(e.a));
				}
			}
		}

		static bool Dynamic(Rigidbody r) => r != null && !r.isKinematic;

		static void Send(Collider c, string message, object arg)
		{
			GameObject go = c != null ? Owner(c) : null;
			if (go != null) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		// What a collider touched: the other collider and its body.
		static Collision Hit(Collider other) => new Collision { collider = other, rigidbody = other.body };
	}
}
