using System.Collections.Generic;
using UnityEngine;

namespace BBreaker.Function
{
    /// <summary>
    /// This class is a direction switch that can change the direction of the ball in specific direction.
    /// </summary>
    public class Shifter : Function
    {
        // Flags the bounce direction as a random value.
        public bool m_random;
        // A Reference that controls the bounce direction.
        public Transform m_refDirection;
        // Set random factor
        public float m_spreadRange = 80.0f;   // Random angle range

        // Stores the radius of the owner's CircleCollider.
        private float m_colliderRadius;
        // A container object that stores information on balls that have collided with the object.
        private HashSet<int> m_triggeredSet = new HashSet<int>();

        public override void Initialize(Cell owner)
        {
            base.Initialize(owner);

            m_triggeredSet.Clear();

            // Requires the owner to have a CircleCollider2D; if it does not, GetComponent returns
            // null and this line throws.
            m_colliderRadius = owner.GetComponent<CircleCollider2D>().radius;
        }

        public override void OnInvalidated()
        {
            base.OnInvalidated();
            m_triggeredSet.Clear();
        }

        public override void OnTrigger(BrickPlayBoard playBoard, Ball ball)
        {
            float reflectAngle = 0.0f;

            if(m_refDirection)
            {
                // The reference's z rotation sets the outgoing angle, so rotating that child in
                // the editor aims the ball.
                reflectAngle = m_refDirection.rotation.eulerAngles.z;   

                // Spreads alittle bit
                if(m_random)
                {
                    // Example: with a spread of 80, the angle lands anywhere between the base
                    // minus 80 and the base plus 80 degrees.
                    reflectAngle += m_spreadRange * Random.Range(-1.0f, 1.0f);   
                }
            }
            else
            {
                // With no reference transform, the ball leaves in a fully random direction.
                reflectAngle = Random.Range(0.0f, 360.0f);
            }

            // The ball is first snapped to the cell's centre so the new direction starts from the
            // same point every time.
            ball.SetPosition(m_owner.transform.position);
            ball.SetDirection(reflectAngle);
        }
    }   // public class Shifter : Function
}   // namespace BBreaker.Function
