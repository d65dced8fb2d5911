// Stand-in for Unity's UnityEngine.Collider2D, BoxCollider2D and CircleCollider2D: collider shapes (the 2D physics uses them).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		// Colliders whose OnEnable ran (enabled, on an active object, not a prefab asset), in enable order.
		internal static readonly List<Collider2D> s_enabled = new List<Collider2D>();

		[SerializeField] private bool m_IsTrigger;
		[SerializeField] private Vector2 m_Offset;

		public bool isTrigger
		{
			get { return m_IsTrigger; }
		}

		/// <summary>Not destroyed, enabled and on an active object: the physics sees it.</summary>
		internal bool IsLive
		{
			get { return Object.IsAlive(this) && isActiveAndEnabled; }
		}

		/// <summary>The offset in world space: transform position + rotation * (offset scaled by lossyScale).</summary>
		internal Vector2 WorldCenter()
		{
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			return t.position + t.rotation * new Vector3(m_Offset.x * scale.x, m_Offset.y * scale.y, 0f);
		}

		private void OnEnable()
		{
			s_enabled.Remove(this);
			s_enabled.Add(this);
		}

		private void OnDisable()
		{
			s_enabled.Remove(this);
			Physics2D.ForgetContacts(this);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] private Vector2 m_Size = Vector2.one;

		/// <summary>Half the size times the absolute lossyScale.</summary>
		internal Vector2 WorldHalfSize()
		{
			Vector3 scale = transform.lossyScale;
			return new Vector2(Math.Abs(m_Size.x * scale.x) / 2f, Math.Abs(m_Size.y * scale.y) / 2f);
		}
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] private float m_Radius = 0.5f;

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		/// <summary>The radius times the larger absolute lossyScale of x and y.</summary>
		internal float WorldRadius()
		{
			Vector3 scale = transform.lossyScale;
			return m_Radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
		}
	}
}
