/*
 * Base for a named part of the main scene that SubsceneManager switches between. Activation stores
 * the args, opens the HUD layer named by m_hudName and starts the background music; deactivation
 * closes that HUD. It can also run queued Sequencer processors. RegisterSequencer collects them,
 * and the parameterless StartSequencedProcess, which the manager calls after OnActive, runs them
 * on a temporary child object. OnEndSequenceProcessor destroys that object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORRATO;
using DORRATO.UI;
using DORRATO.Sys;
using DORRATO.Sound;
using DORRATO.Generic;

namespace BBreaker
{
    public class Subscene : StateMachine
    {
        public string m_name;
        public string m_hudName;

        public UILayer m_uiHud;
		public AudioClip m_bgmAudioClip;

        protected object[] m_args = null;

        protected SubsceneManager m_manager = null;

        private Sequencer m_sequencer = null;
		private List<Sequencer.Processor> m_processorList = null;

        /// <summary>
        /// The object stays inactive until the manager activates it.
        /// </summary>
        public virtual void Initialize(SubsceneManager manager)
        {
            m_manager = manager;

            gameObject.SetActive(false);
        }

		public object[] GetArgs()
		{
			return m_args;
		}

        /// <summary>
        /// m_args is kept for GetArgs, and the HUD is opened with the same args.
        /// </summary>
        public virtual void OnActive(object[] args = null)
        {
            Log.Trace("Activate the Subscene - " + m_name);

            m_args = args;

            m_uiHud = SingletonBehaviour<UIManager>.Instance.Open(m_hudName, m_args);

            SystemBehaviour<SoundManager>.Instance.PlayMusic(m_bgmAudioClip, 1f);
        }

        public virtual void OnInactive()
        {
            if (m_uiHud)
            {
                m_uiHud.Close();
            }

            Log.Trace("Inactivate the Subscene - " + m_name);
        }

        /// <summary>
        /// Only one sequencer is held at a time. A second call replaces the reference before the
        /// first one finishes; each end points it back at its own sequencer before the callback.
        /// </summary>
        protected bool StartSequencedProcess(System.Action endCallback, params Sequencer.Processor[] processorList)
        {
            var go = new GameObject("[Sequence processor]");
            go.transform.parent = transform;

            var sequencer = m_sequencer = go.AddComponent<Sequencer>();
            // If AddComponent gives no sequencer, false means no sequence was started.
            if (null != m_sequencer)
            {
                m_sequencer.Initialize(() => { m_sequencer = sequencer; endCallback(); });

                foreach (var processor in processorList)
                {
                    m_sequencer.AddProcessor(processor);
                }

                m_sequencer.Run();

                return true;
            }

            return false;
        }

		protected void RegisterSequencer (Sequencer.Processor processor)
		{
			if (null == m_processorList)
			{
				m_processorList = new List<Sequencer.Processor>();
			}
			
			m_processorList.Add (processor);
		}

        /// <summary>
        /// Clears the registered list so the next activation starts empty, then destroys the child
        /// object built for the sequencer.
        /// </summary>
        protected virtual void OnEndSequenceProcessor()
        {			
			if (null != m_processorList)
			{
				m_processorList.Clear ();
				m_processorList = null;
			}
			
			GameObject.Destroy(m_sequencer.gameObject);
			m_sequencer = null;
        }

		/// <summary>
		/// Runs only when processors were registered; true means a sequence was started.
		/// </summary>
		public bool StartSequencedProcess ()
		{
			if (null != m_processorList && 0 < m_processorList.Count)
			{
				StartSequencedProcess(OnEndSequenceProcessor, m_processorList.ToArray());

				return true;
			}
			
			return false;
		}
    }
}
