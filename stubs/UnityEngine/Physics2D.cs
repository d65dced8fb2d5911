// Stand-in for Unity's UnityEngine.Physics2D: queries on the enabled 2D colliders, and the fixed step that moves the ball bodies.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
	public static class Physics2D
	{
		// A pair still counts as touching within this gap (Unity's default contact offset).
		private const float ContactTolerance = 0.01f;
		// A query start counts as inside a collider when it is deeper than this.
		private const float InsideTolerance = 1e-5f;
		private const int MaxSubSteps = 100000;
		private const int MaxPasses = 4;

		// (body's circle, other collider) pairs that touched at the last sub-step: Enter is sent only when a pair starts.
		private static readonly HashSet<(CircleCollider2D, Collider2D)> s_touching = new HashSet<(CircleCollider2D, Collider2D)>();

		// A collider's world shape: an oriented box (axis = its local x, half extents) or a circle.
		private struct Shape
		{
			public bool m_box;
			public Vector2 m_center;
			public Vector2 m_axis;
			public Vector2 m_half;
			public float m_radius;
		}

		private struct Obstacle
		{
			public Collider2D m_collider;
			public Shape m_shape;
			public float m_reach;
		}

		#region Queries

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D[] hits = CastAll(origin, direction, distance, layerMask, 0f);
			return hits.Length > 0 ? hits[0] : new RaycastHit2D();
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			return CastAll(origin, direction, distance, layerMask, 0f);
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D[] hits = CastAll(origin, direction, distance, layerMask, radius);
			return hits.Length > 0 ? hits[0] : new RaycastHit2D();
		}

		/// <summary>
		/// The game casts with a zero direction, which makes it an overlap test of the box: every collider
		/// touching it, at distance 0.
		/// </summary>
		public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
		{
			float radians = angle * (float)Math.PI / 180f;
			Shape cast = new Shape();
			cast.m_box = true;
			cast.m_center = origin;
			cast.m_axis = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
			cast.m_half = new Vector2(Math.Abs(size.x) / 2f, Math.Abs(size.y) / 2f);
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Queryable(layerMask))
			{
				Shape other = ShapeOf(c);
				if (Overlaps(cast, other))
				{
					float sep;
					Vector2 normal;
					Vector2 point;
					Contact(other, origin, out sep, out normal, out point);
					hits.Add(new RaycastHit2D(c, origin, normal, 0f));
				}
			}
			return hits.ToArray();
		}

		// A ray (radius 0) or a moving circle against every queryable collider, nearest first.
		private static RaycastHit2D[] CastAll(Vector2 origin, Vector2 direction, float distance, int layerMask, float radius)
		{
			Vector2 d = direction.normalized;
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Queryable(layerMask))
			{
				float t;
				Vector2 normal;
				if (Cast(ShapeOf(c), origin, d, radius, out t, out normal) && t <= distance)
				{
					hits.Add(new RaycastHit2D(c, origin + d * t, normal, t));
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		// Enabled colliders of active objects on a layer of the mask, triggers included.
		private static List<Collider2D> Queryable(int layerMask)
		{
			List<Collider2D> result = new List<Collider2D>();
			foreach (Collider2D c in Collider2D.s_enabled)
			{
				if (c.IsLive && ((1 << c.gameObject.layer) & layerMask) != 0)
				{
					result.Add(c);
				}
			}
			return result;
		}

		#endregion

		#region Simulation

		/// <summary>
		/// One fixed step: each awake body with an enabled circle moves by its velocity in sub-steps of at most
		/// half its radius, bounces off the non-trigger colliders that no body owns and sends the Enter messages.
		/// </summary>
		internal static void Simulate(float step)
		{
			s_touching.RemoveWhere(pair => !StillTouching(pair));
			Collider2D[] colliders = Collider2D.s_enabled.ToArray();
			List<Obstacle> obstacles = new List<Obstacle>();
			List<KeyValuePair<Rigidbody2D, CircleCollider2D>> bodies = new List<KeyValuePair<Rigidbody2D, CircleCollider2D>>();
			foreach (Collider2D c in colliders)
			{
				if (!c.IsLive)
				{
					continue;
				}
				Rigidbody2D body = c.GetComponentInParent<Rigidbody2D>();
				if (body == null)
				{
					Obstacle o = new Obstacle();
					o.m_collider = c;
					o.m_shape = ShapeOf(c);
					o.m_reach = o.m_shape.m_box ? o.m_shape.m_half.magnitude : o.m_shape.m_radius;
					obstacles.Add(o);
				}
				else if (c is CircleCollider2D && !bodies.Any(b => ReferenceEquals(b.Key, body)))
				{
					bodies.Add(new KeyValuePair<Rigidbody2D, CircleCollider2D>(body, (CircleCollider2D)c));
				}
			}
			foreach (KeyValuePair<Rigidbody2D, CircleCollider2D> body in bodies)
			{
				Move(body.Key, body.Value, step, obstacles);
			}
		}

		/// <summary>A disabled or destroyed collider loses its contacts, so it gets a new Enter when it comes back.</summary>
		internal static void ForgetContacts(Collider2D collider)
		{
			s_touching.RemoveWhere(pair => ReferenceEquals(pair.Item1, collider) || ReferenceEquals(pair.Item2, collider));
		}

		private static bool Moving(Rigidbody2D body, CircleCollider2D circle)
		{
			return Object.IsAlive(body) && !body.IsSleeping() && body.gameObject.activeInHierarchy && circle.IsLive;
		}

		private static void Move(Rigidbody2D body, CircleCollider2D circle, float step, List<Obstacle> obstacles)
		{
			float left = step;
			for (int i = 0; left > 0f && i < MaxSubSteps; i++)
			{
				if (!Moving(body, circle))
				{
					return;
				}
				Vector2 v = body.velocity;
				float speed = v.magnitude;
				float maxMove = Math.Max(circle.WorldRadius() * 0.5f, 0.001f);
				float h = speed * left > maxMove ? maxMove / speed : left;
				left -= h;
				Transform t = body.transform;
				t.position = t.position + new Vector3(v.x * h, v.y * h, 0f);
				if (!Resolve(body, circle, obstacles))
				{
					return;
				}
				s_touching.RemoveWhere(pair => ReferenceEquals(pair.Item1, circle) && !StillTouching(pair));
			}
		}

		// Handles every obstacle the circle overlaps, nearest first; false when the body must stop moving.
		private static bool Resolve(Rigidbody2D body, CircleCollider2D circle, List<Obstacle> obstacles)
		{
			Vector2 center = circle.WorldCenter();
			float radius = circle.WorldRadius();
			List<KeyValuePair<float, Obstacle>> touched = new List<KeyValuePair<float, Obstacle>>();
			foreach (Obstacle o in obstacles)
			{
				float dx = center.x - o.m_shape.m_center.x;
				float dy = center.y - o.m_shape.m_center.y;
				float reach = radius + o.m_reach;
				if (dx * dx + dy * dy > reach * reach)
				{
					continue;
				}
				float sep;
				Vector2 normal;
				Vector2 point;
				Contact(o.m_shape, center, out sep, out normal, out point);
				if (sep < radius && o.m_collider.IsLive)
				{
					touched.Add(new KeyValuePair<float, Obstacle>(sep, o));
				}
			}
			// In a wedge, leaving one obstacle can push the ball into the other: a few passes settle it.
			List<Obstacle> ordered = touched.OrderBy(e => e.Key).Select(e => e.Value).ToList();
			for (int pass = 0; pass < MaxPasses; pass++)
			{
				bool pushed = false;
				foreach (Obstacle o in ordered)
				{
					if (!Moving(body, circle))
					{
						return false;
					}
					pushed |= Touch(body, circle, o);
				}
				if (!pushed)
				{
					break;
				}
			}
			return Moving(body, circle);
		}

		// One overlapping obstacle: push out and bounce (not for a trigger), then Enter if the pair is new; true when pushed.
		private static bool Touch(Rigidbody2D body, CircleCollider2D circle, Obstacle o)
		{
			Collider2D other = o.m_collider;
			if (!other.IsLive)
			{
				return false;
			}
			// Read again: the game may have moved or resized the ball in an earlier message.
			float radius = circle.WorldRadius();
			float sep;
			Vector2 normal;
			Vector2 point;
			Contact(o.m_shape, circle.WorldCenter(), out sep, out normal, out point);
			if (sep >= radius)
			{
				return false;
			}
			bool trigger = circle.isTrigger || other.isTrigger;
			if (!trigger)
			{
				body.transform.position = body.transform.position + (Vector3)(normal * (radius - sep));
				Vector2 v = body.velocity;
				float vn = v.x * normal.x + v.y * normal.y;
				if (vn < 0f)
				{
					body.velocity = new Vector2(v.x - 2f * vn * normal.x, v.y - 2f * vn * normal.y);
				}
			}
			if (s_touching.Add((circle, other)))
			{
				if (trigger)
				{
					SendToBody(body, circle, "OnTriggerEnter2D", other);
					Send(other.gameObject, "OnTriggerEnter2D", circle);
				}
				else
				{
					SendToBody(body, circle, "OnCollisionEnter2D", new Collision2D(other, new[] { new ContactPoint2D(point) }));
					Send(other.gameObject, "OnCollisionEnter2D", new Collision2D(circle, new[] { new ContactPoint2D(point) }));
				}
			}
			return !trigger && radius - sep > InsideTolerance;
		}

		private static bool StillTouching((CircleCollider2D, Collider2D) pair)
		{
			if (!pair.Item1.IsLive || !pair.Item2.IsLive)
			{
				return false;
			}
			float sep;
			Vector2 normal;
			Vector2 point;
			Contact(ShapeOf(pair.Item2), pair.Item1.WorldCenter(), out sep, out normal, out point);
			return sep <= pair.Item1.WorldRadius() + ContactTolerance;
		}

		// The body's messages go to the collider's object, and to the body's object when that is another one.
		private static void SendToBody(Rigidbody2D body, CircleCollider2D circle, string message, object arg)
		{
			Send(circle.gameObject, message, arg);
			if (!ReferenceEquals(body.gameObject, circle.gameObject))
			{
				Send(body.gameObject, message, arg);
			}
		}

		private static void Send(GameObject go, string message, object arg)
		{
			if (Object.IsAlive(go) && go.activeInHierarchy)
			{
				Engine.SendMessage(go, message, arg);
			}
		}

		#endregion

		#region Geometry

		private static Shape ShapeOf(Collider2D c)
		{
			Shape s = new Shape();
			s.m_center = c.WorldCenter();
			BoxCollider2D box = c as BoxCollider2D;
			if (box != null)
			{
				s.m_box = true;
				s.m_half = box.WorldHalfSize();
				Vector3 x = c.transform.rotation * Vector3.right;
				Vector2 axis = new Vector2(x.x, x.y).normalized;
				s.m_axis = axis.sqrMagnitude > 0f ? axis : new Vector2(1f, 0f);
			}
			else
			{
				CircleCollider2D circle = c as CircleCollider2D;
				s.m_radius = circle != null ? circle.WorldRadius() : 0f;
			}
			return s;
		}

		private static float Dot(Vector2 a, Vector2 b)
		{
			return a.x * b.x + a.y * b.y;
		}

		private static Vector2 Sub(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x - b.x, a.y - b.y);
		}

		private static Vector2 Perp(Vector2 a)
		{
			return new Vector2(-a.y, a.x);
		}

		private static Vector2 ToWorld(Shape s, Vector2 local)
		{
			return s.m_axis * local.x + Perp(s.m_axis) * local.y;
		}

		/// <summary>
		/// The signed distance from p to the shape's surface (negative inside), the surface normal facing p
		/// and the nearest surface point.
		/// </summary>
		private static void Contact(Shape s, Vector2 p, out float sep, out Vector2 normal, out Vector2 point)
		{
			Vector2 m = Sub(p, s.m_center);
			if (!s.m_box)
			{
				float len = m.magnitude;
				normal = len > 1e-6f ? m * (1f / len) : new Vector2(0f, 1f);
				sep = len - s.m_radius;
				point = s.m_center + normal * s.m_radius;
				return;
			}
			float lx = Dot(m, s.m_axis);
			float ly = Dot(m, Perp(s.m_axis));
			float hx = s.m_half.x;
			float hy = s.m_half.y;
			Vector2 localNormal;
			Vector2 localPoint;
			if (Math.Abs(lx) > hx || Math.Abs(ly) > hy)
			{
				localPoint = new Vector2(Math.Max(-hx, Math.Min(hx, lx)), Math.Max(-hy, Math.Min(hy, ly)));
				Vector2 d = Sub(new Vector2(lx, ly), localPoint);
				sep = d.magnitude;
				localNormal = d * (1f / sep);
			}
			else if (hx - Math.Abs(lx) <= hy - Math.Abs(ly))
			{
				float side = lx < 0f ? -1f : 1f;
				sep = Math.Abs(lx) - hx;
				localNormal = new Vector2(side, 0f);
				localPoint = new Vector2(side * hx, ly);
			}
			else
			{
				float side = ly < 0f ? -1f : 1f;
				sep = Math.Abs(ly) - hy;
				localNormal = new Vector2(0f, side);
				localPoint = new Vector2(lx, side * hy);
			}
			normal = ToWorld(s, localNormal);
			point = s.m_center + ToWorld(s, localPoint);
		}

		/// <summary>
		/// A ray from o along the unit d against the shape grown by radius (a moving circle): the distance
		/// and the surface normal. A start inside hits at 0 with the normal against d.
		/// </summary>
		private static bool Cast(Shape s, Vector2 o, Vector2 d, float radius, out float t, out Vector2 normal)
		{
			float sep;
			Vector2 ignored;
			Contact(s, o, out sep, out ignored, out ignored);
			if (sep < radius - InsideTolerance)
			{
				t = 0f;
				normal = d * -1f;
				return true;
			}
			t = float.PositiveInfinity;
			normal = Vector2.zero;
			if (d.sqrMagnitude == 0f)
			{
				return false;
			}
			if (!s.m_box)
			{
				if (!RayCircle(Sub(o, s.m_center), d, Vector2.zero, s.m_radius + radius, ref t, ref normal))
				{
					return false;
				}
			}
			else
			{
				Vector2 m = Sub(o, s.m_center);
				Vector2 lo = new Vector2(Dot(m, s.m_axis), Dot(m, Perp(s.m_axis)));
				Vector2 ld = new Vector2(Dot(d, s.m_axis), Dot(d, Perp(s.m_axis)));
				float hx = s.m_half.x;
				float hy = s.m_half.y;
				// The box grown by radius: two crossed boxes and four corner circles.
				bool hit = RaySlab(lo, ld, hx + radius, hy, ref t, ref normal);
				if (radius > 0f)
				{
					hit |= RaySlab(lo, ld, hx, hy + radius, ref t, ref normal);
					hit |= RayCircle(lo, ld, new Vector2(hx, hy), radius, ref t, ref normal);
					hit |= RayCircle(lo, ld, new Vector2(-hx, hy), radius, ref t, ref normal);
					hit |= RayCircle(lo, ld, new Vector2(hx, -hy), radius, ref t, ref normal);
					hit |= RayCircle(lo, ld, new Vector2(-hx, -hy), radius, ref t, ref normal);
				}
				if (!hit)
				{
					return false;
				}
				normal = ToWorld(s, normal);
			}
			return true;
		}

		// Ray against an axis-aligned box of half extents (ex, ey) at the origin; keeps the nearer hit in t, normal.
		private static bool RaySlab(Vector2 o, Vector2 d, float ex, float ey, ref float t, ref Vector2 normal)
		{
			float enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			Vector2 enterNormal = Vector2.zero;
			for (int axis = 0; axis < 2; axis++)
			{
				float oa = axis == 0 ? o.x : o.y;
				float da = axis == 0 ? d.x : d.y;
				float e = axis == 0 ? ex : ey;
				if (Math.Abs(da) < 1e-9f)
				{
					if (Math.Abs(oa) > e)
					{
						return false;
					}
					continue;
				}
				float t1 = (-e - oa) / da;
				float t2 = (e - oa) / da;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > enter)
				{
					enter = t1;
					float side = da > 0f ? -1f : 1f;
					enterNormal = axis == 0 ? new Vector2(side, 0f) : new Vector2(0f, side);
				}
				exit = Math.Min(exit, t2);
			}
			if (enter > exit || exit < 0f)
			{
				return false;
			}
			enter = Math.Max(enter, 0f);
			if (enter >= t)
			{
				return false;
			}
			t = enter;
			normal = enterNormal;
			return true;
		}

		// Ray against a circle; keeps the nearer hit in t, normal.
		private static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, ref float t, ref Vector2 normal)
		{
			if (r <= 0f)
			{
				return false;
			}
			Vector2 m = Sub(o, c);
			float b = Dot(m, d);
			float q = Dot(m, m) - r * r;
			if (q > 0f && b > 0f)
			{
				return false;
			}
			float disc = b * b - q;
			if (disc < 0f)
			{
				return false;
			}
			float enter = Math.Max(-b - (float)Math.Sqrt(disc), 0f);
			if (enter >= t)
			{
				return false;
			}
			t = enter;
			normal = Sub(o + d * enter, c) * (1f / r);
			return true;
		}

		// A box against a shape, touching counts: a circle by its distance, a box by the separating axes.
		private static bool Overlaps(Shape box, Shape other)
		{
			if (!other.m_box)
			{
				float sep;
				Vector2 normal;
				Vector2 point;
				Contact(box, other.m_center, out sep, out normal, out point);
				return sep <= other.m_radius;
			}
			Vector2[] axes = { box.m_axis, Perp(box.m_axis), other.m_axis, Perp(other.m_axis) };
			return axes.All(u => Math.Abs(Dot(Sub(other.m_center, box.m_center), u)) <= Extent(box, u) + Extent(other, u));
		}

		// Half the length of a box's projection on the unit u.
		private static float Extent(Shape box, Vector2 u)
		{
			return box.m_half.x * Math.Abs(Dot(box.m_axis, u)) + box.m_half.y * Math.Abs(Dot(Perp(box.m_axis), u));
		}

		#endregion
	}
}
