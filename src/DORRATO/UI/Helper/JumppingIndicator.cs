/*
 * While IsActive is on, each frame lifts the object above the local position saved when it was
 * switched on; switching it off puts the object back there.
 */
using UnityEngine;

namespace DORRATO.UI.Helper
{
	/// <summary>
	/// Bounces its object up and down to draw attention while active, on unscaled time.
	/// </summary>
	public class JumppingIndicator : MonoBehaviour
	{
		public float m_height = 10f;
		public float m_period = 0.6f;

		private bool m_isActive = false;
		private Vector3 m_origin;
		private float m_elapsed;

		public bool IsActive
		{
			get { return m_isActive; }
			set
			{
				if (value == m_isActive)
				{
					return;
				}

				m_isActive = value;
				if (value)
				{
					m_origin = transform.localPosition;
					m_elapsed = 0f;
				}
				else
				{
					transform.localPosition = m_origin;
				}
			}
		}

		private void Update()
		{
			if (!m_isActive)
			{
				return;
			}

			m_elapsed += Time.unscaledDeltaTime;
			// The absolute sine repeats every m_period seconds. With 0.6, the offset is 0 at 0 s,
			// m_height at 0.3 s and 0 again at 0.6 s.
			float jump = Mathf.Abs(Mathf.Sin(m_elapsed / m_period * Mathf.PI)) * m_height;
			transform.localPosition = m_origin + new Vector3(0f, jump, 0f);
		}
	}
}
