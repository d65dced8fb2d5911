/*
 * Opens a store link when the Button on this GameObject is clicked: the iOS URL on iPhone players,
 * the Android URL on every other platform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BBreaker
{
    public class AppLink : MonoBehaviour
    {
        public string m_iosUrl;
        public string m_androidUrl;

        private Button m_button;

        #region Unity
        private void Awake()
        {
            // A Button must be on the same GameObject, because the listener is added to it without
            // a null check.
            m_button = GetComponent<Button>();

            m_button.onClick.AddListener(OnClick);
        }
        #endregion

        #region Btn Handler
        private void OnClick()
        {
            var targetUrl = (RuntimePlatform.IPhonePlayer == Application.platform) ? m_iosUrl : m_androidUrl;

            // An empty or unassigned URL makes the click do nothing.
            if (false == string.IsNullOrEmpty(targetUrl))
            {
                Application.OpenURL(targetUrl);
            }
        }
        #endregion
    }
}
