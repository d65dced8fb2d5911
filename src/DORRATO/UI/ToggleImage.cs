/*
 * Shows an off-state image while the sibling Toggle is off. Under the Fade transition it fades the
 * image's alpha over 0.1 seconds; otherwise it switches the image's object on or off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORRATO.UI
{
    public class ToggleImage : MonoBehaviour
    {
        public Image m_offImage;

        Toggle m_toggle;

        void Awake()
        {
            m_toggle = GetComponent<Toggle>();
            m_toggle.onValueChanged.AddListener(OnChanged);
        }
        void OnEnable()
        {
            // Applies the current toggle state on each enable, so the image matches the toggle
            // before any change event fires.
            OnChanged(m_toggle.isOn);
        }

        void OnChanged(bool isOn)
        {
            if (m_toggle.toggleTransition == Toggle.ToggleTransition.Fade)
                m_offImage.CrossFadeAlpha(isOn ? 0 : 1, 0.1f, true);

            else
                m_offImage.gameObject.SetActive(!isOn);
        }
    }
}
