/*
 * Consent dialog whose confirm button stays disabled until the accept toggle is on. The toggle
 * also switches the label between two fixed texts, and a separate button opens the privacy policy
 * page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DORRATO.UI;
using DORRATO.Table;
using DORRATO.Generic;

namespace BBreaker
{
    public class UIEUStipulation: UILayer
    {
        public Text m_allowText;
        public Button m_confirmButton;

        bool m_isAllowed;

        protected override void OnOpen() {
            base.OnOpen();
            // Disabled again on every open, whatever state the toggle is in.
            m_confirmButton.interactable = false;
        }

        public void OnToggleAllow(bool isOn) {
            m_isAllowed = isOn;
            m_confirmButton.interactable = m_isAllowed;
            CheckAllowed();
        }

        void CheckAllowed() {
            m_allowText.text = m_isAllowed ? "ACCEPTED" : "I ACCEPT";
        }

        public void OnPrivacyPolicy() {            
            SystemBehaviour<Configure>.Instance.OpenPrivacyPolocyPage();
        }
    }
}
