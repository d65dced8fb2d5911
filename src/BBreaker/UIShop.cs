/*
 * Runs the shop screen. On open it hands out rewards for purchases that were queued while it was
 * closed, shows the restore button only on iPhone, follows game points through UpdateAssets, and
 * sets up the rewarded-ad entry. IsOpen and the queue are static, so other code can check whether
 * the shop is showing and defer products with AddDelayedProcessed. Queued products are handled one
 * at a time, and closing each reward message starts the next. The button handlers pass no-ads
 * purchase, restore, rewarded ads and the inventory toggle to MainScene, IAPManager and UIManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using DORRATO;
using DORRATO.Generic;
using DORRATO.UI;

namespace BBreaker
{
    public class UIShop : UILayer
    {
        public Text m_gamePointsText;
        public Button m_restoreButton;
        [Header("Reward Advertising")]
        public Text m_rewardAdext;
        public GameObject m_rewardAdIndicator;
        public DORRATO.UI.Helper.JumppingIndicator m_rewardAdJumpIndicator;

        /// <summary>
        /// Being static, the list keeps products queued before any shop instance exists until the
        /// next OnOpen; ShowDelayedProcess takes them from the front.
        /// </summary>
        private static List<Product> s_delayedProcessedList = new List<Product>();

        #region Property
        public static bool IsOpen { get; private set; }
        #endregion

        #region Static method
        public static bool HasDelayProcessed { get { return 0 < s_delayedProcessedList.Count; } }
        public static void AddDelayedProcessed(Product product)
        {
            s_delayedProcessedList.Add(product);
        }
        #endregion

        #region UILayer
        protected override void OnOpen()
        {
            base.OnOpen();

            IsOpen = true;

            if (HasDelayProcessed)
            {
                ShowDelayedProcess();
            }

            if (m_restoreButton)
            {
                m_restoreButton.gameObject.SetActive(RuntimePlatform.IPhonePlayer == Application.platform);
            }

            // Subscribed here and removed in OnClose, so the points text follows asset changes
            // only while the layer is open.
            EventMessenger.AddListener(Message.UpdateAssets, UpdateAssets);
            UpdateAssets();

            PrepareRewardAdvertising();
        }

        protected override void OnClose()
        {
            EventMessenger.RemoveListener(Message.UpdateAssets, UpdateAssets);

            IsOpen = false;

            base.OnClose();
        }
        #endregion

        #region Private
        private void UpdateAssets()
        {
            if(m_gamePointsText)
            {
                m_gamePointsText.text = string.Format("{0:n0}", PlayerManager.GamePoints);
            }
        }
        #endregion

        #region Product processing method
        /// <summary>
        /// Null entries in product.Products are skipped, and each other reward is granted at once.
        /// The message opens only when at least one reward was granted, so otherwise callback never
        /// runs. The save happens in both cases.
        /// </summary>
        private void SupplyPurchasedProduct(Data.Product product, System.Action callback = null)
        {
            var rewardList = new List<Data.Reward>();
            for (var i = 0; i < product.Products.Length; i++)
            {
                var reward = product.Products[i];
                if (null == reward)
                    continue;

                    rewardList.Add(reward);
                    PlayerManager.AddReward(reward);
            }

            if (0 < rewardList.Count)
            {
                var result = UIManager.Instance.Open<UIRewardMessage>("RewardMessage", rewardList.ToArray());
                result.OnClosedCallback = callback;
            }
            PlayerManager.Save();
        }

        private void ShowDelayedProcess()
        {
            if (0 < s_delayedProcessedList.Count)
            {
                var product = s_delayedProcessedList[0];
                s_delayedProcessedList.RemoveAt(0);

                var productData = SystemBehaviour<DORRATO.Table.TableManager>.Instance.GetInstance<Data.ProductTable>().Find<Data.Product>(product.definition.id);
                // Passing itself as the close callback empties the queue one product at a time:
                // with two products queued, the second reward message opens after the first one
                // closes.
                SupplyPurchasedProduct(productData, ShowDelayedProcess);
            }
        }
        #endregion

        #region Button event handler
        public void OnNoAdsPurchase()
        {
            MainScene.Instance.PurchaseNoAds((result) =>
            {

            });
        }

        private void OnRestoreCompleted(bool result)
        {
            // The result is ignored: no-ads status is checked again and the progress indicator is
            // hidden whether the restore worked or not.
            MainScene.Instance.VerifyNoAds();
            UIManager.Instance.ShowProgress(false);
        }

        public void OnRestorePurchase()
        {
            if (RuntimePlatform.IPhonePlayer != Application.platform)
                return;

            // Progress is shown only when RestorePurchases reports that it started, and
            // OnRestoreCompleted hides it again.
            if (SystemBehaviour<IAPManager>.Instance.RestorePurchases(OnRestoreCompleted))
            {
                UIManager.Instance.ShowProgress(true);
            }
        }
        #endregion

        #region Reward advertising
        private void PrepareRewardAdvertising()
        {
            if(m_rewardAdext)
            {
                var reward = SystemBehaviour<Configure>.Instance.GetAdvertisingReward();
                m_rewardAdext.text = string.Format("x {0:n0}", reward.m_count);
            }

            UpdateRewardAdStatus();
        }

        private void UpdateRewardAdStatus()
        {
            // Availability is read only at open and after each ad attempt, so the indicators can
            // be out of date in between.
            var available = ADManager.Instance.IsReadyToRewardAdvertising();

            if(m_rewardAdIndicator)
            {
                m_rewardAdIndicator.SetActive(available);
            }

            // This indicator has no null check, unlike the other fields, so it must be assigned.
            m_rewardAdJumpIndicator.IsActive = available;
        }

        public void OnAdvertising()
        {
            MainScene.Instance.ShowCommonRewardAdvertising((result) =>
            {
                UpdateRewardAdStatus();
            });
        }

        public void OnInventory()
        {
            // Works as a toggle: if Inventory is already open, the shop closes; otherwise
            // Inventory opens.
            if(UIManager.Instance.IsOpen("Inventory"))
            {
                this.Close();
            }
            else
            {
                UIManager.Instance.Open("Inventory");
            }
        }
        #endregion
    }
}
