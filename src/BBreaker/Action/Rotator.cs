/*
 * Spins a transform about the z axis at m_speed degrees per second. The transform is the anchor if
 * one is set, or else this object. Each time the component is enabled, the angle restarts from 0
 * and a direction is chosen.
 */
using UnityEngine;
using DORRATO;
using DORRATO.Generic;

namespace BBreaker.Action
{
    public class Rotator : Action
    {
        public enum Direction
        {
            Random,
            CW,
            CCW,
        }

        public Transform m_rotateAnchor;
        public Rotator.Direction m_direction;
        public float m_speed = 1f;
        private Transform m_transform;
        private float m_angle;
        private float m_dirFactor;
        private float m_storedAngle;

        public void Awake()
        {
            m_transform = (m_rotateAnchor ? m_rotateAnchor : transform);
        }

        private void OnEnable()
        {
            m_angle = 0f;

            if (Rotator.Direction.Random == m_direction)
            {
                // Random.Range with ints excludes 100, so 51..99 (49 of the 100 values) give -1,
                // the same sign CW uses.
                m_dirFactor = 50 < Random.Range(0, 100) ? -1f : 1f;
            }
            else
            {
                m_dirFactor = (Rotator.Direction.CCW == m_direction ? 1f : -1f);
            }
        }

        private void Update()
        {
            m_angle += (Time.deltaTime * m_speed * m_dirFactor);
            m_transform.rotation = Quaternion.Euler(0f, 0f, m_angle);
        }

        public override void StoreCurrentState()
        {
            base.StoreCurrentState();
            m_storedAngle = m_angle;
        }

        public override void RestoreState()
        {
            base.RestoreState();
            // The restored angle reaches the transform on the next Update.
            m_angle = m_storedAngle;
        }
    }
}
