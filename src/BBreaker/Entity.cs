/*
 * Serves as the base pooled object for things on the board. It records a grid position and places
 * itself through the board, applies the sorting layer and order to its listed renderers, and
 * switches all child 2D colliders with its active flag. It also exposes integer values from child
 * providers, keyed by type. On destruction it turns off its colliders, spawns a destroy effect
 * when active (optionally tinted), and returns to the pool if the board accepts the removal.
 * SetFieldPosition and OnDestroyed both use the board, so it must be attached first.
 */
using NorlaZa.AlviRix.PBrick;
using System.Collections.Generic;
using UnityEngine;
using DORRATO;
using DORRATO.Internal;

namespace BBreaker
{
    public class Entity : MonoBehaviour, IReusableObject
    {
        [System.Serializable]
        public class SortingElement
        {
            public Renderer m_renderer;
            public int m_orderInLayer;
        }

        [HideInInspector]
        public int m_sortingLayerId;
        [HideInInspector]
        public int m_orderInLayer;
        public SortingElement[] m_sortingElements;

        [Header("Destroy Vfx")]
        public bool m_destroyFxWithColor;
        public Color m_destroyFxColor = Color.white;
        public GameObject m_destroyFxPrefab;

        protected BrickPlayBoard m_board;
        public int Id
        {
            get
            {
                return gameObject.GetInstanceID();
            }
        }
        protected BBreaker.Math.Point m_fieldPosition;
        protected BBreaker.Math.Point m_screenPosition;
        protected Transform m_transform;
        /// <summary>
        /// Returns the cached transform, fetching it when the cache is empty, such as before Awake
        /// has run.
        /// </summary>
        public Transform SafeTransform
        {
            get
            {
                if (!m_transform)
                {
                    m_transform = transform;
                }
                return m_transform;
            }
        }
        public bool IsActive { get; protected set; }

        public BBreaker.Math.Point FieldPoint
        {
            get
            {
                return m_fieldPosition;
            }
        }

        private Dictionary<ProviderType, IProvider> m_providerDict;

        protected virtual void Awake()
        {
            m_transform = transform;
            UpdateRenderOrder();

            PrepareProviders();
        }

        /// <summary>
        /// Each order is baseOrder plus the entity's order plus the element's offset. With
        /// SetBaseOrder(3) and the default step of 10, an entity order of 2 and an element offset
        /// of 1, the renderer gets 33. Elements without a renderer are skipped.
        /// </summary>
        protected virtual void UpdateRenderOrder(int baseOrder = 0)
        {
            for (int i = 0; i < m_sortingElements.Length; ++i)
            {
                if (!m_sortingElements[i].m_renderer)
                {
                    continue;
                }

                m_sortingElements[i].m_renderer.sortingLayerID = m_sortingLayerId;
                m_sortingElements[i].m_renderer.sortingOrder = baseOrder + m_orderInLayer + m_sortingElements[i].m_orderInLayer;
            }
        }

        /// <summary>
        /// Every enable turns all active child colliders on, whatever the value of IsActive.
        /// </summary>
        protected virtual void OnEnable()
        {
            Collider2D[] collider2Ds = GetComponentsInChildren<Collider2D>();
            foreach (var collider2D in collider2Ds)
            {
                collider2D.enabled = true;
            }
        }

        public void AttachTo(Transform parent)
        {
            SafeTransform.parent = parent;
        }

        /// <summary>
        /// Stores the board, optionally reparents the entity under the board's base transform, and
        /// resets the local scale to 1.
        /// </summary>
        public virtual void AttachTo(BrickPlayBoard board, bool resetScale = true, bool attachTransform = false)
        {
            m_board = board;

            if (attachTransform)
            {
                SafeTransform.parent = board.BaseTransform;
            }

            if (resetScale)
            {
                SafeTransform.localScale = Vector3.one;
            }
        }

        public virtual void DetachFrom()
        {
            if (SafeTransform.parent)
            {
                SafeTransform.parent = null;
            }

            m_board = null;
        }

        public virtual void OnActiveReusable()
        {

        }

        public virtual void OnInactiveReusable()
        {

        }

        /// <summary>
        /// Placing an entity always leaves it inactive with its colliders off, so it must be
        /// activated again separately.
        /// </summary>
        public virtual void SetFieldPosition(int x, int y)
        {
            m_fieldPosition.x = x;
            m_fieldPosition.y = y;

            SafeTransform.localPosition = m_board.GetPositionInBoard(this, x, y);
            OnUpdatedPosition();

            Inactivate();
        }

        public void SetBaseOrder(int order, int step = 10)
        {
            UpdateRenderOrder(order * step);
        }

        public virtual void Activate()
        {
            IsActive = true;

            TurnOnCollider();
        }

        public virtual void Inactivate()
        {
            IsActive = false;

            TurnOffCollider();
        }

        protected virtual void OnUpdatedPosition()
        {

        }

        protected void TurnOnCollider()
        {
            Collider2D[] collider2Ds = GetComponentsInChildren<Collider2D>();
            foreach (var collider2D in collider2Ds)
            {
                collider2D.enabled = true;
            }
        }

        protected void TurnOffCollider()
        {
            Collider2D[] collider2Ds = GetComponentsInChildren<Collider2D>();
            foreach (var collider2D in collider2Ds)
            {
                collider2D.enabled = false;
            }
        }

        protected virtual void StoreCurrentState()
        {
        }

        public virtual void RestoreState()
        {
        }

        /// <summary>
        /// Colliders go off first. The destroy effect spawns only for an active entity, and the
        /// object goes back to the pool only when the board's OnDestroyedEntity returns true.
        /// </summary>
        public virtual void OnDestroyed()
        {
            TurnOffCollider();

            if (IsActive)
            {
                if (m_destroyFxPrefab)
                {
                    if (m_destroyFxWithColor)
                    {
                        ObjectPoolManager.InstantiateVfxWithColor(m_destroyFxPrefab, m_transform.position, m_destroyFxColor);
                    }
                    else
                    {
                        ObjectPoolManager.InstantiateVfx(m_destroyFxPrefab, m_transform.position);
                    }
                }
            }

            if (m_board.OnDestroyedEntity(this))
            {
                ObjectPoolManager.DestroyWithPool(this);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each ProviderType may appear at most once
        /// among the children; with no providers the dictionary stays null.
        /// </summary>
        private void PrepareProviders()
        {
            IProvider[] providers = GetComponentsInChildren<IProvider>();
            if (0 < providers.Length)
            {
                m_providerDict = new Dictionary<ProviderType, IProvider>();
                foreach (IProvider provider in providers)
                {
                    m_providerDict.Add(provider.Type, provider);
                }
            }
        }

        /// <summary>
        /// Returns 0 when there are no providers or none of the given type.
        /// </summary>
        public int GetValue(ProviderType type)
        {
            if (null == m_providerDict || !m_providerDict.ContainsKey(type))
            {
                return 0;
            }

            return m_providerDict[type].Value;
        }
    }
}
