// Stand-in for Unity's UnityEngine.GameObject: components, activation and hierarchy.
using System;
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_dontDestroyOnLoad;
		internal bool m_pendingDestroy;

		public GameObject(string name, params Type[] components)
			: this(name, false, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform))
		{
			foreach (Type type in components)
			{
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					AddComponent(type);
				}
			}
		}

		internal GameObject(string name, bool isAsset, Type transformType)
		{
			this.name = name;
			m_isAsset = isAsset;
			Engine.AddComponentInternal(this, transformType);
			if (!isAsset)
			{
				Engine.RegisterRoot(this);
			}
		}

		public int layer { get; set; }

		public Transform transform
		{
			get { return (Transform)m_components[0]; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_parent)
				{
					if (!t.gameObject.m_activeSelf)
					{
						return false;
					}
				}
				return !m_destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed)
			{
				return;
			}
			Transform parent = transform.m_parent;
			bool parentActive = parent == null || parent.gameObject.activeInHierarchy;
			if (!value)
			{
				if (parentActive)
				{
					Engine.Deactivate(this);
				}
				m_activeSelf = false;
			}
			else
			{
				m_activeSelf = true;
				if (parentActive)
				{
					Engine.Activate(this);
				}
			}
		}

		public T AddComponent<T>()
		{
			return (T)(object)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			// Nothing here stops a second Transform from being added; Unity refuses that and logs
			// an error.
			Component c = Engine.AddComponentInternal(this, componentType);
			Engine.ActivateComponent(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && Object.IsAlive(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_components)
			{
				if (c is T && Object.IsAlive(c))
				{
					result.Add((T)(object)c);
				}
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> result = new List<T>();
			Collect(this, includeInactive, result);
			return result.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.m_parent)
			{
				if (t.gameObject.activeInHierarchy)
				{
					T c = t.gameObject.GetComponent<T>();
					if (c != null)
					{
						return c;
					}
				}
			}
			return default(T);
		}

		private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
		{
			if (!includeInactive && !go.m_activeSelf)
			{
				return;
			}
			if (includeInactive || go.activeInHierarchy)
			{
				foreach (Component c in go.m_components)
				{
					if (c is T && Object.IsAlive(c))
					{
						result.Add((T)(object)c);
					}
				}
			}
			foreach (Transform child in go.transform.m_children)
			{
				Collect(child.gameObject, includeInactive, result);
			}
		}
	}
}
