/*
 * Daily check-in window. It shows a week of reward slots, lets the player claim today's reward
 * once, and offers a separate once-per-day ad reward. m_checked records whether today is already
 * claimed; while it is set, Update rewrites the claim label every frame with the time left until
 * local midnight.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DORRATO.Table;
using BBreaker.Data;
using DORRATO.Generic;
using DORRATO;
using DORRATO.UI.Helper;

namespace BBreaker
{
    public class UIDailyReward : DORRATO.UI.UILayer
    {
        public Transform m_rewardElementRoot;
        public Text m_claimText;
        public Text m_adText;

        public Button m_adButton;
        public Button m_claimButton;

        public GameObject m_rewardIndicator;

        DailyRewardInfo[] m_dailyRewards;

        bool m_checked;

        protected override void Awake() {
            base.Awake();
            if (m_rewardElementRoot) {
                m_dailyRewards = m_rewardElementRoot.GetComponentsInChildren<DailyRewardInfo>();
            }
            else {
                m_dailyRewards = GetComponentsInChildren<DailyRewardInfo>();
            }
            // Sorted by name so that slot i lines up with table row i in OnOpen and OnCollect.
            Array.Sort(m_dailyRewards, (e1, e2) => string.CompareOrdinal(e1.name, e2.name));
        }

        protected override void OnOpen() {
            base.OnOpen();

            m_checked = !PlayerManager.IsNewDailyCheck;
            m_claimButton.interactable = !m_checked;
            if (m_checked) {
                UpdateNextRewardTime();
            }
            else {
                m_claimText.text = TextTable.Localize("reward");
            }

            // Bounded by both the table size and the slot count, so any extra rows or slots are
            // skipped.
            for (int i = 0; i < TableManager.Instance.GetInstance<DailyRewardTable>().Count && i < m_dailyRewards.Length; ++i) {
                var info = TableManager.Instance.GetInstance<DailyRewardTable>().m_tables[i];
                m_dailyRewards[i].SetDailyInfo(info);
            }

            if (m_adButton) {
                // The ad reward is available while the stored ad day differs from today.
                m_rewardIndicator.SetActive(PlayerManager.Today != PlayerManager.AdRewardDays);
                m_adButton.SetInteractable(PlayerManager.Today != PlayerManager.AdRewardDays);
            }
        }
        
        protected override void OnClose() {
            base.OnClose();
        }

        /// <summary>
        /// Counts down to the next local midnight; at 21:15:30 it shows 02:44:30. Only the Hours
        /// component is shown, which stays below 24 here.
        /// </summary>
        void UpdateNextRewardTime() {
            var now = DateTime.Now;
            var next = new DateTime(now.Year, now.Month, now.Day);
            next = next.AddDays(1);
            var remainTime = next - now;
            m_claimText.text = string.Format("{0:00}:{1:00}:{2:00}", remainTime.Hours, remainTime.Minutes, remainTime.Seconds);
        }

        private void Update() {
            if (m_checked) {
                UpdateNextRewardTime();
            }
        }

        public void OnCollect() {
            if (m_checked)
                return;

            if (PlayerManager.DailyCheck()) {
                // CheckedDay is treated as one-based and wraps weekly: day 1 maps to slot 0, day 7
                // to slot 6, and day 8 back to slot 0.
                int index = (PlayerManager.CheckedDay + 7 - 1) % 7;
                var info = TableManager.Instance.GetInstance<DailyRewardTable>().m_tables[index];

                // Saved straight after granting, so the reward is stored before the message opens.
                PlayerManager.AddReward(info.Reward);
                PlayerManager.Save();

                SingletonBehaviour<DORRATO.UI.UIManager>.Instance.Open<UIRewardMessage>("RewardMessage", info.Reward);

                for (int i = 0; i < TableManager.Instance.GetInstance<DailyRewardTable>().Count && i < m_dailyRewards.Length; ++i) {
                    m_dailyRewards[i].UpdateData();
                }

                m_checked = true;
                m_claimButton.interactable = false;

                UpdateNextRewardTime();
            }            
        }

        public void OnAdvertising() {
            if (PlayerManager.Today == PlayerManager.AdRewardDays) {
                return;
            }

            // State changes only after the ad reports success; a false result leaves the button
            // active.
            MainScene.Instance.ShowRewardAdvertising(SystemBehaviour<Configure>.Instance.m_dailyAdReward, (result) => {
                if (result) {
                    PlayerManager.SetAdRewarded();
                    m_rewardIndicator.SetActive(false);
                    m_adButton.SetInteractable(false);
                }
            });
        }
    }
}
