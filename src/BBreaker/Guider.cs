using System.Collections.Generic;
using UnityEngine;
using DORRATO.Generic;

namespace BBreaker
{
    /// <summary>
    /// Manages operations related to the guideline.
    /// </summary>
    public class Guider : MonoBehaviour
    {
        // Object reference that represent the guide for the ball
        public GameObject m_guideSample;
        // Reference of guide ghost object
        public SpriteRenderer m_ghostSprite;

        // Start position of the guideline.
        private Transform m_transform;
        // Ball reference that affects the guide.
        private Ball m_ball;
        // Angle used when a guide is projected.
        private float m_guideAngle;
        // Angle of reflected ball from ghost
        private float m_guideReflectAngle;
        // Distance to where reflected from ball 
        private float m_guideDistanceToReflect;
        // Distance to where reflected from ghost
        private float m_guideDistanceFromReflect;

        // Reflected position
        private Vector3 m_guideReflectPosition;

        // Number of units used by the guideline.
        private List<Transform> m_guideLineDots;

        // Number of guide-lines.
        public int m_guideElementCount = 30;

        // Guide offset
        private float m_guidePosOffset;

        /// <summary>
        /// This property returns the value of angle that is projected by the current guide angle.
        /// </summary>
        public float CurrentAngle { get { return m_guideAngle; } }

        private void Awake()
        {
            m_transform = transform;

            // Build guide
            if (null == m_guideLineDots)
            {
                m_guideLineDots = new List<Transform>();
                // The sample object itself is the first dot, so only count minus one copies are
                // created.
                m_guideLineDots.Add(m_guideSample.transform);

                for (int i = 1; i < m_guideElementCount; i++)
                {
                    Transform dot = Instantiate(m_guideSample).transform;
                    dot.transform.position = Vector3.zero;
                    // Copies share the sample's parent and scale, so they render in the same
                    // space.
                    dot.transform.parent = m_guideSample.transform.parent;
                    dot.transform.localScale = m_guideSample.transform.localScale;
                    m_guideLineDots.Add(dot);
                }
            }
        }

        /// <summary>
        /// This function is initialized for the guideline.
        /// </summary>
        public void Initialize()
        {
            DORRATO.Log.Trace(GetType().Name + " Initialize.");
            
            // Deactivate
            Inactive();
        }

        /// <summary>
        /// This function is a setter for the object that refers to the ball.
        /// </summary>
        public void SetBall(Ball refBall)
        {
            m_ball = refBall;
            m_ghostSprite.sprite = refBall.m_renderer.sprite;
            m_ghostSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        }

        // Keep the guide offset
        private void UpdateGuider()
        {
            // The offset cycles from 0 to 0.5, the same as the dot spacing, which makes the dots
            // appear to move along the line.
            m_guidePosOffset += Time.deltaTime;
            if (m_guidePosOffset > 0.5f)
            {
                m_guidePosOffset = 0.0f;
            }

            int index = 0;
            float distance = 0.0f;

            // A ball and a ghost
            m_ghostSprite.transform.position = m_guideReflectPosition;

            if(!m_ghostSprite.gameObject.activeSelf)
            {
                m_ghostSprite.gameObject.SetActive(true);   
            }            

            // From ball
            Transform guideTransform = null;
            Vector3 direction = Quaternion.Euler(0, 0, m_guideAngle) * Vector3.up;
            // The dots are shared between both segments; if the first segment uses all 30, the
            // reflected segment gets none.
            while (distance <= m_guideDistanceToReflect && index < m_guideLineDots.Count)
            {
                // A dot is placed only if the offset keeps it before the bounce point, so no dot
                // passes the wall.
                if (distance + m_guidePosOffset < m_guideDistanceToReflect)
                {
                    guideTransform = m_guideLineDots[index++];
                    guideTransform.gameObject.SetActive(true);
                    guideTransform.position = m_transform.position + direction * (distance + m_guidePosOffset);
                }

                distance += 0.5f;
            }

            // From ghost
            distance = 0.0f;
            direction = Quaternion.Euler(0, 0, m_guideReflectAngle) * Vector3.up;
            while (distance <= m_guideDistanceFromReflect && index < m_guideLineDots.Count)
            {
                if (distance + m_guidePosOffset < m_guideDistanceFromReflect)
                {
                    guideTransform = m_guideLineDots[index++];
                    guideTransform.gameObject.SetActive(true);
                    guideTransform.position = m_guideReflectPosition + direction * (distance + m_guidePosOffset);
                }

                distance += 0.5f;
            }

            // Disable others
            while(index < m_guideLineDots.Count)
            {
                // Dots not used this frame are hidden so stale positions from a longer line do not
                // show.
                m_guideLineDots[index++].gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            UpdateGuider();
        }

        /// <summary>
        /// This function is a setter that determines the angle of the current guideline.
        /// </summary>
        public void SetGuideAngle(float angle)
        {
            m_guideAngle = angle;
            Vector3 direction = Quaternion.Euler(0, 0, angle) * Vector3.up;

            // To reflect from ball
            var hit = Physics2D.CircleCast(m_transform.position, m_ball.m_radius, direction, float.MaxValue, (int)Configure.Instance.m_guiderLayerMask);

            // If nothing is hit, the previous reflection values stay in use.
            if (hit.collider)
            {
                m_guideReflectPosition = hit.centroid;
                m_guideDistanceToReflect = hit.distance;
                // The reflected vector is turned back into this class's angle convention, where 0
                // points up; that is why 90 is subtracted from the Atan2 result.
                m_guideReflectAngle = (-90) + Mathf.Atan2(Vector3.Reflect(direction, hit.normal).y, Vector3.Reflect(direction, hit.normal).x) * Mathf.Rad2Deg;

                // From ghost
                direction = Quaternion.Euler(0, 0, m_guideReflectAngle) * Vector3.up;

                // The cast starts one radius past the ghost so it does not immediately hit the
                // surface it bounced off.
                var hitGhost = Physics2D.CircleCast(m_guideReflectPosition + direction * m_ball.m_radius, m_ball.m_radius, direction, float.MaxValue, (int)Configure.Instance.m_guiderLayerMask);

                // The reflected preview is capped at 3 units; with no hit it still shows 3.
                m_guideDistanceFromReflect = hitGhost.collider ? Mathf.Min(3, hitGhost.distance) : 3;
            }
        }

        /// <summary>
        /// This function makes the guide lines active.
        /// </summary>
        public void Activate()
        {
            for (int i = 0; i < m_guideLineDots.Count; i++)
            {
                m_guideLineDots[i].position = m_transform.position;
            }

            // Aims straight up at first; this needs SetBall to have been called, because m_ball is
            // used.
            SetGuideAngle(0);

            // Activate
            m_ghostSprite.gameObject.SetActive(false);
            gameObject.SetActive(true);
        }

        /// <summary>
        /// This function inactivates the guideline
        /// </summary>
        public void Inactive()
        {
            gameObject.SetActive(false);
        }
    }   // public class Guider : MonoBehaviour
}   // namespace BBreaker
