// Stand-in for the Unity engine's physics, in axis-aligned boxes: colliders, the character controller, rigidbodies, triggers and rays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Moves boxes by axis-aligned sweeps and sends collision and trigger messages through Host,
	/// with no mass, friction or box rotation.
	/// </summary>
	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		internal virtual Vector3 Center { get { return transform.position; } }
		internal virtual Vector3 Half { get { return Vector3.one / 2; } }
		internal Vector3 Min { get { return Center - Half; } }
		internal Vector3 Max { get { return Center + Half; } }
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		// Scaled with the object; its rotation is left out.
		internal override Vector3 Center { get { return transform.position + Vector3.Scale(transform.lossyScale, center); } }
		internal override Vector3 Half {
			get { Vector3 s = Vector3.Scale(transform.lossyScale, size); return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2; }
		}
	}

	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	// An upright box of the controller's height and radius.
	public class CharacterController : Collider {
		public float height = 2, radius = 0.5f;
		public CollisionFlags collisionFlags;
		internal override Vector3 Half { get { return new Vector3(radius, height / 2, radius); } }

		/// <summary>
		/// Unlike Unity's capsule sweep with slope and step handling, this moves the box along y,
		/// then x, then z, each axis stopping at the first solid face.
		/// </summary>
		public CollisionFlags Move(Vector3 motion) {
			collisionFlags = CollisionFlags.None;
			for (int axis = 0; axis < 3; axis++) {
				int a = axis == 0 ? 1 : axis == 1 ? 0 : 2;
				float d = Physics.Get(motion, a);
				if (d == 0) continue;
				if (Physics.Slide(this, a, d) != null)
					collisionFlags |= a != 1 ? CollisionFlags.Sides : d < 0 ? CollisionFlags.Below : CollisionFlags.Above;
			}
			return collisionFlags;
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		internal HashSet<Collider> contacts = new HashSet<Collider>();
		internal override void Copied() { contacts = new HashSet<Collider>(); }
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics {
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static float Get(Vector3 v, int a) { return a == 0 ? v.x : a == 1 ? v.y : v.z; }
		static Vector3 Set(Vector3 v, int a, float f) { if (a == 0) v.x = f; else if (a == 1) v.y = f; else v.z = f; return v; }

		static List<Collider> Live() {
			return Host.objects.Where(g => g.active).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled).ToList();
		}

		// Boxes that meet within 1e-4 on an axis, other than the one skipped, are apart.
		static bool Overlap(Vector3 amin, Vector3 amax, Collider b, int skip = -1) {
			Vector3 bmin = b.Min, bmax = b.Max;
			for (int a = 0; a < 3; a++)
				if (a != skip && (Get(amin, a) >= Get(bmax, a) - 1e-4f || Get(amax, a) <= Get(bmin, a) + 1e-4f)) return false;
			return true;
		}

		// Moves the collider's object by d along one axis, stopping at the face of the first solid collider in the way, even one it
		// rests on or lies within 1e-4 of; returns that collider. A collider that it overlaps by more is passed through.
		internal static Collider Slide(Collider me, int a, float d) {
			Vector3 min = me.Min, max = me.Max;
			Collider hit = null;
			float reach = Math.Abs(d);
			foreach (Collider c in Live()) {
				if (c.isTrigger || c.transform.root == me.transform.root || !Overlap(min, max, c, a)) continue;
				float allowed = d > 0 ? Get(c.Min, a) - Get(max, a) : Get(c.Max, a) - Get(min, a), ahead = Math.Sign(d) * allowed;
				if (ahead > -1e-4f && ahead < reach) { d = allowed; hit = c; reach = ahead; }
			}
			me.transform.position = Set(me.transform.position, a, Get(me.transform.position, a) + d);
			return hit;
		}

		// Moves every rigidbody under gravity, bouncing it off solid colliders, then sends OnTriggerEnter for new overlaps of a
		// trigger with a solid collider.
		internal static void Step(float dt) {
			foreach (Rigidbody r in Host.objects.Where(g => g.active).SelectMany(g => g.components).OfType<Rigidbody>().ToList()) {
				// Gravity acts on every rigidbody here, with no useGravity or isKinematic check as
				// in Unity.
				r.velocity += new Vector3(0, -9.81f, 0) * dt;
				if (r.angularVelocity.sqrMagnitude > 0)
					r.transform.rotation = Quaternion.AngleAxis(r.angularVelocity.magnitude * dt * Mathf.Rad2Deg, r.angularVelocity) * r.transform.rotation;
				Collider me = r.collider;
				if (me == null) { r.transform.position += r.velocity * dt; continue; }
				HashSet<Collider> now = new HashSet<Collider>();
				int steps = (int)(r.velocity.magnitude * dt / 0.25f) + 1;
				for (int s = 0; s < steps; s++) {
					for (int a = 0; a < 3; a++) {
						Collider hit = Slide(me, a, Get(r.velocity, a) * dt / steps);
						if (hit == null) continue;
						now.Add(hit);
						float v = -Get(r.velocity, a) * 0.5f;
						r.velocity = Set(r.velocity, a, Math.Abs(v) < 1 ? 0 : v);
					}
				}
				// OnCollisionEnter gets null here, where Unity passes a Collision.
				foreach (Collider c in now) if (!r.contacts.Contains(c)) Host.SendToObject(r.gameObject, "OnCollisionEnter", null);
				r.contacts = now;
			}
			List<Collider> live = Live();
			HashSet<(Collider, Collider)> pairs = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++) {
				for (int j = i + 1; j < live.Count; j++) {
					Collider a = live[i], b = live[j];
					// A trigger pair fires here without either object having a Rigidbody, which
					// Unity requires, and no OnTriggerStay or OnTriggerExit is ever sent.
					if (a.isTrigger == b.isTrigger || a.transform.root == b.transform.root || !Overlap(a.Min, a.Max, b)) continue;
					pairs.Add((a, b));
					if (touching.Contains((a, b))) continue;
					Host.SendToObject(a.gameObject, "OnTriggerEnter", b);
					Host.SendToObject(b.gameObject, "OnTriggerEnter", a);
				}
			}
			touching = pairs;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) {
			Vector3 d = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Live()) {
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				int axis = 0;
				for (int a = 0; a < 3; a++) {
					float o = Get(origin, a), v = Get(d, a), lo = Get(c.Min, a), hi = Get(c.Max, a);
					if (Math.Abs(v) < 1e-8f) {
						if (o < lo || o > hi) far = -1;
						continue;
					}
					float t1 = (lo - o) / v, t2 = (hi - o) / v;
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > near) { near = t1; axis = a; }
					far = Math.Min(far, t2);
				}
				if (near > 0 && near <= far)
					hits.Add(new RaycastHit { point = origin + d * near, normal = Set(Vector3.zero, axis, -Math.Sign(Get(d, axis))), distance = near, collider = c });
			}
			return hits.ToArray();
		}
	}
}
