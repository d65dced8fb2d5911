/*
 * Paged help window in which each page pairs a localization key with a guide image. The previous
 * and next buttons step through the pages, and every open starts at the first page.
 */
using UnityEngine;
using UnityEngine.UI;
using DORRATO.UI;
using DORRATO.Table;
using System;

namespace BBreaker
{
    public class UIHowToPlay : UILayer
    {
        [Serializable]
        public class Page
        {
            /// <summary>
            /// Localization key, passed to TextTable.Localize when the page is shown.
            /// </summary>
            public string m_message;
            public Sprite m_sprite;
        }
        public Page[] m_pages;

        public Text m_messageText;
        public Image m_guideImage;

        public Button m_prevButton;
        public Button m_nextButton;

        int m_curPage;

        protected override void OnOpen() {
            base.OnOpen();

            m_curPage = 0;
            UpdatePageInfo();
        }

        void UpdatePageInfo() {
            // The buttons are disabled at either end; with three pages, page 0 disables prev and
            // page 2 disables next.
            m_prevButton.interactable = 0 < m_curPage;
            m_nextButton.interactable = m_curPage < (m_pages.Length - 1);

            m_guideImage.sprite = m_pages[m_curPage].m_sprite;
            m_messageText.text = TextTable.Localize(m_pages[m_curPage].m_message);
        }

        void UpdatePage(int page) {
            m_curPage = page;
            UpdatePageInfo();
        }

        public void OnPrev() {
            // Clamping keeps the index in range even when already at an end.
            UpdatePage(Mathf.Max(0, m_curPage - 1));
        }

        public void OnNext() {
            UpdatePage(Mathf.Min(m_pages.Length - 1, m_curPage + 1));
        }
    }
}
