/*
 * Deals one delayed hit to a target cell: Activate stores the target and power, starts the
 * countdown, plays the fire sound and tints the particles, then Update applies the damage once
 * when the countdown ends. The damage scales with the target's current durability but never leaves
 * it below one.
 */
using UnityEngine;
using DORRATO.Generic;
using DORRATO.Sound;

namespace BBreaker
{
    /// <summary>
    /// Projectile is an immediate effect to the destroyable
    /// </summary>
    public class Projectile : MonoBehaviour
    {
        public float m_delay = 0.5f;
        public Sfx m_fireSfx;
        public Sfx m_hitSfx;

        private bool m_prepared;
        private float m_impactTimer;
        private float m_power;
        private Destroyable m_target;
        private ParticleSystem[] m_psArray;

        void Prepare()
        {
            // The child particle systems are looked up once, on the first colour update, and
            // reused afterwards.
            if (m_prepared)
            {
                return;
            }

            m_psArray = gameObject.GetComponentsInChildren<ParticleSystem>();
            m_prepared = true;
        }

        void UpdateColor(Color color)
        {
            Prepare();
            for (int i = 0; i < m_psArray.Length; i++ )
            {
                var main = m_psArray[i].main;
                main.startColor = color;
            }
        }
                
        public void Activate(Destroyable target, Color color, float power)
        {
            m_target = target;
            m_power = power;
            m_impactTimer = m_delay;

            // Alpha is forced to full so the particles stay opaque whatever colour is passed in.
            color.a = 1.0f;
            SystemBehaviour<SoundManager>.Instance.PlayFx(m_fireSfx);
            UpdateColor(color);
        }

        void Update()
        {
            // The timer is positive only after Activate and is zeroed when it expires, so each
            // activation hits at most once.
            if (0 < m_impactTimer)
            {
                m_impactTimer -= Time.deltaTime;

                if (0 >= m_impactTimer)
                {
                    m_impactTimer = 0.0f;

                    int t_damage = (int)(m_target.CurDurability * m_power);
                    t_damage = Mathf.Max(Configure.BOMB_MIN_POWER, t_damage);
                    t_damage = Mathf.Min(Configure.BOMB_MAX_POWER, t_damage);

                    // Caps damage so the target keeps one durability: at durability 3 with damage
                    // 5, damage becomes 2; at durability 1 it becomes 0 and no hit happens.
                    if (m_target.CurDurability <= t_damage)
                    {
                        t_damage = m_target.CurDurability - 1;
                    }

                    if (0 < t_damage)
                    {
                        m_target.OnHit(t_damage, true);
                        SystemBehaviour<SoundManager>.Instance.PlayFx(m_hitSfx);
                    }
                }
            }
        }
    }   // public class Projectile : MonoBehaviour
}   // namespace BBreaker
