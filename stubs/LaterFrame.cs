// Helper for the outside-service stand-ins (no Unity counterpart): runs their callbacks on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stubs
{
	/// <summary>
	/// Queues actions on a hidden runner kept across scene loads; each runs on the first frame
	/// after the one that queued it. The queue lives on the runner, so it goes when the runner does.
	/// </summary>
	internal static class LaterFrame
	{
		private static Runner s_runner;

		public static void Run(Action action)
		{
			if (s_runner == null)
			{
				GameObject go = new GameObject("[OutsideServices]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_runner = go.AddComponent<Runner>();
			}
			s_runner.Add(action);
		}

		private class Runner : MonoBehaviour
		{
			private struct Pending
			{
				public int m_frame;
				public Action m_action;
			}

			private readonly List<Pending> m_pending = new List<Pending>();

			public void Add(Action action)
			{
				m_pending.Add(new Pending { m_frame = Time.frameCount, m_action = action });
			}

			private void Update()
			{
				int frame = Time.frameCount;
				// One at a time: actions queued while running wait for the next frame, and an
				// exception leaves the rest queued.
				for (int i = 0; i < m_pending.Count;)
				{
					if (m_pending[i].m_frame < frame)
					{
						Action action = m_pending[i].m_action;
						m_pending.RemoveAt(i);
						action();
					}
					else
					{
						i++;
					}
				}
			}
		}
	}
}
