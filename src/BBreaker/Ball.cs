/*
 * Drives a physics ball that keeps a configured speed, damages destroyable objects on the board
 * and reports when it lands on the bottom line. Activate places and aims the ball and leaves the
 * launch velocity to FixedUpdate. Each collision either bounces off a wall, damages a destroyable
 * or drops at the bottom, while keeping the speed up and steering away from near-axis angles. An
 * ability set at activation changes power, sprite or size, and Recovery tweens the ball to a point
 * before deactivating it.
 */
using DG.Tweening;
using UnityEngine;
using DORRATO.Generic;

namespace BBreaker
{
    public class Ball : Entity
    {
        public enum Ability
        {
            None,
            PowerUp,
            Reflect,
            SizeUp,
            SizeDown,
            _Max,
        }

        public const int DEFAULT_BALL_POWER = 1;

        [Header("Sprite")]
        public Sprite m_defSprite;
        public Sprite m_powerSprite;
        public Sprite m_reflectSprite;
        public Sprite m_dummySprite;


        public SpriteRenderer m_renderer;
        public System.Action<Ball, Vector3> onDropped;

        private CircleCollider2D m_collider;
        private float m_curRadius;
        private int m_bounceCount;
        private Rigidbody2D m_rigidBody;
        /// <summary>
        /// If true, sets new velocity on FixedUpdate
        /// </summary>
        private bool m_readyToFire;
        
        public float m_radius = 0.17f;
        private const float MIN_ANGLE = 5f;

        private Vector3 m_defScale = Vector3.one;

        public int LatestHitObject
        {
            get;
            set;
        }

        public Ball.Ability CurAbility
        {
            get;
            private set;
        }
        private Tween m_recoveryTween;
        private int m_abilityValue;

        /// <summary>
        /// PowerUp adds the ability value to the base power, so a value of 2 hits for 3; every
        /// other ability hits for 1.
        /// </summary>
        public int Power => CurAbility == Ball.Ability.PowerUp ? (DEFAULT_BALL_POWER + m_abilityValue) : DEFAULT_BALL_POWER;

        protected override void Awake()
        {
            base.Awake();

            m_rigidBody = GetComponent<Rigidbody2D>();
            m_rigidBody.Sleep();

            m_collider = GetComponent<CircleCollider2D>();
            m_collider.radius = m_radius;
        }

        public void Activate(Vector3 position, Vector3 direction, Ability ability = Ability.None, int abilityValue = 0)
        {
            gameObject.SetActive(true);
            SetAbility(ability, abilityValue);
            m_transform.localScale = Vector3.one;
            m_transform.position = position;
            m_transform.eulerAngles = direction;
            TurnOnCollider();
            m_bounceCount = 0;
            m_rigidBody.velocity = (Vector2)m_transform.up * Configure.Instance.m_ballSpeed;
            // The body is put to sleep here and m_readyToFire makes FixedUpdate apply the velocity
            // again, so the launch takes effect on the physics step.
            m_rigidBody.Sleep();
            m_readyToFire = true;

            IsActive = true;
        }

        public override void Inactivate()
        {
            base.Inactivate();
            m_rigidBody.Sleep();
            m_rigidBody.velocity = Vector2.zero;
            TurnOffCollider();
        }

        public void Inactivate(Vector3 point)
        {
            m_transform.position = point;
            Inactivate();
        }

        private void AdjustDirection()
        {
            var velocityDirection = m_rigidBody.velocity.normalized;
            // MIN_ANGLE / 250 is 0.02. A direction component smaller than that in magnitude is
            // pushed out to ±0.02, with a zero x going to +0.02. The vector is then renormalized
            // to the configured speed, so (0.01, 0.99995) becomes about (0.02, 0.9998). When both
            // components are small, only x is corrected.
            if ((MIN_ANGLE / 250f) > Mathf.Abs(velocityDirection.x))
            {
                if (0f > velocityDirection.x)
                {
                    velocityDirection.x = -(MIN_ANGLE / 250f);
                }
                else
                {
                    velocityDirection.x = (MIN_ANGLE / 250f);
                }
            }
            else if ((MIN_ANGLE / 250f) > Mathf.Abs(velocityDirection.y))
            {
                if (0f > velocityDirection.y)
                {
                    velocityDirection.y = -(MIN_ANGLE / 250f);
                }
                else
                {
                    velocityDirection.y = (MIN_ANGLE / 250f);
                }
            }
            m_rigidBody.velocity = velocityDirection.normalized * Configure.Instance.m_ballSpeed;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            bool adjustDir = false;

            // Repeated contacts with the object hit last are ignored, but m_bounceCount still
            // grows for them.
            if(collision.collider.gameObject.GetInstanceID() != LatestHitObject)
            {
                var go = collision.gameObject;
                LatestHitObject = go.GetInstanceID();
                var goLayer = go.layer;

                if (Configure.Instance.m_bottomLayer == goLayer)
                {
                    // The bottom is ignored on the first contact after Activate resets the count,
                    // so a launch that touches the bottom does not count as a drop.
                    if (0 < m_bounceCount)
                    {
                        // bottom line
                        if (Ball.Ability.Reflect == CurAbility && 0 < m_abilityValue)
                        {
                            // Reflect spends one charge per bottom hit and bounces off the bottom
                            // like a wall until the charges run out.
                            m_abilityValue--;
                            adjustDir = true;
                        }
                        else
                        {
                            // The ball is placed at the contact point before the drop handler
                            // receives the ball and that point.
                            m_transform.position = collision.contacts[0].point;
                            onDropped(this, collision.contacts[0].point);
                        }
                    }
                }
                else if ((1 << goLayer & Configure.Instance.m_wallLayerMask.value) > 0)
                {
                    // wall
                    adjustDir = true;
                    // The wall test above checks the layer's bit in the mask, while bottom and
                    // destroyable layers are compared as single layer numbers.
                    m_board.OnHitWall(go);
                }
                else if (Configure.Instance.m_destroyableLayer == goLayer)
                {
                    // destroyable, such as brick, item ...
                    var destroyable = m_board.FindDestroyable(go);
                    if (destroyable)
                    {
                        // Damage passed is Power, so a PowerUp ball hits harder.
                        destroyable.OnHit(Power, false);
                    }
                }

                // adjust velocity direction if ball is vertical or horizontal
                if (adjustDir)
                {
                    // After a bounce the direction is nudged off the axes. After any other counted
                    // contact, speed lost in the collision is restored to the configured value in
                    // the same direction.
                    var velocityDirection = m_rigidBody.velocity.normalized;
                    if ((MIN_ANGLE / 250f) > Mathf.Abs(velocityDirection.x) || (MIN_ANGLE / 250f) > Mathf.Abs(velocityDirection.y))
                    {
                        AdjustDirection();
                    }

                    m_board.PlayBounceSfx();
                }
                else if (m_rigidBody.velocity.sqrMagnitude < (m_rigidBody.velocity.normalized * Configure.Instance.m_ballSpeed).sqrMagnitude)
                {
                    // recover original velocity
                    m_rigidBody.velocity = m_rigidBody.velocity.normalized * Configure.Instance.m_ballSpeed;
                }
            }
            
            m_bounceCount++;
        }

        private void FixedUpdate()
        {
            if (m_readyToFire)
            {
                // The launch velocity is set here, during the physics step after the sleeping body
                // was positioned.
                m_rigidBody.velocity = (Vector2)m_transform.up * Configure.Instance.m_ballSpeed;
                m_readyToFire = false;
            }
        }

        public void SetPosition(Vector3 position)
        {
            // Sleeping keeps the body from moving on its own while it is placed; SetDirection
            // wakes it again.
            m_rigidBody.Sleep();
            m_transform.position = position;
        }

        public void SetDirection(float angle)
        {
            m_transform.rotation = Quaternion.Euler(0f, 0f, angle);
            m_rigidBody.velocity = (Vector2)m_transform.up * Configure.Instance.m_ballSpeed;
            if (m_rigidBody.IsSleeping())
            {
                m_rigidBody.WakeUp();
            }
        }

        public void SetDummy()
        {
            m_renderer.sprite = m_dummySprite;
        }

        public void WarpTo(Vector3 srcPosition, Vector3 dstPosition, float angle)
        {
            m_transform.position = dstPosition;
            // The ball jumps straight to the destination and gets a fresh velocity along the
            // angle.
            SetDirection(angle);
        }

        public void Recovery(Vector3 position, float delay, System.Action callback)
        {
            // Moves to the position over 0.3 s after the delay with an ease-in. On completion the
            // ball is hidden and the callback runs. Killing the tween through CleanupRecovery
            // stops the move, and the callback does not run.
            m_recoveryTween = m_transform.DOMove(position, 0.3f).SetDelay(delay).SetEase(Ease.InQuad).OnComplete(() =>
            {
                m_recoveryTween = null;
                gameObject.SetActive(false);
                callback();
            });
        }

        public void CleanupRecovery()
        {
            if(null != m_recoveryTween)
            {
                m_recoveryTween.Kill();
                m_recoveryTween = null;
            }
        }

        public void ResetAbility()
        {
            CurAbility = Ability.None;
            m_abilityValue = 0;
            m_curRadius = m_radius;
            m_collider.radius = m_curRadius;
            m_renderer.transform.localScale = m_defScale;
            m_renderer.sprite = m_defSprite;
        }

        public void SetAbility(Ability ability, int value)
        {
            CurAbility = ability;
            m_abilityValue = value;

            // The radius is reset first so a previous size ability does not carry over.
            m_curRadius = m_radius;
            m_collider.radius = m_curRadius;

            if (Ability.SizeUp == ability || Ability.SizeDown == ability)
            {
                // Size abilities read the value as a percentage. A value of 150 scales the sprite
                // by 1.5 and, with the default radius, the collider radius from 0.17 to 0.255.
                var ratio = m_abilityValue / 100f;
                m_renderer.transform.localScale = m_defScale * ratio;
                m_renderer.sprite = m_defSprite;
                m_curRadius = m_radius * ratio;
                m_collider.radius = m_curRadius;
            }
            else
            {
                switch (ability)
                {
                    // _Max matches no case and keeps the current sprite.
                    case Ability.None: m_renderer.sprite = m_defSprite; break;
                    case Ability.PowerUp: m_renderer.sprite = m_powerSprite; break;
                    case Ability.Reflect: m_renderer.sprite = m_reflectSprite; break;
                }
                m_renderer.transform.localScale = m_defScale;
            }
        }
    }
}
