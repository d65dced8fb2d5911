using System.Collections.Generic;
using UnityEngine;
using DORRATO.Generic;

namespace BBreaker.Function
{
    /// <summary>
    /// This class is the base class that provides interfaces for each cell function.
    /// </summary>
    public class Function : MonoBehaviour
    {
        /// <summary>
        /// This enumerator is the parameter that specifies the display range of 
        /// the function object on the game board.
        /// </summary>
        public enum EffectiveRange
        {
            None = 0,       // None
            Horizontal,     // horizontal    
            Vertical,       // vertical
            Cross,          // horizontal + vertical
            Range,          // Range (Available in some functions)
        }

        // Designates the cell object associated with the current function.
        protected Cell m_owner;
        // Cache the function's tranform
        protected Transform m_transform;        

        private void Awake()
        {
            m_transform = transform;
        }

        /// <summary>
        /// This function initializes the function.
        /// </summary>
        /// <param name="owner">
        /// The desired cell object to be owned by the function.
        /// </param>
        public virtual void Initialize(Cell owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// This function is provided to find cell objects on the horizontal way.
        /// </summary>
        protected int GetDestroyableOnHorizontal(ref List<Destroyable> container)
        {
            // Counts each hit added to the container, so the result can be lower than the
            // container's size when the caller passes a list that already holds entries.
            int count = 0;

            // RaycastAll never returns the collider the ray starts inside, so the owner's own
            // collider can still appear; it is filtered out below by comparing with m_owner.
            RaycastHit2D[] hits = Physics2D.RaycastAll(m_transform.position, Vector3.right,
                                    float.PositiveInfinity, 1 << SystemBehaviour<Configure>.Instance.m_destroyableLayer);

            for (int i = 0; i < hits.Length; i++)
            {
                Destroyable destroyable = hits[i].collider.GetComponent<Destroyable>();
                if (null == destroyable)
                {
                    // A hit collider may sit on a child object, so the Destroyable is looked up on
                    // its parent too. This assumes the collider has a parent transform; a root
                    // collider with no Destroyable would throw here.
                    destroyable = hits[i].collider.transform.parent.GetComponent<Destroyable>();
                }

                // Skips the cell that owns this function so a piece never affects itself.
                if (null != destroyable && destroyable != m_owner)
                {
                    count++;
                    container.Add(destroyable);
                }
            }

            // The left ray is cast separately because a single ray covers only one direction;
            // together the two rays cover the whole row through this position.
            hits = Physics2D.RaycastAll(m_transform.position, Vector3.left,
                                    float.PositiveInfinity, 1 << SystemBehaviour<Configure>.Instance.m_destroyableLayer);

            for (int i = 0; i < hits.Length; i++)
            {
                Destroyable destroyable = hits[i].collider.GetComponent<Destroyable>();
                if (null == destroyable)
                {
                    destroyable = hits[i].collider.transform.parent.GetComponent<Destroyable>();
                }

                if (null != destroyable && destroyable != m_owner)
                {
                    count++;
                    container.Add(destroyable);
                }
            }

            // The rays have no length limit, so a cell anywhere on the row is counted, not just
            // the nearest one.
            return count;
        }

        /// <summary>
        /// This function is provided to find cell objects on the vertical way.
        /// </summary>
        protected int GetDestroyableOnVertical(ref List<Destroyable> container)
        {
            // Same as the horizontal search, but casts up and down to cover the whole column.
            int count = 0;

            RaycastHit2D[] hits = Physics2D.RaycastAll(m_transform.position, Vector3.up,
                                    float.PositiveInfinity, 1 << SystemBehaviour<Configure>.Instance.m_destroyableLayer);

            for (int i = 0; i < hits.Length; i++)
            {
                Destroyable destroyable = hits[i].collider.GetComponent<Destroyable>();
                if (null == destroyable)
                {
                    destroyable = hits[i].collider.transform.parent.GetComponent<Destroyable>();
                }

                if (null != destroyable && destroyable != m_owner)
                {
                    count++;
                    container.Add(destroyable);
                }
            }

            // The downward cast completes the column; hits are appended, so the container keeps
            // the upward results.
            hits = Physics2D.RaycastAll(m_transform.position, Vector3.down,
                                    float.PositiveInfinity, 1 << SystemBehaviour<Configure>.Instance.m_destroyableLayer);

            for (int i = 0; i < hits.Length; i++)
            {
                Destroyable destroyable = hits[i].collider.GetComponent<Destroyable>();
                if (null == destroyable)
                {
                    destroyable = hits[i].collider.transform.parent.GetComponent<Destroyable>();
                }

                if (null != destroyable && destroyable != m_owner)
                {
                    count++;
                    container.Add(destroyable);
                }
            }

            return count;
        }

        /// <summary>
        /// This function is provided to find cell objects on the vertical and horizontal way.
        /// </summary>
        protected int GetDestroyableOnCross(ref List<Destroyable> container)
        {
            int count = 0;

            // Hits are appended without removing duplicates, so a collider found by both the row
            // and the column search would be added twice.
            count += GetDestroyableOnHorizontal(ref container);
            count += GetDestroyableOnVertical(ref container);

            return count;
        }

        /// <summary>
        /// This function is provided to find cell objects on boxed range.
        /// </summary>
        protected int GetDestroyableInBoxedRange(float size, ref List<Destroyable> container)
        {
            int count = 0;

            // A zero direction makes BoxCastAll act as an overlap test on the box itself. The box
            // size scales with lossyScale, so a size of 2 on a unit-scaled object covers a 2x2
            // area.
            RaycastHit2D[] hits = Physics2D.BoxCastAll(m_transform.position, m_transform.lossyScale * size, 0, Vector2.zero, float.PositiveInfinity,
                                    1 << SystemBehaviour<Configure>.Instance.m_destroyableLayer);

            for (int i = 0; i < hits.Length; i++)
            {
                Destroyable destroyable = hits[i].collider.GetComponent<Destroyable>();
                if (null == destroyable)
                {
                    destroyable = hits[i].collider.transform.parent.GetComponent<Destroyable>();
                }

                if (null != destroyable && destroyable != m_owner)
                {
                    count++;
                    container.Add(destroyable);
                }
            }

            return count;
        }

        /// <summary>
        /// This function is provided to find cell objects on the specified range.
        /// </summary>
        protected int GetDestroyable(EffectiveRange effectiveRange, ref List<Destroyable> container)
        {
            // Range and None are not handled here and return 0 with the container unchanged; boxed
            // range goes through GetDestroyableInBoxedRange.
            switch(effectiveRange)
            {
                case EffectiveRange.Horizontal:
                    return GetDestroyableOnHorizontal(ref container);

                case EffectiveRange.Vertical:
                    return GetDestroyableOnVertical(ref container);

                case EffectiveRange.Cross:
                    return GetDestroyableOnCross(ref container);
            }

            return 0;
        }

        /// <summary>
        /// This function is a virtual function that is used to determine the effect of the object's function when a ball collides.
        /// </summary>
        /// <param name="playBoard"> This parameter is a play board object reference.</param>
        /// <param name="ball"> This parameter is a ball object reference that occurred the collision.</param>
        public virtual void OnTrigger(BrickPlayBoard playBoard, Ball ball)
        {

        }

        /// <summary>
        /// This function is a virtual function called when the objects owner is discarded.
        /// </summary>
        public virtual void OnInvalidated()
        {

        }
    }   // public class Function : MonoBehaviour
}   // namespace BBreaker.Function
