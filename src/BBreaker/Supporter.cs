using System.Collections.Generic;
using UnityEngine;
using DORRATO.Generic;
using DORRATO.Sound;

namespace BBreaker
{
    /// <summary>
    /// The base class of an object that affects the cell object.
    /// </summary>
    public class Supporter : Cell
    {
        // Designates the number of uses of a Supporter object. (0 or more)
        // If negative number, can use permanently but no interaction occurs
        public int m_numberOfUses = 1;
        // Designates if the object is invalidated immediately when first triggered.
        public bool m_immediatelyExtinction;
        // Set reusable if true
        public bool m_continuous = true;

        // Count the number of uses.
        private int m_usedCount;
        // Stores the number of temporary uses.
        private int m_storedUsedCount;
        // Stores a flag indicating that it has been used.
        private bool m_storedTriggered;

        // A flag indicating whether this object has been used as an effect factor on the ball.
        public bool IsTriggered { get; set; }

        // Details of the ball that collided with object are stored temporarily.
        private HashSet<int> m_userChecker = new HashSet<int>();
        // Details of the ball that collided with object are stored temporarily.    
        private HashSet<int> m_storedUserChecker = new HashSet<int>();

        override protected void Awake()
        {
            base.Awake();

            m_hitColor = Color.white;
        }

        /// <summary>
        /// This function judges the effect of the object at the moment when the ball collides with the object.
        /// </summary>
        /// <param name="collision">Collider2D object reference of the ball.</param>
        private void OnTriggerEnter2D(Collider2D collision)
        {
            Ball ball = collision.gameObject.GetComponent<Ball>();

            if (ball)
            {
                OnTrigger(ball);
            }
        }

        public override void SetFieldPosition(int x, int y)
        {
            base.SetFieldPosition(x, y);
            // Being placed on a new field cell resets all use tracking, so a reused object starts
            // fresh.
            m_usedCount = 0;
            IsTriggered = false;
            m_userChecker.Clear();
            m_storedUserChecker.Clear();
        }

        /// <summary>
        /// Invokes a collision trigger event.
        /// </summary>
        /// <param name="ball">Desired ball to use.</param>
        protected override void OnTrigger(Ball ball)
        {
            // A non-continuous object takes each ball once per turn.
            if (!m_continuous && m_userChecker.Contains(ball.Id))
            {
                return;
            }

            base.OnTrigger(ball);

            ActivateHitFx(true);
            PlayHitAnimation();

            // Count uses up
            if (!IsTriggered)
            {
                IsTriggered = true;

                // Invalidate immediately
                if (m_immediatelyExtinction)
                {
                    OnDestroyed();
                }
            }

            if (!m_continuous)
            {
                // When not continuous, the ball's id is recorded and checked on the next trigger;
                // the set is cleared on each DecreaseUses call.
                m_userChecker.Add(ball.Id);
            }
        }

        /// <summary>
        /// Stores the current state so that it can be restored by RestoreState.
        /// </summary>
        protected override void StoreCurrentState()
        {
            base.StoreCurrentState();

            m_storedTriggered = IsTriggered;
            m_storedUsedCount = m_usedCount;
            m_storedUserChecker.Clear();
            // The ids are copied one by one, so later changes to the live set do not change the
            // saved state.
            foreach (int id in m_userChecker)
            {
                m_storedUserChecker.Add(id);
            }
        }

        /// <summary>
        /// Returns the status stored by StoreCurrentState to its original state.
        /// </summary>
        public override void RestoreState()
        {
            base.RestoreState();

            IsTriggered = m_storedTriggered;
            m_usedCount = m_storedUsedCount;
            m_userChecker.Clear();
            foreach (int id in m_storedUserChecker)
            {
                m_userChecker.Add(id);
            }
            // The saved set is emptied after restoring, so a second restore without a new store
            // gives an empty user set.
            m_storedUserChecker.Clear();
        }

        /// <summary>
        /// Decrease the number of uses of the object.
        /// </summary>
        /// <returns> Returns false if the object is invalidated. </returns>
        public bool DecreaseUses()
        {
            // Per-turn ball records are cleared whether or not a use is counted.
            m_userChecker.Clear();

            // Ignore unused object
            if (IsTriggered)
            {
                // Count uses up
                if (0 <= m_numberOfUses &&
                    m_usedCount < m_numberOfUses)
                {
                    m_usedCount++;
                    // Invalidate
                    if (m_usedCount >= m_numberOfUses)
                    {
                        // The object fades out over half a second; the caller gets false so it can
                        // drop this object.
                        FadeOut(0.5f, true);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This function is called when an object is invalidated.
        /// </summary>
        public override void OnDestroyed()
        {
            // Clear
            m_userChecker.Clear();

            base.OnDestroyed();
        }
    }   // public class Supporter : Cell
}   // namespace BBreaker
