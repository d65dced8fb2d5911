/*
 * Fades every SpriteRenderer on this object and its children, plus the first TextMeshPro found,
 * between transparent and opaque. FadeIn or FadeOut sets the start alpha at once and enables the
 * component. Update then eases the alpha toward the target. When time runs out it sets the exact
 * target, fires the optional callback once and disables itself.
 */
using System;
using UnityEngine;

namespace BBreaker.Action
{
    public class Fader : Action
    {
        public SpriteRenderer[] m_targetRenderer;

        private bool m_initialized;
        private TMPro.TextMeshPro m_spriteText;

        private void Awake()
        {
            enabled = false;
            PrepareRenderer();
        }

        private void PrepareRenderer()
        {
            if(m_initialized)
            {
                return;
            }
            // Replaces any renderers assigned in the inspector with those found by this lookup;
            // the guard above makes the lookup run only once.
            m_targetRenderer = GetComponentsInChildren<SpriteRenderer>();
            m_spriteText = GetComponentInChildren<TMPro.TextMeshPro>();
            m_initialized = true;
        }

        private void SetAlpha(float alpha)
        {
            for(int i = 0; i < m_targetRenderer.Length; i++)
            {
                var color = m_targetRenderer[i].color;
                color.a = alpha;
                m_targetRenderer[i].color = color;
            }
            if(m_spriteText)
            {
                var color = m_spriteText.color;
                color.a = alpha;
                m_spriteText.color = color;
            }
        }

        private float m_startTime;
        private float m_fromAlpha;
        private float m_toAlpha;
        private float m_duration;

        private System.Action m_callback;
        private void Update()
        {
            var curTime = Time.time;
            if((curTime - m_startTime) < m_duration)
            {
                float t = (curTime - m_startTime) / m_duration;
                // SmoothStep eases in and out. With duration 2 and 1 s elapsed, t is 0.5 and a
                // fade-in gives alpha 0.5; at 0.5 s, t is 0.25 and alpha is about 0.16.
                float alpha = Mathf.SmoothStep(m_fromAlpha, m_toAlpha, t);
                SetAlpha(alpha);
            }
            else
            {
                SetAlpha(m_toAlpha);
                if (null != m_callback)
                {
                    m_callback();
                    m_callback = null;
                }
                enabled = false;
            }
        }

        public void FadeIn(float duration, System.Action action = null)
        {
            // Activating first lets Awake run on a first activation, so the renderers are cached
            // before SetAlpha below uses them. A duration of 0 or less makes the next Update jump
            // straight to the target.
            gameObject.SetActive(true);

            m_startTime = Time.time;
            m_fromAlpha = 0f;
            SetAlpha(m_fromAlpha);
            m_toAlpha = 1f;
            m_duration = duration;
            m_callback = action;

            PrepareRenderer();
            enabled = true;
        }

        public void FadeOut(float duration, System.Action action = null)
        {
            gameObject.SetActive(true);

            m_startTime = Time.time;
            m_fromAlpha = 1f;
            SetAlpha(m_fromAlpha);
            m_toAlpha = 0f;
            m_duration = duration;
            m_callback = action;

            PrepareRenderer();
            enabled = true;
        }
    }
}
