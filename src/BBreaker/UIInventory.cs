/*
 * Inventory window that shows the game point balance, the item list and a rewarded-ad button.
 * Opening subscribes UpdateAssets to asset updates and closing unsubscribes it, so the balance
 * label follows changes only while the window is open.
 */
using UnityEngine;
using UnityEngine.UI;
using DORRATO.UI;
using DORRATO.Generic;
using BBreaker.Data;
using DORRATO;
using DORRATO.Table;

namespace BBreaker
{
    public class UIInventory : UILayer
    {
        public Text m_gamePointsText;

        public ItemInfoListAdapter m_listAdapter;

        public Button m_advertisingButton;
        public Text m_adRewardText;
        public GameObject m_adIndicator;

        public override void Open(object[] args) {
            base.Open(args);

            EventMessenger.AddListener(Message.UpdateAssets, UpdateAssets);
            UpdateAssets();

            PrepareAdvertising();
        }

        protected override void OnClose() {
            EventMessenger.RemoveListener(Message.UpdateAssets, UpdateAssets);
            base.OnClose();
        }

        void UpdateAssets() {
            m_gamePointsText.text = string.Format("{0:n0}", PlayerManager.GamePoints);
        }

        public void OnShop() {
            // Works as a toggle with the shop: if the shop is already open this window closes,
            // otherwise it opens the shop.
            if (UIManager.Instance.IsOpen("Shop")) {
                Close();
            }
            else {
                UIManager.Instance.Open("Shop");
            }
        }

        void PrepareAdvertising() {
            if (m_adRewardText) {
                // The label shows only the count of the configured ad reward, for example x 50.
                var reward = SystemBehaviour<Configure>.Instance.GetAdvertisingReward();
                m_adRewardText.text = string.Format("x {0:n0}", reward.m_count);
            }
            // The indicator is shown only while an ad is ready. The same method is the callback
            // passed to ShowCommonRewardAdvertising below.
            UpdateRewardAdStatus(SystemBehaviour<ADManager>.Instance.IsReadyToRewardAdvertising());
        }

        void UpdateRewardAdStatus(bool isReady) {
            if (m_adIndicator) {
                m_adIndicator.SetActive(isReady);
            }
        }

        public void OnAdvertising() {
            if (IsClosing || !m_closeByBackkey)
                return;
            MainScene.Instance.ShowCommonRewardAdvertising(UpdateRewardAdStatus);
        }
    }
}
