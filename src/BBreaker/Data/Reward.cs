/*
 * Holds one reward as a type, a string value and a count, built either from table strings or from
 * an enum. For Item rewards the value is an item key that is looked up on first use and cached.
 * Icon, name and description come from that item, or from the icon table for point rewards. Other
 * types fall back to null or "Unknown".
 */
using System;
using DORRATO;
using DORRATO.Generic;
using DORRATO.Table;
using BBreaker.Data;
using UnityEngine;

namespace BBreaker.Data
{
    /// <summary>
    /// 보상
    /// </summary>
    [Serializable]
    public class Reward
    {
        public RewardType m_type;
        public string m_value;
        public int m_count;

        private Item m_item = null;

        public Reward(string type, string value, int count)
        {
            // An unparsed type string becomes Unknown, so Icon returns null and Name and Desc
            // return "Unknown".
            m_type = Table.EnumParse(type, RewardType.Unknown);
            m_value = value;
            m_count = count;
            m_item = null;
        }

        public Reward(RewardType type, string value, int count)
        {
            m_type = type;
            m_value = value;
            m_count = count;
            m_item = null;
        }

        public Sprite Icon
        {
            get
            {
                switch (m_type)
                {
                    case RewardType.GamePoint:
                    case RewardType.StarPoint:
                        // Point rewards use the enum name itself as the icon key.
                        return SystemBehaviour<IconTable>.Instance.GetIcon(m_type.ToString(), IconTable.Category.Icon);
                    case RewardType.Item:
                        return Item.Icon;
                }

                return null;
            }
        }

        public Item Item
        {
            get
            {
                if (m_type != RewardType.Item)
                    return null;

                // Looked up on first read and cached; if the lookup yields null, it is repeated on
                // the next read.
                return m_item == null ? m_item = SystemBehaviour<TableManager>.Instance.GetInstance<ItemTable>().Find<Item>(m_value) : m_item;
            }
        }

        public string Name
        {
            get
            {
                switch (m_type)
                {
                    case RewardType.GamePoint:
                        // Point rewards have no name or description text.
                        return string.Empty;
                    case RewardType.StarPoint:
                        return string.Empty;
                    case RewardType.Item:
                        return Item.Name;
                }

                return "Unknown";
            }
        }

        public string Desc
        {
            get
            {
                switch (m_type)
                {
                    case RewardType.GamePoint:
                        return string.Empty;
                    case RewardType.StarPoint:
                        return string.Empty;
                    case RewardType.Item:
                        return Item.Desc;
                }

                return "Unknown";
            }
        }
    }
}
