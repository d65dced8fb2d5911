/*
 * Moves the owning cell back and forth along one axis, relative to where it was deployed. It
 * starts from rest after each turn and tells the owner when it heads down into the bottom layer.
 * OnDeployed computes the allowed offset range and a target speed. LateUpdate runs only while the
 * component is enabled and after Move; it adds a speed-scaled step to an offset, reverses at
 * either end of the range and writes deployed position plus offset to the transform.
 * StoreCurrentState and RestoreState snapshot the motion so it can resume from the same point, and
 * two engine objects are toggled to match the travel direction.
 */
using UnityEngine;
using DORRATO;
using DORRATO.Generic;

namespace BBreaker.Action
{
    public class Motor : Action
    {
        public enum Direction
        {
            Horizontal,
            Vertical,
            OnewayHorizontal,
            OnewayVertical,
        }

        public Motor.Direction m_direction;
        public float m_speed = 1f;
        public int m_range = 2;
        /// <summary>
        /// The direction to which the start point is moved at first
        /// </summary>
        public bool m_startToRightOrDown = true;
        public float m_minSpeed;
        public float m_maxSpeed;
        public GameObject m_engineUpOrLeft;
        public GameObject m_engineDownOrRight;

        /// <summary>
        /// Target speed chosen by ApplySpeed; m_curSpeed climbs toward it after every start or
        /// turn.
        /// </summary>
        private float m_dstSpeed;
        private float m_curSpeed;
        private Transform m_transform;
        private Vector3 m_initDirection = new Vector3(1f, 0f, 0f);
        private Vector3 m_curDirection;
        private bool m_isActive;
        /// <summary>
        /// Offset from m_deployedPosition, held within m_rangeMin..m_rangeMax on the moving axis.
        /// </summary>
        private Vector3 m_movePosition = Vector3.zero;
        private bool m_rightOrDown;
        private float m_rangeMin;
        private float m_rangeMax;

        private bool m_storedRightOrDown;
        private float m_storedDstSpeed;
        private float m_storedCurSpeed;
        private Vector3 m_storedDirection;
        private Vector3 m_storedMovePosition = Vector3.zero;

        void Awake()
        {
            m_transform = transform;

            if (Direction.Horizontal == m_direction || Direction.OnewayHorizontal == m_direction)
            {
                m_initDirection = m_startToRightOrDown ? new Vector3(1f, 0f, 0f) : new Vector3(-1f, 0f, 0f);
            }
            else
            {
                // For vertical modes, starting right-or-down means travelling toward negative y,
                // the direction LateUpdate raycasts along.
                m_initDirection = m_startToRightOrDown ? new Vector3(0f, -1f, 0f) : new Vector3(0f, 1f, 0f);
                if(0 >= m_range)
                {
                    // if m_range is 0 then it cannot be controlled and you get stop
                    m_range = 1;
                }
            }

            if(m_engineDownOrRight)
            {
                m_engineDownOrRight.SetActive(false);
            }
            if(m_engineUpOrLeft)
            {
                m_engineUpOrLeft.SetActive(false);
            }
        }

        public override void Initialize(Cell owner)
        {
            base.Initialize(owner);
            
            if(m_engineDownOrRight)
            {
                m_engineDownOrRight.SetActive(false);
            }
            if(m_engineUpOrLeft)
            {
                m_engineUpOrLeft.SetActive(false);
            }
        }

        private void ApplySpeed()
        {
            if(Mathf.Approximately(m_minSpeed, m_maxSpeed))
            {
                m_dstSpeed = m_minSpeed;
            }
            else
            {
                // With m_minSpeed 0.3 and m_maxSpeed 0.5 the target is a random value in that
                // range. Resetting m_curSpeed to 0 makes every start and every turn begin from
                // rest.
                m_dstSpeed = Random.Range(m_minSpeed, m_maxSpeed);
            }
            m_curSpeed = 0f;
        }

        private void PrepareRange()
        {
            // Two-way modes span -m_range..m_range around the deployed point. One-way modes span
            // 0..m_range or -m_range..0 on the side the motion starts toward. So with range 2, a
            // one-way right motor travels from 0 to 2, turns, returns to 0 and turns again.
            m_rangeMin = 0f;
            m_rangeMax = 0f;
            m_rightOrDown = m_startToRightOrDown;
            if (Direction.Horizontal == m_direction || Direction.OnewayHorizontal == m_direction)
            {
                if (0 < m_range)
                {
                    if (Direction.Horizontal == m_direction)
                    {
                        m_rangeMin = -m_range;
                        m_rangeMax = m_range;
                    }
                    else
                    {
                        if (m_startToRightOrDown)
                        {
                            // RIGHT
                            m_rangeMax = m_range;
                        }
                        else
                        {
                            // LEFT
                            m_rangeMin = -m_range;
                        }
                    }
                }
            }
            else
            {
                if (0 < m_range)
                {
                    if (Direction.Vertical == m_direction)
                    {
                        m_rangeMin = -m_range;
                        m_rangeMax = m_range;
                    }
                    else
                    {
                        if (m_startToRightOrDown)
                        {
                            // BOTTOM
                            m_rangeMin = -m_range;
                        }
                        else
                        {
                            // TOP
                            m_rangeMax = m_range;
                        }
                    }
                }
            }
        }

        private void OnEnable()
        {
            UpdateEngineState();
        }

        private void OnDisable()
        {
            // Clearing the flag means re-enabling alone does not restart motion; Move must be
            // called again.
            m_isActive = false;
            if(m_engineDownOrRight)
            {
                m_engineDownOrRight.SetActive(false);
            }
            if(m_engineUpOrLeft)
            {
                m_engineUpOrLeft.SetActive(false);
            }
        }

        public override void OnDeployed()
        {
            base.OnDeployed();

            // PrepareRange resets m_rightOrDown to the starting side, and the offset and direction
            // are reset, so motion restarts from the deployed point heading the initial way.
            PrepareRange();
            ApplySpeed();
            m_movePosition = Vector3.zero;
            m_curDirection = m_initDirection;
        }

        public override void OnScrollDown()
        {
            base.OnScrollDown();
            // Shifts the anchor one unit down but keeps the current offset, so the next LateUpdate
            // places the cell one unit lower at the same point of its path.
            m_deployedPosition = new Vector3(m_deployedPosition.x, (m_deployedPosition.y - 1f), 0f);
        }

        public override void StoreCurrentState()
        {
            base.StoreCurrentState();

            // Range and deployed position are not part of the snapshot; only the motion along the
            // current path is saved.
            m_storedRightOrDown = m_rightOrDown;
            m_storedDstSpeed = m_dstSpeed;
            m_storedCurSpeed = m_curSpeed;
            m_storedDirection = m_curDirection;
            m_storedMovePosition = m_movePosition;
        }

        public override void RestoreState()
        {
            base.RestoreState();

            m_rightOrDown = m_storedRightOrDown;
            m_dstSpeed = m_storedDstSpeed;
            m_curSpeed = m_storedCurSpeed;
            m_curDirection = m_storedDirection;
            m_movePosition = m_storedMovePosition;

            // Refreshes the engine objects, since the restored direction may differ from the one
            // shown.
            UpdateEngineState();
        }

        private void UpdateEngineState()
        {
            // While travelling right or down, the up-or-left engine is shown; otherwise the
            // down-or-right one is shown. Unassigned objects are skipped.
            if (m_rightOrDown)
            {
                if(m_engineDownOrRight)
                {
                    m_engineDownOrRight.SetActive(false);
                }
                if(m_engineUpOrLeft)
                {
                    m_engineUpOrLeft.SetActive(true);
                }
            }
            else
            {
                if(m_engineDownOrRight)
                {
                    m_engineDownOrRight.SetActive(true);
                }
                if(m_engineUpOrLeft)
                {
                    m_engineUpOrLeft.SetActive(false);
                }
            }
        }

        #region custom functions
        // called at the end of moving.
        void OnChangedDirection()
        {
            // Negating the unit vector reverses travel. ApplySpeed then picks a new target and
            // drops the current speed to 0.
            m_curDirection *= -1f;
            m_rightOrDown = !m_rightOrDown;
            UpdateEngineState();
            ApplySpeed();
        }

        #endregion
        #region unity functions
        
        private void LateUpdate()
        {
           if(m_isActive == false)
            {
                return;
            }

            if (m_curSpeed < m_dstSpeed)
            {
                // Acceleration is 0.2 units per second per second, so a target of 0.5 is reached
                // after 2.5 s.
                m_curSpeed = Mathf.Min(m_curSpeed + (Time.deltaTime * 0.2f), m_dstSpeed);
            }

            float dist = m_curSpeed * Time.deltaTime;
            Vector3 change = (m_curDirection * dist);
            m_movePosition += change;
            if (Direction.Horizontal == m_direction
                || Direction.OnewayHorizontal == m_direction)
            {
                // Reaching or passing a bound snaps the offset onto it before turning, so a large
                // frame step never leaves the cell outside the range.
                if(m_rangeMin >= m_movePosition.x)
                {
                    m_movePosition = new Vector3(m_rangeMin, m_movePosition.y, 0f);
                    OnChangedDirection();
                }
                else if(m_rangeMax <= m_movePosition.x)
                {
                    m_movePosition = new Vector3(m_rangeMax, m_movePosition.y, 0f);
                    OnChangedDirection();
                }
            }
            else
            {
                if(m_rangeMin >= m_movePosition.y)
                {
                    m_movePosition = new Vector3(m_movePosition.x, m_rangeMin, 0f);
                    OnChangedDirection();
                }
                else if(m_rangeMax <= m_movePosition.y)
                {
                    m_movePosition = new Vector3(m_movePosition.x, m_rangeMax, 0f);
                    OnChangedDirection();
                }
            }
            // The offset is added to the fixed deployed point every frame rather than accumulated
            // on the transform, so the motion stays relative to the parent.
            m_transform.localPosition = (m_deployedPosition + m_movePosition);            

            // Only downward travel is tested. A 0.5-unit ray along the direction that hits the
            // bottom layer stops the motor and calls OnHitFailedLine on the owner once, because
            // m_isActive is cleared.
            if(0f > m_curDirection.y)
            {
                // down
                var hit = Physics2D.Raycast(m_transform.position, m_curDirection, 0.5f, 1 << Configure.Instance.m_bottomLayer);
                if (hit.collider)
                {
                    m_isActive = false;
                    m_owner.OnHitFailedLine();
                }
            }
        }

        public void Move()
        {
            // Motion starts on the next LateUpdate, provided the component itself is enabled.
            m_isActive = true;
        }

        public void Stop()
        {
            m_isActive = false;
        }

        #endregion
    }
}
