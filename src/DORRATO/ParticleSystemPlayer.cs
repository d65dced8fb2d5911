/*
 * Plays every child ParticleSystem together with a sound effect, then hands the object back to the
 * pool once the longest child duration has run out. Awake collects the children, and OnEnable
 * starts playback when m_playAtEnable is set. Play and PlayWithColor raise m_duration and set
 * m_isPlaying, LateUpdate counts the time down and releases the object at zero, and Stop ends
 * playback and releases at once.
 */
using UnityEngine;

using DORRATO.Generic;
using DORRATO.Sound;

namespace DORRATO
{
    public class ParticleSystemPlayer : MonoBehaviour
    {
        /// <summary>
        /// Only these systems get their start color replaced; PlayWithColor plays m_particles, the
        /// children found in Awake.
        /// </summary>
        public ParticleSystem[]     m_coloringTargets;
        private ParticleSystem[]    m_particles;
        /// <summary>
        /// Seconds left before the pool release; Play raises it and LateUpdate lowers it by the
        /// frame time.
        /// </summary>
        private float       m_duration;
        
        public bool         m_playAtEnable = true;

        public AudioClip    m_sfxClip;

        private bool        m_isPlaying;

        void Awake()
        {
            // Includes a ParticleSystem on this object itself and, by default, only active
            // children.
            m_particles = GetComponentsInChildren<ParticleSystem>();
        }
        void OnEnable()
        {
            if(m_playAtEnable)
            {
                Play();
            }
        }
        private void LateUpdate()
        {
            // With a 1.5 s longest duration, the release happens on the first LateUpdate after 1.5
            // s of accumulated deltaTime; m_isPlaying then turns false, so the release runs once.
            if(m_isPlaying && 0 < m_duration)
            {
                m_duration -= Time.deltaTime;

                if(0 >= m_duration)
                {
                    m_isPlaying = false;
                    ObjectPoolManager.DestroyWithPool(gameObject);
                }
            }
        }

        public void PlayWithColor(Color color)
        {
            for (int i = 0; i < m_coloringTargets.Length; ++i)
            {
                // MainModule is a struct that wraps the system, so setting startColor on this
                // local copy still changes the particle system.
                ParticleSystem.MainModule main = m_coloringTargets[i].main;
                main.startColor = color;
            }

            for (int i = 0; i < m_particles.Length; ++i)
            {
                // Taking the maximum keeps any longer remaining time; children lasting 1 s and 2.5
                // s give 2.5 s.
                m_duration = Mathf.Max(m_duration, m_particles[i].main.duration);
                m_particles[i].Play();
            }

			SystemBehaviour<SoundManager>.Instance.PlayFx(m_sfxClip);
            m_isPlaying = true;
        }
        public void Play()
        {
            for (int i = 0; i < m_particles.Length; ++i)
            {
                m_duration = Mathf.Max(m_duration, m_particles[i].main.duration);
                m_particles[i].Play();
            }
            
			SystemBehaviour<SoundManager>.Instance.PlayFx(m_sfxClip);
            m_isPlaying = true;
        }

        public void Stop()
        {
            // A disabled or inactive object is neither stopped nor released here.
            if (!enabled || !gameObject.activeSelf)
            {
                return;
            }

            for (int i = 0; i < m_particles.Length; ++i)
            {
                m_duration = Mathf.Max(m_duration, m_particles[i].main.duration);
                m_particles[i].Stop();
            }
            m_isPlaying = false;
            ObjectPoolManager.DestroyWithPool(gameObject);
        }
    }
}
