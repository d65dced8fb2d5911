using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORRATO.Generic
{
	/// <summary>
	/// Named states with enter, update and leave callbacks. The update gets the seconds (scaled
	/// time) since the state was entered.
	/// </summary>
	public class StateMachine : MonoBehaviour
	{
		private class StateEntry
		{
			public string m_name;
			public Func<double, bool> m_onUpdate;
			public Action m_onEnter;
			public Action m_onLeave;
		}

		private Dictionary<string, StateEntry> m_states = new Dictionary<string, StateEntry>();
		private StateEntry m_current = null;
		private double m_stateTime = 0.0;
		private bool m_preInitialized = false;

		protected virtual void Awake()
		{
			PreInitializeOnce();
		}

		protected virtual void PreInitialize()
		{
		}

		protected virtual void OnDisable()
		{
		}

		private void PreInitializeOnce()
		{
			if (!m_preInitialized)
			{
				m_preInitialized = true;
				PreInitialize();
			}
		}

		public void AddState(string name, Func<double, bool> onUpdate = null, Action onEnter = null, Action onLeave = null)
		{
			m_states[name] = new StateEntry { m_name = name, m_onUpdate = onUpdate, m_onEnter = onEnter, m_onLeave = onLeave };
		}

		/// <summary>
		/// Leaves the current state and enters the named one at once; re-entering the current
		/// state runs its leave and enter again.
		/// </summary>
		public void SetState(string name)
		{
			// States are registered in Awake; an object that was never active registers them here.
			PreInitializeOnce();

			StateEntry next;
			if (!m_states.TryGetValue(name, out next))
			{
				Log.Error("Not registered state - " + name + " (" + this.name + ")");
				return;
			}

			var prev = m_current;
			if (null != prev && null != prev.m_onLeave)
			{
				prev.m_onLeave();
			}

			m_current = next;
			m_stateTime = 0.0;

			if (null != next.m_onEnter)
			{
				next.m_onEnter();
			}
		}

		public bool IsState(string name)
		{
			return null != m_current && m_current.m_name == name;
		}

		public void ResetStateTime()
		{
			m_stateTime = 0.0;
		}

		private void Update()
		{
			if (null == m_current)
			{
				return;
			}

			m_stateTime += Time.deltaTime;

			if (null != m_current.m_onUpdate)
			{
				m_current.m_onUpdate(m_stateTime);
			}
		}
	}
}
