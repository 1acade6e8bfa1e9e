// Stands in for Unity's physics, plain: velocity and drag, sleep, sphere bounces, cushions, triggers, ray and sphere casts. No gravity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		internal Vector3 v, w;
		internal bool sleeping;

		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float maxAngularVelocity { get; set; } = 7;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool freezeRotation { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 velocity { get { return v; } set { v = value; sleeping = false; } }
		public Vector3 angularVelocity { get { return w; } set { w = value; sleeping = false; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public bool IsSleeping() { return sleeping; }
		public void Sleep() { sleeping = true; v = w = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		Vector3 Change(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return force * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
				case ForceMode.Impulse: return force / mass;
				default: return force;
			}
		}
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity = v + Change(force, mode); }
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity = w + Change(torque, mode); }

		internal void Integrate(float dt)
		{
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			transform.position += v * dt;
			w = Vector3.ClampMagnitude(w, maxAngularVelocity);
			if (!freezeRotation && (constraints & RigidbodyConstraints.FreezeRotation) == 0 && w.sqrMagnitude > 0)
				transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
			v *= Mathf.Clamp01(1 - drag * dt);
			w *= Mathf.Clamp01(1 - angularDrag * dt);
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() is Rigidbody r) return r;
				return null;
			}
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			if (!Cast(ray, 0, out float d, out Vector3 n) || d > maxDistance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = this };
			return true;
		}

		// Distance along the ray to this collider grown by inflate, and the normal there.
		internal virtual bool Cast(Ray ray, float inflate, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			return false;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
		public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * (2 * WorldRadius)); } }

		internal override bool Cast(Ray ray, float inflate, out float distance, out Vector3 normal)
		{
			Vector3 c = WorldCenter, oc = ray.origin - c;
			float r = WorldRadius + inflate, b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
			distance = disc < 0 ? -1 : -b - Mathf.Sqrt(disc);
			normal = (ray.GetPoint(distance) - c).normalized;
			return distance >= 0;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
		internal Vector3 Half { get { Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Half * 2); } }

		internal override bool Cast(Ray ray, float inflate, out float distance, out Vector3 normal)
		{
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 o = inv * (ray.origin - transform.TransformPoint(center)), d = inv * ray.direction, half = Half + Vector3.one * inflate;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (Mathf.Abs(o[i]) > half[i]) near = float.PositiveInfinity;
					continue;
				}
				float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
				if (Mathf.Min(t1, t2) > near) { near = Mathf.Min(t1, t2); axis = i; }
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0 ? -1 : 1;
			normal = transform.rotation * n;
			distance = near;
			return near <= far && near >= 0;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
		static readonly bool[,] ignoredLayers = new bool[32, 32];
		static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
		static Dictionary<(Collider, Collider), Collision> touching = new Dictionary<(Collider, Collider), Collision>();

		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		public static float bounceThreshold { get; set; } = 2;
		public static float sleepThreshold { get; set; } = 0.005f;
		public static float defaultContactOffset { get; set; } = 0.01f;
		public static int solverIterationCount { get; set; } = 6;
		public static bool queriesHitTriggers { get; set; } = true;

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore; }
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignoredLayers[layer1, layer2]; }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) { ignoredPairs.Add((collider1, collider2)); ignoredPairs.Add((collider2, collider1)); }
			else { ignoredPairs.Remove((collider1, collider2)); ignoredPairs.Remove((collider2, collider1)); }
		}

		internal static void Reset()
		{
			Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
			ignoredPairs.Clear();
			touching.Clear();
		}

		static List<Collider> Colliders(int layerMask, bool triggers)
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject g in Engine.objects)
				if (g.live && (layerMask & (1 << g.layer)) != 0)
					foreach (Component c in g.components)
						if (c is Collider k && k.enabled && !k.destroyed && (triggers || !k.isTrigger)) list.Add(k);
			return list;
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(ray, out RaycastHit hit, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(new Ray(origin, direction), maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Nearest(Cast(ray, 0, maxDistance, layerMask), out hitInfo); }
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Nearest(Cast(ray, radius, maxDistance, layerMask), out hitInfo); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return SphereCast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask); }

		static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			foreach (RaycastHit h in hits) if (!hitInfo.collider || h.distance < hitInfo.distance) hitInfo = h;
			return hitInfo.collider;
		}

		static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask, queriesHitTriggers))
				if (c.Cast(ray, radius, out float d, out Vector3 n) && d <= maxDistance)
					hits.Add(new RaycastHit { point = ray.GetPoint(d) - n * radius, normal = n, distance = d, collider = c });
			return hits;
		}

		// Whether collider a (or, with a null a, a sphere) touches b: normal from b to a, and depth.
		static bool Touch(Collider b, Collider a, Vector3 centre, float radius, out Vector3 normal, out float depth)
		{
			normal = Vector3.up;
			depth = 0;
			if (b is SphereCollider s)
			{
				Vector3 d = centre - s.WorldCenter;
				float dist = d.magnitude;
				depth = radius + s.WorldRadius - dist;
				if (dist > 1e-6f) normal = d / dist;
				return depth > 1e-4f;
			}
			if (b is BoxCollider box)
			{
				Quaternion rot = box.transform.rotation;
				Vector3 half = box.Half, local = Quaternion.Inverse(rot) * (centre - box.transform.TransformPoint(box.center));
				Vector3 closest = Vector3.Min(Vector3.Max(local, -half), half), diff = local - closest;
				if (diff.sqrMagnitude > 1e-12f)
				{
					float dist = diff.magnitude;
					normal = rot * (diff / dist);
					depth = radius - dist;
					return depth > 1e-4f;
				}
				int axis = 0;
				for (int i = 1; i < 3; i++) if (half[i] - Mathf.Abs(local[i]) < half[axis] - Mathf.Abs(local[axis])) axis = i;
				Vector3 n = Vector3.zero;
				n[axis] = local[axis] >= 0 ? 1 : -1;
				normal = rot * n;
				depth = radius + half[axis] - Mathf.Abs(local[axis]);
				return true;
			}
			return false;
		}

		static bool Touch(Collider a, Collider b, out Vector3 normal, out float depth)
		{
			if (a is SphereCollider sa) return Touch(b, a, sa.WorldCenter, sa.WorldRadius, out normal, out depth);
			normal = Vector3.zero;
			depth = 0;
			if (!(b is SphereCollider sb) || !Touch(a, b, sb.WorldCenter, sb.WorldRadius, out normal, out depth)) return false;
			normal = -normal;
			return true;
		}

		// One fixed step: move, collide (equal masses bounce; a static collider reflects), triggers, sleep.
		internal static void Step(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject g in Engine.objects)
				if (g.live)
					foreach (Component c in g.components)
						if (c is Rigidbody r && !r.isKinematic && !r.destroyed) bodies.Add(r);
			foreach (Rigidbody r in bodies) if (!r.sleeping) r.Integrate(dt);

			List<Collider> cols = Colliders(AllLayers, true);
			Dictionary<(Collider, Collider), Collision> now = new Dictionary<(Collider, Collider), Collision>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == rb || ignoredLayers[a.gameObject.layer, b.gameObject.layer] || ignoredPairs.Contains((a, b))) continue;
					if (!Touch(a, b, out Vector3 n, out float depth)) continue;
					bool da = ra && !ra.isKinematic, db = rb && !rb.isKinematic;
					Vector3 va = da ? ra.v : Vector3.zero, vb = db ? rb.v : Vector3.zero;
					now[(a, b)] = new Collision { collider = b, relativeVelocity = va - vb, contacts = new[] { new ContactPoint { point = a.transform.position - n * depth, normal = n, thisCollider = a, otherCollider = b } } };
					if (a.isTrigger || b.isTrigger || (!da || ra.sleeping) && (!db || rb.sleeping)) continue;
					float approach = Vector3.Dot(va - vb, n);
					if (da && db)
					{
						if (approach < 0)
						{
							float impulse = -2 * approach / (1 / ra.mass + 1 / rb.mass);
							ra.velocity = va + n * (impulse / ra.mass);
							rb.velocity = vb - n * (impulse / rb.mass);
						}
						ra.transform.position += n * (depth / 2);
						rb.transform.position -= n * (depth / 2);
					}
					else if (da)
					{
						if (approach < 0) ra.velocity = va - 2 * approach * n;
						ra.transform.position += n * depth;
					}
					else if (db)
					{
						if (approach < 0) rb.velocity = vb + 2 * approach * n;
						rb.transform.position -= n * depth;
					}
				}

			Dictionary<(Collider, Collider), Collision> before = touching;
			touching = now;
			foreach (KeyValuePair<(Collider, Collider), Collision> p in now)
				if (!before.ContainsKey(p.Key)) Contact(p.Key.Item1, p.Key.Item2, p.Value, "Enter");
			foreach (KeyValuePair<(Collider, Collider), Collision> p in before)
				if (!now.ContainsKey(p.Key) && p.Key.Item1 && p.Key.Item2 && p.Key.Item1.gameObject.activeInHierarchy && p.Key.Item2.gameObject.activeInHierarchy)
					Contact(p.Key.Item1, p.Key.Item2, p.Value, "Exit");

			foreach (Rigidbody r in bodies)
				if (!r.sleeping && 0.5f * r.v.sqrMagnitude < sleepThreshold) r.Sleep();
		}

		static void Contact(Collider a, Collider b, Collision forA, string phase)
		{
			if (a.isTrigger || b.isTrigger)
			{
				Engine.Send(a.gameObject, "OnTrigger" + phase, b, SendMessageOptions.DontRequireReceiver);
				Engine.Send(b.gameObject, "OnTrigger" + phase, a, SendMessageOptions.DontRequireReceiver);
				return;
			}
			ContactPoint p = forA.contacts[0];
			Collision forB = new Collision { collider = a, relativeVelocity = -forA.relativeVelocity, contacts = new[] { new ContactPoint { point = p.point, normal = -p.normal, thisCollider = b, otherCollider = a } } };
			Engine.Send(a.gameObject, "OnCollision" + phase, forA, SendMessageOptions.DontRequireReceiver);
			Engine.Send(b.gameObject, "OnCollision" + phase, forB, SendMessageOptions.DontRequireReceiver);
		}
	}
}
