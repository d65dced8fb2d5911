/*
 * Keeps a pool of instances of one prefab under a single group GameObject. The constructor creates
 * the group and an initial batch, and each batch is m_cacheSize copies. Each copy gets an
 * ObjectCacheHelper, which parents it under the group, names it with a running index and
 * deactivates it. GetAvailableObject moves an instance from the available list to the used list,
 * adding a new batch first if none is left. Restore moves it back and resets its transform. Clear
 * destroys everything and sets both lists to null, so the cache cannot be used after that.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DORRATO.Internal
{
	public class ObjectCacheHelper : MonoBehaviour
	{
		[HideInInspector] public ObjectCache m_cache;
		public void Initialize( ObjectCache cache, int index )
		{
			m_cache = cache;
			// Needs the cache's group to exist already; the ObjectCache constructor creates
			// m_group before it calls Expand.
			transform.parent = m_cache.m_group.transform;
			transform.localPosition = Vector3.zero;
			name = m_cache.m_prefab.name + "_" + index;

			gameObject.SetActive( false );
		}
	}

	public class ObjectCache
	{
		public GameObject m_prefab;
		public GameObject m_group;

		int m_cacheIndex = 0;
		public int m_cacheSize = 1;
		List<GameObject> m_usedList = new List<GameObject>();
		List<GameObject> m_availableList = new List<GameObject>();

		/// <summary>
		/// True whenever nothing is checked out, including right after construction.
		/// </summary>
		public bool IsInvalid { get { return 0 == m_usedList.Count; } }

		public ObjectCache( GameObject prefab, Transform parent )
		{
			m_prefab = prefab;

			m_group = new GameObject( m_prefab.name );
			m_group.transform.parent = parent;

			Expand( m_cacheSize );
		}

		private void Expand( int count )
		{
			for( int i = 0; i < count; ++i )
			{
				var instance = GameObject.Instantiate<GameObject>( m_prefab );
				if( null != instance )
				{
					var helper = instance.AddComponent<ObjectCacheHelper>();
					// The index grows only for instances that were really created, so names keep
					// counting up across batches, e.g. prefab "Coin" gives Coin_0, then Coin_1
					// after the next expansion.
					helper.Initialize( this, m_cacheIndex++ );
					
					m_availableList.Add( instance );
				}
			}
		}

		public GameObject GetAvailableObject()
		{
			if( m_availableList.Count == 0 )
			{
				Expand( m_cacheSize );
			}

			if( 0 < m_availableList.Count )
			{
				// Takes from the end, so the most recently restored instance is handed out first
				// and the list never shifts.
				var go = m_availableList[m_availableList.Count - 1];
				m_availableList.RemoveAt( m_availableList.Count - 1 );
				m_usedList.Add( go );

				return go;
			}
			// Reached only when an expansion created nothing.
			return null;
		}

		public void Restore( GameObject go )
		{
			go.SetActive( false );

			m_usedList.Remove( go );
			m_availableList.Add( go );

			go.transform.parent = m_group.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;
		}

		public void Clear()
		{
			foreach( var go in m_usedList )
			{
				GameObject.Destroy( go );
			}
			m_usedList.Clear();
			// Both lists are null from here on, so any later GetAvailableObject, Restore or
			// IsInvalid call throws a NullReferenceException.
			m_usedList = null;

			foreach( var go in m_availableList )
			{
				GameObject.Destroy( go );
			}
			m_availableList.Clear();
			m_availableList = null;

			if( null != m_group )
			{
				GameObject.Destroy( m_group );
				m_group = null;
			}
		}
	}
}
