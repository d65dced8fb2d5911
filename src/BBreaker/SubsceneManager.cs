/*
 * Finds every Subscene under this object, inactive ones included, and switches between them by
 * name without regard to case. Only one subscene is current at a time. Activating another calls
 * OnInactive on the old one and hides it, then shows the new one, calls OnActive with the args and
 * starts its queued sequence. The switch can be deferred behind a UIManager fade.
 */
using UnityEngine;
using System.Collections.Generic;
using DORRATO;
using DORRATO.UI;
using DORRATO.Sys;
using DORRATO.Sound;
using DORRATO.Generic;

namespace BBreaker
{
    public class SubsceneManager : SingletonBehaviour<SubsceneManager>
    {
        private Dictionary<string, Subscene> m_subScenes = new Dictionary<string, Subscene>();
        private Transform m_transform;

        private Subscene m_curSubscene;

        public void Initialize()
        {
            Subscene[] scenes = GetComponentsInChildren<Subscene>(true);

            foreach (var scene in scenes)
            {
                // Names are stored uppercased, so two subscenes whose names differ only in case
                // make Dictionary.Add throw.
                var uppercaseName = scene.m_name.ToUpper();
                m_subScenes.Add(uppercaseName, scene);

                scene.Initialize(this);
            }
        }

        protected override void OnInitialize()
        {
        }

        private Subscene FindScene(string sceneName)
        {
            sceneName = sceneName.ToUpper();
            if (false == m_subScenes.ContainsKey(sceneName))
            {
                return null;
            }

            return m_subScenes[sceneName];
        }

        private void ActivateImpl(string sceneName, params object[] args)
        {
            if (m_curSubscene)
            {
                // Asking for the current subscene again logs an error and changes nothing.
                if (m_curSubscene.m_name.ToUpper() == sceneName.ToUpper())
                {
                    Log.Error("Already activated scene - " + sceneName);
                    return;
                }
            }

            var subscene = FindScene(sceneName);
            if (null == subscene)
            {
                Log.Error("Not registered subscene - " + sceneName);
                return;
            }

            if (m_curSubscene)
            {
                m_curSubscene.OnInactive();
                m_curSubscene.gameObject.SetActive(false);
            }

            m_curSubscene = subscene;
            // The object is activated before OnActive, so OnActive runs on an active object.
            m_curSubscene.gameObject.SetActive(true);
            m_curSubscene.OnActive(args);

			// Runs after OnActive, so processors registered there are included.
			m_curSubscene.StartSequencedProcess();
        }

        /// <summary>
        /// A positive fadeTime runs the switch through UIManager.FadeCall; zero or less switches at
        /// once.
        /// </summary>
        public void Activate(string sceneName, float fadeTime = 0.5f, params object[] args)
        {
            if (0 < fadeTime)
            {
                SingletonBehaviour<UIManager>.Instance.FadeCall(() =>
                {
                    ActivateImpl(sceneName, args);
                }, fadeTime);
            }
            else
            {
                ActivateImpl(sceneName, args);
            }
        }
    }
}
