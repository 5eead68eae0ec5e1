// Stand-in of the Unity engine (the host; not rebuilt): box colliders, rigidbodies moved by their
// velocity and gravity, OnTriggerEnter / OnCollisionEnter for pairs that begin to overlap, the layer
// collision matrix, and Physics2D.OverlapPoint.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		/// <summary>
		/// A plain field, so toggling it sends no messages, unlike Unity's enabled property.
		/// </summary>
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Collider2D : Component
	{
		public bool enabled = true;
		public Vector2 offset;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float drag;
		public float angularDrag = 0.05f;

		//a force acts on the mass of 1 over one fixed step of Unity's physics (0.02 s)
		public void AddForce(Vector3 force) { velocity += force * 0.02f; }

		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }

		public void AddTorque(Vector3 torque) { angularVelocity += torque * 0.02f; }
	}

	public class Collision
	{
		public Collider collider;
		public Transform transform;

		public GameObject gameObject { get { return transform.gameObject; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly bool[,] ignored = new bool[32, 32];
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignored[layer1, layer2] = ignore;
			ignored[layer2, layer1] = ignore;
		}

		internal static void reset()
		{
			System.Array.Clear(ignored);
			touching.Clear();
			gravity = new Vector3(0, -9.81f, 0);
		}

		internal static void step(float dt)
		{
			foreach (Component c in EngineLoop.components.ToArray()) {
				if (c is Rigidbody rb && !rb.destroyed && !rb.isKinematic && rb.gameObject.activeInHierarchy) {
					if (rb.useGravity) rb.velocity += gravity * dt;
					rb.velocity *= 1f / (1f + rb.drag * dt);
					rb.angularVelocity *= 1f / (1f + rb.angularDrag * dt);
					rb.transform.position += rb.velocity * dt;
					float turn = rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg;
					if (turn > 0) rb.transform.rotation = Quaternion.AngleAxis(turn, rb.angularVelocity) * rb.transform.rotation;
				}
			}
			List<BoxCollider> boxes = new List<BoxCollider>();
			foreach (Component c in EngineLoop.components) {
				if (c is BoxCollider b && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) boxes.Add(b);
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> began = new List<(Collider, Collider)>();
			for (int i = 0; i < boxes.Count; i++) {
				for (int j = i + 1; j < boxes.Count; j++) {
					BoxCollider a = boxes[i], b = boxes[j];
					if (ignored[a.gameObject.layer, b.gameObject.layer] || !overlap(a, b)) continue;
					now.Add((a, b));
					if (!touching.Contains((a, b))) began.Add((a, b));
				}
			}
			touching = now;
			// Overlapping solid boxes are never pushed apart and only Enter messages are sent,
			// whereas Unity also resolves contacts and sends Stay and Exit messages.
			foreach ((Collider a, Collider b) in began) {
				// Trigger messages go out here even when neither box has a Rigidbody, whereas
				// Unity needs a Rigidbody on at least one side.
				if (a.isTrigger || b.isTrigger) {
					send(a, "OnTriggerEnter", b);
					send(b, "OnTriggerEnter", a);
				} else if (isDynamic(a) || isDynamic(b)) {
					send(a, "OnCollisionEnter", new Collision { collider = b, transform = receiver(b).transform });
					send(b, "OnCollisionEnter", new Collision { collider = a, transform = receiver(a).transform });
				}
			}
		}

		//the collider's own object, or the nearest parent with a Rigidbody where it has none
		static GameObject receiver(Collider c)
		{
			Rigidbody rb = c.GetComponentInParent<Rigidbody>();
			return c.GetComponent<Rigidbody>() == null && rb != null ? rb.gameObject : c.gameObject;
		}

		static bool isDynamic(Collider c)
		{
			Rigidbody rb = c.GetComponentInParent<Rigidbody>();
			return rb != null && !rb.isKinematic;
		}

		static void send(Collider c, string message, object argument)
		{
			if (c.destroyed) return;
			foreach (Component m in receiver(c).components.ToArray()) {
				if (m is MonoBehaviour mb && !mb.destroyed) mb.send(message, argument);
			}
		}

		//boxes turned with their transforms: separating axes in x/y, overlapping z ranges
		static bool overlap(BoxCollider a, BoxCollider b)
		{
			Matrix ma = a.transform.localToWorld, mb = b.transform.localToWorld;
			Vector3 ca = ma.MultiplyPoint(a.center), cb = mb.MultiplyPoint(b.center);
			Vector3[] axes = { ma.c0 * (a.size.x / 2), ma.c1 * (a.size.y / 2), ma.c2 * (a.size.z / 2), mb.c0 * (b.size.x / 2), mb.c1 * (b.size.y / 2), mb.c2 * (b.size.z / 2) };
			float depthA = Mathf.Abs(axes[0].z) + Mathf.Abs(axes[1].z) + Mathf.Abs(axes[2].z);
			float depthB = Mathf.Abs(axes[3].z) + Mathf.Abs(axes[4].z) + Mathf.Abs(axes[5].z);
			if (Mathf.Abs(ca.z - cb.z) > depthA + depthB) return false;
			Vector3 d = cb - ca;
			foreach (int k in new[] { 0, 1, 3, 4 }) {
				Vector2 n = new Vector2(-axes[k].y, axes[k].x);
				if (n.magnitude < 1e-6f) continue;
				float ra = 0, rb = 0;
				for (int i = 0; i < 3; i++) {
					ra += Mathf.Abs(axes[i].x * n.x + axes[i].y * n.y);
					rb += Mathf.Abs(axes[i + 3].x * n.x + axes[i + 3].y * n.y);
				}
				if (Mathf.Abs(d.x * n.x + d.y * n.y) > ra + rb) return false;
			}
			return true;
		}
	}

	public static class Physics2D
	{
		//the first enabled box on an active object of the mask's layers that holds the point
		public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1)
		{
			foreach (Component c in EngineLoop.components) {
				if (c is BoxCollider2D box && !box.destroyed && box.enabled && box.gameObject.activeInHierarchy && (layerMask & (1 << box.gameObject.layer)) != 0) {
					Transform t = box.transform;
					Vector3 local = t.InverseTransformPoint(new Vector3(point.x, point.y, t.position.z));
					if (Mathf.Abs(local.x - box.offset.x) <= box.size.x / 2 && Mathf.Abs(local.y - box.offset.y) <= box.size.y / 2) return box;
				}
			}
			return null;
		}
	}
}
