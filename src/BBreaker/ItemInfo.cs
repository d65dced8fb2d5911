/*
 * Shows an item's icon, name, price and description, and each of these UI fields is optional. The
 * item comes from looking up m_itemId in ItemTable at Start, or from SetItem. While the view is
 * enabled, it redraws on the UpdateAssets message. UpdateData fills the common fields and then
 * calls OnUpdateText, which subclasses override to change text.
 */
using UnityEngine;
using UnityEngine.UI;
using DORRATO.Table;
using DORRATO.Generic;

namespace BBreaker
{
    public class ItemInfo : MonoBehaviour
    {
        public string m_itemId;

        public Image m_iconImage;
        public Text m_nameText;
        public Text m_priceText;
        public Text m_descText;

        public Data.Item Item { get; private set; }
        /// <summary>
        /// Unity calls OnEnable before the first Start, so this flag stops OnEnable from drawing
        /// before Start has assigned Item.
        /// </summary>
        protected bool IsStarted { get; private set; }

        #region Unity events
        private void Start()
        {
            if(false == string.IsNullOrEmpty(m_itemId))
            {
                var item = SystemBehaviour<TableManager>.Instance.GetInstance<Data.ItemTable>().Find<Data.Item>(m_itemId);
                SetItem(item);
            }

            IsStarted = true;
        }

        private void OnEnable()
        {
            EventMessenger.AddListener(Message.UpdateAssets, UpdateData);

            if(IsStarted)
            {
                UpdateData();
            }
        }

        private void OnDisable()
        {
            EventMessenger.RemoveListener(Message.UpdateAssets, UpdateData);
        }
        #endregion

        protected virtual void OnUpdateText()
        {
            if(m_nameText)
            {
                m_nameText.text = Item.Name;
            }
        }

        /// <summary>
        /// Item must be set before this runs when any of these fields is assigned, because Item is
        /// read without a null check.
        /// </summary>
        public virtual void UpdateData()
        {
            if(m_iconImage)
            {
                m_iconImage.sprite = Item.Icon;
            }

            if(m_priceText)
            {
                // The n0 format groups thousands and shows no decimals, so 12500 shows as 12,500
                // under an English culture.
                m_priceText.text = string.Format("{0:n0}", Item.m_price);
            }

            if(m_descText)
            {
                m_descText.text = Item.Desc;
            }

            OnUpdateText();
        }

        public virtual void SetItem(Data.Item item)
        {
            Item = item;

            UpdateData();
        }
    }
}
