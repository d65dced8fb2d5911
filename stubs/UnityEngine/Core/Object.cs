// Stand-in for Unity's UnityEngine.Object: identity, fake null, Instantiate, deferred Destroy, DontDestroyOnLoad.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextId = 0;

		private readonly int m_instanceId = ++s_nextId;
		private string m_name = "";
		internal bool m_destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value ?? ""; }
		}

		public int GetInstanceID()
		{
			return m_instanceId;
		}

		internal static bool IsAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null);
			bool bNull = ReferenceEquals(b, null);
			if (aNull && bNull)
			{
				return true;
			}
			if (bNull)
			{
				return a.m_destroyed;
			}
			if (aNull)
			{
				return b.m_destroyed;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
			{
				return false;
			}
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return m_instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Instantiate(original, null);
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Instantiate(original, null);
		}

		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = Engine.TransformOf(target);
			if (t)
			{
				// Marks the root of a child's hierarchy; Unity accepts only root objects and warns
				// otherwise.
				t.root.gameObject.m_dontDestroyOnLoad = true;
			}
		}
	}
}
