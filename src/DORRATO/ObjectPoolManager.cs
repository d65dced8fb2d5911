/*
 * Pools GameObjects per prefab so they are reused instead of made and destroyed. Static wrappers
 * create the manager on first use and pass every spawn to SpawnImpl: it finds or creates the
 * ObjectCache for the prefab, takes an available object, runs its IReusableObject hook, places and
 * activates it, and records it as handed out. DestroyWithPool reverses this, but only for recorded
 * objects, which go back to their cache through the ObjectCacheHelper back-reference. Spawns
 * return null when a cache has nothing available, so callers must check.
 */
namespace DORRATO
{
    using UnityEngine;
    using DORRATO.Generic;
    using DORRATO.Internal;

    public class ObjectPoolManager: SingletonBehaviour<ObjectPoolManager>
    {
        // singleton ----------------------------------------------------------

        private static ObjectPoolManager CreateInstance()
        {
            // Builds a fresh scene object carrying the manager; the static spawn wrappers call
            // this whenever Instance is null, so spawning never needs a manager placed in the
            // scene beforehand.
            GameObject obj = new GameObject("[[[ NORLAZA_OBJECT_POOL_MANAGER ]]]");
            return(obj.AddComponent<ObjectPoolManager>());
        }

        // data member --------------------------------------------------------

        public GameObject[] m_preInstantiates = new GameObject[0];

        /// <summary>
        /// Parent handed to each new ObjectCache; set from this object's transform in OnInitialize.
        /// </summary>
        private Transform m_rootTransform = null;
        /// <summary>
        /// Used as a set of objects currently handed out (the value is always true); DestroyImpl
        /// accepts only objects found here.
        /// </summary>
        private System.Collections.Hashtable m_activatedObjects = new System.Collections.Hashtable();
        /// <summary>
        /// One cache per prefab, keyed by the prefab reference itself, so two different prefab
        /// assets never share pooled objects.
        /// </summary>
        private System.Collections.Generic.Dictionary<GameObject, ObjectCache> m_cacheTable = new System.Collections.Generic.Dictionary<GameObject, ObjectCache>();


        // wrapped function ---------------------------------------------------

        public static GameObject InstantiateWithPool(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            // Unity's bool conversion is false for both null and destroyed objects, so a destroyed
            // prefab also yields null here.
            if (false == (bool)prefab) return(null);

            if (null == Instance) CreateInstance();

            return(Instance.SpawnImpl(prefab, position, rotation));
        }

        public static GameObject InstantiateWithPool(GameObject prefab, Vector3 position)
        {
            if (false == (bool)prefab) return(null);

            if (null == Instance) CreateInstance();

            return(Instance.SpawnImpl(prefab, position, Quaternion.identity));
        }

        public static GameObject InstantiateWithPool(GameObject prefab)
        {
            if (false == (bool)prefab) return(null);

            if (null == Instance) CreateInstance();

            return(Instance.SpawnImpl(prefab, Vector3.zero, Quaternion.identity));
        }

        public static void InstantiateVfx(GameObject prefab, Vector3 position)
        {
            if (false == (bool)prefab) return;

            if (null == Instance) CreateInstance();

            GameObject obj = Instance.SpawnImpl(prefab, position, Quaternion.identity);

            if ((bool)obj)
            {
            }
        }

        public static void InstantiateVfxWithColor(GameObject prefab, Vector3 position, Color color)
        {
            if (false == (bool)prefab) return;

            if (null == Instance) CreateInstance();

            GameObject obj = Instance.SpawnImpl(prefab, position, Quaternion.identity);

            if ((bool)obj)
            {
                ParticleSystemPlayer ps = obj.GetComponent<ParticleSystemPlayer>();
                ps.PlayWithColor(color);
            }
        }

        /// <summary>
        /// The typed overloads return the component of type T on the spawned object, or null when
        /// it has none.
        /// </summary>
        public static T InstantiateWithPool<T>(GameObject prefab, Vector3 position, Quaternion rotation) where T : MonoBehaviour
        {
            if (false == (bool)prefab) return(null);

            if (null == Instance) CreateInstance();

            GameObject obj = Instance.SpawnImpl(prefab, position, rotation);
            return(obj.GetComponent(typeof(T)) as T);
        }

        public static T InstantiateWithPool<T>(GameObject prefab, Vector3 position) where T : MonoBehaviour
        {
            if (false == (bool)prefab) return(null);

            if (null == Instance) CreateInstance();

            GameObject obj = Instance.SpawnImpl(prefab, position, Quaternion.identity);
            return(obj.GetComponent(typeof(T)) as T);
        }

        public static T InstantiateWithPool<T>(GameObject prefab) where T : Component
        {
            if (false == (bool)prefab) return(null);

            if (null == Instance) CreateInstance();

            GameObject obj = Instance.SpawnImpl(prefab, Vector3.zero, Quaternion.identity);
            return(obj.GetComponent(typeof(T)) as T);
        }

        public static void DestroyWithPool(GameObject objectToDestroy)
        {
            // Unlike spawning, returning an object never creates a manager; with no valid instance
            // the call does nothing.
            if (false == IsValidInstance) return;

            Instance.DestroyImpl(objectToDestroy);
        }

        /// <summary>
        /// Forwards the component's owning GameObject, so the whole object returns to the pool.
        /// </summary>
        public static void DestroyWithPool(Component component)
        {
            DestroyWithPool(component.gameObject);
        }


        // initialize ---------------------------------------------------------

        protected override void OnInitialize()
        {
            m_rootTransform = transform;

            // Prewarm: each listed prefab is spawned and immediately returned, which creates its
            // cache ahead of the first real spawn.
            for (int i = 0; i < m_preInstantiates.Length; i++)
            {
                GameObject obj = SpawnImpl(m_preInstantiates[i], Vector3.zero, Quaternion.identity);
                DestroyImpl(obj);
            }
        }

        protected override void OnDestroySingleton()
        {
            // Each cache is cleared before the table is dropped; afterwards m_cacheTable is null,
            // so this instance can no longer spawn.
            foreach (System.Collections.Generic.KeyValuePair<GameObject, ObjectCache> item in m_cacheTable)
            {
                ObjectCache cache = item.Value;
                cache.Clear();
            }
            m_cacheTable.Clear();
            m_cacheTable = null;

            base.OnDestroySingleton();
        }

        // SpawnImpl ----------------------------------------------------------

        private GameObject SpawnImpl(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (null == prefab) return(null);

            ObjectCache cache = null;
            GameObject instance = null;

            // The first spawn of a prefab creates its cache; later spawns reuse it.
            if (false == m_cacheTable.TryGetValue(prefab, out cache))
            {
                cache = new ObjectCache(prefab, m_rootTransform);
                m_cacheTable.Add(prefab, cache);
            }

            instance = cache.GetAvailableObject();

            // if no available, return null
            // so, user must decide what to do. (ex> generate exception in debug)
            // otherwise, user does not know there's no available object. and it causes bug.
            if (null != instance)
            {
                // The activation hook runs before the object is moved and activated, so at that
                // point it still has its previous position and rotation.
                IReusableObject reusable = instance.GetComponent<IReusableObject>();
                if (null != reusable)
                {
                    reusable.OnActiveReusable();
                }

                instance.transform.position = position;
                instance.transform.rotation = rotation;
                // filter to avoid no reason SetActive(true)
                if (false == instance.activeSelf) instance.SetActive(true);

                // Indexer assignment, not Add, so recording an object that is already present does
                // not throw.
                m_activatedObjects[instance] = true;
            }

            return(instance);
        }

        
        private void DestroyImpl(GameObject objectToDestroy)
        {
            // A second call for an object already returned finds no entry here; it is logged and
            // left in its cache, and only an object that no cache made is destroyed.
            if (true == m_activatedObjects.ContainsKey(objectToDestroy))
            {
                // The deactivation hook runs first, then the object is restored to the cache that
                // produced it, then it is dropped from the handed-out set.
                IReusableObject reusable = objectToDestroy.GetComponent<IReusableObject>();
                if (null != reusable)
                {
                    reusable.OnInactiveReusable();
                }

                ObjectCacheHelper helper = objectToDestroy.GetComponent<ObjectCacheHelper>();

                // Without a helper there is no cache to restore to; the object is only dropped
                // from the handed-out set and left as it is.
                if (null != helper)
                    helper.m_cache.Restore(objectToDestroy);

                m_activatedObjects.Remove(objectToDestroy);
            }
            else
            {
                Log.Error("Not managed object - " + objectToDestroy.name );
                if (null == objectToDestroy.GetComponent<ObjectCacheHelper>())
                {
                    Destroy(objectToDestroy);
                }
            }
        }
    }
}
