using UnityEngine;
using UnityEngine.UI;

namespace DORRATO.UI.Helper
{
	/// <summary>
	/// After a click on its button, makes the button interactable again once the cool time has
	/// passed (game time). Does nothing while disabled.
	/// </summary>
	public class ButtonCoolTimer : MonoBehaviour
	{
		public float m_coolTime = 3f;

		private Button m_button;
		private float m_remainingTime;
		private bool m_cooling = false;

		private void Awake()
		{
			m_button = GetComponent<Button>();
			m_button.onClick.AddListener(OnClick);
		}

		private void OnClick()
		{
			if (enabled)
			{
				m_remainingTime = m_coolTime;
				m_cooling = true;
			}
		}

		private void Update()
		{
			if (!m_cooling)
			{
				return;
			}

			m_remainingTime -= Time.deltaTime;
			if (m_remainingTime <= 0f)
			{
				m_cooling = false;
				m_button.interactable = true;
			}
		}
	}
}
