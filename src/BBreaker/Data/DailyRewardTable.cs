/*
 * Describes one daily reward row; when Update runs it turns the row's type, value and count into a
 * Reward object, and DailyRewardTable holds the rows.
 */
using System;
using DORRATO;
using DORRATO.Table;

namespace BBreaker.Data
{
    [Serializable]
    public class DailyReward : Element
    {
        public int m_day;
        public string m_rewardType;
        public string m_rewardValue;
        public int m_rewardCount;

        public Reward Reward { get; private set; }

        public override void Update()
        {
            base.Update();

            Reward = new Reward(m_rewardType, m_rewardValue, m_rewardCount);
        }
    }
    public class DailyRewardTable : Table<DailyReward> { }

}
