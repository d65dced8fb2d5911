using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORRATO.Sys
{
	/// <summary>
	/// Runs processors in order. A processor that returns true lets the next one run at once; one
	/// that returns false holds the sequence until it calls the given callback. The end callback
	/// runs after the last one.
	/// </summary>
	public class Sequencer : MonoBehaviour
	{
		public delegate void NextTriggerCallback();
		public delegate bool Processor(Sequencer sequencer, NextTriggerCallback callback);

		private List<Processor> m_processors = new List<Processor>();
		private Action m_endCallback = null;
		private int m_index = -1;

		public void Initialize(Action endCallback)
		{
			m_endCallback = endCallback;
			m_processors.Clear();
			m_index = -1;
		}

		public void AddProcessor(Processor processor)
		{
			m_processors.Add(processor);
		}

		public void Run()
		{
			m_index = -1;
			Next();
		}

		private void Next()
		{
			while (++m_index < m_processors.Count)
			{
				int index = m_index;
				// The callback is honoured once, and only for the processor that is waiting.
				NextTriggerCallback callback = () =>
				{
					if (index == m_index)
					{
						Next();
					}
				};

				if (false == m_processors[index](this, callback))
				{
					return;
				}
			}

			if (m_index == m_processors.Count && null != m_endCallback)
			{
				var endCallback = m_endCallback;
				m_endCallback = null;
				endCallback();
			}
		}
	}
}
