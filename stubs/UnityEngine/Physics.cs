// A plain stand-in for the Unity engine's 2D physics: bodies fall by gravity and move by their
// velocity, a falling body lands on the collider below it, and new contacts call
// OnCollisionEnter2D / OnTriggerEnter2D once. Boxes are axis-aligned; no rotation, friction or bounce.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public Vector2 velocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		public bool freezeRotation;
		public float angularVelocity;
		/// <summary>
		/// Read-only here; in Unity the body's position can also be set, which moves the body.
		/// </summary>
		public Vector2 position => transform.position;
		public void AddForce(Vector2 force) { velocity = velocity + force * (Time.deltaTime / mass); }
		/// <summary>
		/// Sleep and WakeUp do nothing here, and Step moves every non-kinematic body on every call;
		/// Unity's Sleep stops simulating a body until it is woken.
		/// </summary>
		public void Sleep() { }
		public void WakeUp() { }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		internal abstract (Vector2 min, Vector2 max) LocalBounds { get; }

		// The world box: the local bounds with the object's scale, around its position.
		internal (Vector2 min, Vector2 max) Box
		{
			get
			{
				(Vector2 min, Vector2 max) = LocalBounds;
				Vector3 s = transform.lossyScale, p = transform.position;
				float x0 = p.x + min.x * s.x, x1 = p.x + max.x * s.x, y0 = p.y + min.y * s.y, y1 = p.y + max.y * s.y;
				return (new Vector2(Mathf.Min(x0, x1), Mathf.Min(y0, y1)), new Vector2(Mathf.Max(x0, x1), Mathf.Max(y0, y1)));
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		public Vector2 offset;
		internal override (Vector2, Vector2) LocalBounds => (offset - size * 0.5f, offset + size * 0.5f);
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];
		internal override (Vector2, Vector2) LocalBounds => (
			new Vector2(points.Min(p => p.x), points.Min(p => p.y)),
			new Vector2(points.Max(p => p.x), points.Max(p => p.y)));
	}

	public class Collision2D
	{
		/// <summary>
		/// Carries only the other object; Unity's Collision2D also gives contact points, the
		/// relative velocity and the colliders involved.
		/// </summary>
		public GameObject gameObject;
	}

	internal static class Physics2D
	{
		const float Gravity = 9.81f, Touch = 0.001f;
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		static Collider2D Solid(GameObject o) => o.components.OfType<Collider2D>().FirstOrDefault(c => c.enabled && !c.isTrigger);

		internal static void Step()
		{
			List<GameObject> active = Engine.Active().ToList();
			List<Collider2D> colliders = active.SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
			foreach (Rigidbody2D body in active.Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null && !b.isKinematic))
			{
				Vector2 v = body.velocity;
				v.y -= Gravity * body.gravityScale * Time.deltaTime;
				Collider2D own = Solid(body.gameObject);
				float bottom = own == null ? 0f : own.Box.min.y;
				body.transform.position += (Vector3)(v * Time.deltaTime);
				if (own != null && v.y < 0f)
				{
					// Lands on the highest solid box under it that it has reached this frame.
					(Vector2 min, Vector2 max) box = own.Box;
					float top = float.MinValue;
					foreach (Collider2D c in colliders.Where(c => !c.isTrigger && c.gameObject != body.gameObject))
					{
						(Vector2 min, Vector2 max) other = c.Box;
						if (other.max.x > box.min.x && other.min.x < box.max.x && other.max.y <= bottom + Touch && other.max.y > box.min.y)
							top = Mathf.Max(top, other.max.y);
					}
					if (top > float.MinValue)
					{
						body.transform.position += new Vector3(0f, top - box.min.y, 0f);
						v.y = 0f;
					}
				}
				body.velocity = v;
			}

			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject || !(Moves(a) || Moves(b)) || !Overlap(a.Box, b.Box)) continue;
					now.Add((a, b));
					if (contacts.Contains((a, b))) continue;
					if (a.isTrigger || b.isTrigger)
					{
						Tell(a, "OnTriggerEnter2D", b);
						Tell(b, "OnTriggerEnter2D", a);
					}
					else
					{
						Tell(a, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
						Tell(b, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
					}
				}
			contacts = now;
		}

		static bool Moves(Collider2D c) => c.GetComponent<Rigidbody2D>() is Rigidbody2D b && !b.isKinematic;

		static bool Overlap((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b) =>
			a.min.x <= b.max.x + Touch && b.min.x <= a.max.x + Touch && a.min.y <= b.max.y + Touch && b.min.y <= a.max.y + Touch;

		static void Tell(Collider2D c, string message, object arg)
		{
			foreach (MonoBehaviour s in c.gameObject.components.OfType<MonoBehaviour>().ToList())
				if (s.enabled && c.gameObject.activeInHierarchy) Engine.Send(s, message, arg);
		}
	}
}
