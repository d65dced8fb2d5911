/*
 * Short toast that shows a message and closes itself after m_duration seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DORRATO.UI;
using DORRATO.Table;

namespace BBreaker
{
    public class UINoti : UILayer
    {
        public float m_duration;
        public Text m_messageText;
        float m_remainedTime;

        protected override void OnOpen() {
            base.OnOpen();
            if (0 < Arguments.Length) {
                bool isDirectlyMessage = false;
                // When Arguments[1] is present and true, Arguments[0] is shown as literal text;
                // otherwise Arguments[0] is treated as a localization key.
                if (2 <= Arguments.Length) {
                    isDirectlyMessage = System.Convert.ToBoolean(Arguments[1]);
                }
                if (isDirectlyMessage) {
                    m_messageText.text = System.Convert.ToString(Arguments[0]);
                }
                else {
                    m_messageText.text = TextTable.Localize(System.Convert.ToString(Arguments[0]));
                }
            }
            // A duration of zero or less never counts down, so the toast then stays open until it
            // is closed elsewhere.
            m_remainedTime = m_duration;
        }

        void Update() {
            if (0.0f < m_remainedTime) {
                m_remainedTime -= Time.deltaTime;
                if (0.0f >= m_remainedTime) {
                    Close();
                }
            }
        }
    }
}
