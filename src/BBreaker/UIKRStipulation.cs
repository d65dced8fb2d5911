/*
 * Terms consent window with several toggles. Once every toggle is on, it locks them and records
 * the agreement in Options. Half a second later it shows a confirmation message carrying today's
 * date and the app name, and that message's confirm button closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DORRATO.UI;
using DORRATO.Table;
using System;

namespace BBreaker
{
    public class UIKRStipulation : UILayer
    {
        public Toggle[] m_toggles;
        bool m_aggreed;

        public void OnToggle(bool toggle) {
            // Turning a toggle off does nothing, and so does any toggle change after agreement.
            if (m_aggreed || false == toggle) {
                return;
            }

            for (int i = 0; i < m_toggles.Length; ++i) {
                if (false == m_toggles[i].isOn) {
                    DORRATO.Log.Trace("Toggle is off - " + m_toggles[i].name);
                    return;
                }
            }

            m_aggreed = true;
            for (int i = 0; i < m_toggles.Length; ++i) {
                m_toggles[i].interactable = false;
            }

            Options.TermsAndPrivacyAgreed = true;
            // Invoke looks the method up by name, so renaming ShowMessage breaks this call.
            Invoke("ShowMessage", 0.5f);
        }

        void ShowMessage() {
            string appName = Application.productName;
            string now = System.DateTime.Now.ToLocalTime().ToLongDateString();
            UIManager.MessageBoxIndirect(TextTable.Localize("noti"), TextTable.FormattedLocalize("agreed_terms", now, appName), Close, TextTable.Localize("confirm"));
        }
    }
}
