/*
 * Extends ItemInfo with the copy of the item that the player owns. Instance is found by item id,
 * and Count reads its m_count, or zero when there is none. UpdateData shows the owned count in
 * place of the price. Consume spends the item through PlayerManager, logs the use with a
 * mode_level tag, saves and redraws; if spending fails, it opens the shop.
 */
using Mode = NorlaZa.AlviRix.PBrick.LevelData.Mode;
using UnityEngine;
using UnityEngine.UI;
using DORRATO;
using DORRATO.Table;
using DORRATO.Generic;
using DORRATO.UI;

namespace BBreaker
{
    public class ItemInstanceInfo : ItemInfo
    {
        public Text m_countText;

        public Player.Item Instance { get; private set; }
        public int Count { get { return (null != Instance) ? Instance.m_count : 0; } }

        #region ItemInfo
        public override void UpdateData()
        {
            // The lookup is tried again on each refresh while no instance has been found, so an
            // item the player gets later is picked up.
            if (null == Instance && !string.IsNullOrEmpty(m_itemId))
            {
                // Update instance
                Instance = PlayerManager.FindItemWithReference(m_itemId);
            }

            if (m_countText)
            {
                // When a price field exists, count and price are never shown together: Count 3
                // shows "x 3" and hides the price, and Count 0 hides the count and shows the
                // price.
                if (m_priceText)
                {
                    if (0 < Count)
                    {
                        m_countText.gameObject.SetActive(true);
                        m_countText.text = string.Format("x {0:n0}", Count);

                        m_priceText.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_countText.gameObject.SetActive(false);
                        m_priceText.gameObject.SetActive(true);
                    }
                }
                else
                {
                    // Without a price field the count always shows, including "x 0".
                    m_countText.gameObject.SetActive(true);
                    m_countText.text = string.Format("x {0:n0}", Count);
                }
            }

            base.UpdateData();
        }

        public void SetItem(string itemId)
        {
            var item = SystemBehaviour<TableManager>.Instance.GetInstance<Data.ItemTable>().Find<Data.Item>(itemId);
            SetItem(item);
        }

        public override void SetItem(Data.Item item)
        {
            // Instance is set before base.SetItem because the base calls UpdateData, and the
            // override of UpdateData reads Count.
            Instance = PlayerManager.FindItemWithReference(item.m_id);

            base.SetItem(item);
        }
        #endregion

        public bool Consume(Mode mode, int level, bool openShop = true)
        {
            if(false == PlayerManager.ConsumeItem(Item, Instance))
            {
                if(openShop)
                {
                    UIManager.Instance.Open("Shop");
                }
                return false;
            }

            // For example, Stage mode at level 12 gives the tag "Stage_12".
            var where = string.Format("{0}_{1}", mode, level);
            SystemBehaviour<AnalyticsManagecr>.Instance.UseItem(Item.m_id, Item.m_nameTag, where);

            PlayerManager.Save();
            UpdateData();

            return true;
        }
    }
}
