// Stands in for Unity's physics, plain: velocity and drag, sleep, sphere bounces, cushions, triggers, contacts
// (Enter, Stay while a body of the pair is awake, Exit; relativeVelocity is the other body's velocity less this one's,
// from before the pair's bounce). No gravity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		internal Vector3 v, w;
		internal bool sleeping;

		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public Vector3 velocity { get { return v; } set { v = value; sleeping = false; } }
		public Vector3 angularVelocity { get { return w; } set { w = value; sleeping = false; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public bool IsSleeping() { return sleeping; }

		internal void Integrate(float dt)
		{
			transform.position += v * dt;
			if (w.sqrMagnitude > 0) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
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
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
		internal Vector3 Half { get { Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		static readonly bool[,] ignoredLayers = new bool[32, 32];
		static Dictionary<(Collider, Collider), Vector3> touching = new Dictionary<(Collider, Collider), Vector3>();

		/// <summary>
		/// Stored but never read by Step, so nothing falls, unlike Unity, where bodies with
		/// useGravity set are accelerated by this vector every physics step.
		/// </summary>
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		/// <summary>
		/// Step never reads bounceThreshold, defaultContactOffset or solverIterationCount; Unity's
		/// solver does use the bounce threshold and the contact offset.
		/// </summary>
		public static float bounceThreshold { get; set; } = 2;
		public static float sleepThreshold { get; set; } = 0.005f;
		public static float defaultContactOffset { get; set; } = 0.01f;
		public static int solverIterationCount { get; set; } = 6;

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore; }

		internal static void Reset()
		{
			Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
			touching.Clear();
		}

		// Whether a sphere touches collider b: the normal from b to the sphere, and the depth.
		static bool Touch(Collider b, Vector3 centre, float radius, out Vector3 normal, out float depth)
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
			if (!(b is BoxCollider box)) return false;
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

		static bool Touch(Collider a, Collider b, out Vector3 normal, out float depth)
		{
			if (a is SphereCollider sa) return Touch(b, sa.WorldCenter, sa.WorldRadius, out normal, out depth);
			normal = Vector3.zero;
			depth = 0;
			// A pair without a sphere never touches in this stub, so two boxes pass through each
			// other, unlike Unity, which collides box against box.
			if (!(b is SphereCollider sb) || !Touch(a, sb.WorldCenter, sb.WorldRadius, out normal, out depth)) return false;
			normal = -normal;
			return true;
		}

		// One fixed step: move, collide (spheres bounce as equal masses would; a collider without a body
		// reflects), triggers, sleep.
		internal static void Step(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			List<Collider> cols = new List<Collider>();
			foreach (GameObject g in Engine.objects)
				if (g.live)
					foreach (Component c in g.components)
					{
						if (c is Rigidbody r && !r.isKinematic && !r.destroyed) bodies.Add(r);
						if (c is Collider k && k.enabled && !k.destroyed) cols.Add(k);
					}
			foreach (Rigidbody r in bodies) if (!r.sleeping) r.Integrate(dt);

			Dictionary<(Collider, Collider), Vector3> now = new Dictionary<(Collider, Collider), Vector3>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == rb || ignoredLayers[a.gameObject.layer, b.gameObject.layer] || !Touch(a, b, out Vector3 n, out float depth)) continue;
					bool da = ra && !ra.isKinematic, db = rb && !rb.isKinematic;
					Vector3 va = da ? ra.v : Vector3.zero, vb = db ? rb.v : Vector3.zero;
					now[(a, b)] = vb - va;
					if (a.isTrigger || b.isTrigger || !Awake(ra) && !Awake(rb)) continue;
					float approach = Vector3.Dot(va - vb, n);
					if (da && db)
					{
						if (approach < 0)
						{
							// The bounce is fully elastic and frictionless whatever the colliders
							// are, whereas Unity combines their physics materials, whose default
							// bounciness of zero stops the approach instead of reversing it.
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
					else
					{
						if (approach < 0) rb.velocity = vb + 2 * approach * n;
						rb.transform.position -= n * depth;
					}
				}

			Dictionary<(Collider, Collider), Vector3> before = touching;
			touching = now;
			foreach (((Collider a, Collider b), Vector3 relative) in now)
				if (!before.ContainsKey((a, b))) Contact(a, b, "Enter", relative);
				else if (Awake(a.attachedRigidbody) || Awake(b.attachedRigidbody)) Contact(a, b, "Stay", relative);
			foreach (((Collider a, Collider b), Vector3 relative) in before)
				if (!now.ContainsKey((a, b)) && a && b && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy) Contact(a, b, "Exit", relative);

			foreach (Rigidbody r in bodies)
				if (!r.sleeping && 0.5f * r.v.sqrMagnitude < sleepThreshold)
				{
					r.v = r.w = Vector3.zero;
					r.sleeping = true;
				}
		}

		static bool Awake(Rigidbody r) { return r && !r.isKinematic && !r.sleeping; }

		static void Contact(Collider a, Collider b, string phase, Vector3 relative)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			Engine.Send(a.gameObject, (trigger ? "OnTrigger" : "OnCollision") + phase, trigger ? (object)b : new Collision { collider = b, relativeVelocity = relative }, SendMessageOptions.DontRequireReceiver);
			Engine.Send(b.gameObject, (trigger ? "OnTrigger" : "OnCollision") + phase, trigger ? (object)a : new Collision { collider = a, relativeVelocity = -relative }, SendMessageOptions.DontRequireReceiver);
		}
	}
}
