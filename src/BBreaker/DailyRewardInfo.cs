/*
 * Shows one day of a daily reward list. The base RewardInfo shows the reward, and UpdateData marks
 * every day up to PlayerManager.CheckedDay as checked and marks the day after it as focused.
 */
using BBreaker.Data;
using UnityEngine;
using DORRATO.UI.Collection;

namespace BBreaker
{
    public class DailyRewardInfo : RewardInfo
    {
        public GameObject m_checkedObject;
        public GameObject m_focused;

        public BBreaker.Data.DailyReward DailyReward;

        #region DORRATO.UI.Collection.CollectionViewItem
        public override void UpdateData()
        {
            base.UpdateData();

            if(m_checkedObject)
            {
                m_checkedObject.SetActive(PlayerManager.CheckedDay >= DailyReward.m_day);
            }

            if (m_focused)
            {
                // With CheckedDay 3, days 1 to 3 are checked and only day 4 is focused.
                m_focused.SetActive((PlayerManager.CheckedDay + 1) == DailyReward.m_day);
            }
        }
        #endregion

        public void SetDailyInfo(DailyReward dailyReward)
        {
            DailyReward = dailyReward;
            SetReward(DailyReward.Reward);
        }
    }
}
