/*
 * Base component for per-cell behaviours. Initialize stores the owning Cell and leaves the
 * component disabled, and OnDeployed records the owner's local position. The scroll, store and
 * restore hooks do nothing unless a subclass overrides them.
 */
using UnityEngine;

namespace BBreaker.Action
{
    public abstract class Action : MonoBehaviour
    {
        protected Cell m_owner;
        /// <summary>
        /// Initially positioned position when entity deployed.
        /// </summary>
        protected Vector3 m_deployedPosition;

        public virtual void Initialize(Cell owner)
        {
            m_owner = owner;
            enabled = false;
        }

        public virtual void OnDeployed()
        {
            m_deployedPosition = m_owner.transform.localPosition;
        }

        public virtual void OnScrollDown()
        {

        }

        public virtual void StoreCurrentState()
        {

        }

        public virtual void RestoreState()
        {

        }
    }
}
