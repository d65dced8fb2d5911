/*
 * Continue prompt shown after a loss. It displays the line-removing item and its price, and runs a
 * countdown. The player either spends the item or game points to continue, or the prompt closes.
 * The price grows with each retry. Update drains the timer and closes the prompt on expiry, and
 * OnContinue pauses that timer while the shop is open if payment fails.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DORRATO;
using DORRATO.Generic;
using DORRATO.UI;
using BBreaker.Data;
using DORRATO.Table;

namespace BBreaker
{
    public class UIContinue : UILayer
    {
        public float m_time;

        public Slider m_timeProgress;

        public ItemInstanceInfo m_itemInfo;

        public Text m_gamePointsText;

        public System.Action OnRemove3LineCallback;

        public GameObject m_itemGroup;

        public GameObject m_moneyGroup;

        private float m_timer;

        private bool m_paused;

        private int m_level;

        string m_mode = "unknown";

        Item m_item;
        Player.Item m_itemInstance;
        int m_price;

        protected override void OnOpen() {
            m_timer = m_time;
            m_timeProgress.value = 1.0f;

            m_item = SystemBehaviour<TableManager>.Instance.GetInstance<ItemTable>().Find<Item>(SystemBehaviour<Configure>.Instance.m_remove3LineItemId);
            m_itemInstance = PlayerManager.FindItemWithReference(m_item.m_id);
            m_itemInfo.SetItem(m_item);

            // Arguments hold the retry count at [0], plus an optional mode string at [1] and level
            // at [2]; the last two only label the analytics event. If the item cost 100 and the
            // step were 50, two retries would price the continue at 200.
            int retryCount = Convert.ToInt32(Arguments[0]);
            m_price = m_item.m_price + Configure.CONTINUE_INC_COST * retryCount;

            m_gamePointsText.text = string.Format("{0:n0}", m_price);

            if (1 < Arguments.Length) {
                m_mode = Arguments[1] as string;
            }
            if (2 < Arguments.Length) {
                m_level = Convert.ToInt32(Arguments[2]);
            }

            // An owned item switches the layout to the money group; otherwise the item group is
            // shown.
            if (null != m_itemInstance && 0 < m_itemInstance.m_count) {
                m_itemGroup.SetActive(false);
                m_moneyGroup.SetActive(true);
            }
            else {
                m_itemGroup.SetActive(true);
                m_moneyGroup.SetActive(false);
            }
        }

        void Update() {
            if (m_paused) {
                return;
            }

            if (0.0f < m_timer) {
                m_timer = Mathf.Max(0.0f, m_timer - Time.deltaTime);
                m_timeProgress.value = m_timer / m_time;
                // Once the timer reaches zero the outer check fails, so OnNo runs only once per
                // open.
                if (Mathf.Approximately(m_timer, 0.0f)) {
                    m_timeProgress.value = 0.0f;
                    OnNo();
                }
            }
        }

        public void OnContinue() {
            if (null != OnRemove3LineCallback) {

                if (PlayerManager.ConsumeItem(m_item, m_itemInstance, m_price)) {
                    // Cleared so that a successful continue closes the layer without the opener's
                    // close handler attached.
                    OnClosedCallback = null;

                    string position = string.Format("{0}_{1}", m_mode, m_level);
                    SystemBehaviour<DORRATO.AnalyticsManagecr>.Instance.UseItem(m_item.m_id, m_item.m_nameTag, position);

                    OnRemove3LineCallback();

                    PlayerManager.Save();
                }
                else {
                    // Payment failed. The countdown freezes while the shop is open and resumes
                    // when the shop closes, and the early return keeps this prompt open.
                    m_paused = true;
                    SingletonBehaviour<DORRATO.UI.UIManager>.Instance.Open("Shop").OnClosedCallback += () => { m_paused = false; };
                    return;
                }
            }
            Close();
        }

        public void OnNo() {
            Close();
        }
    }
}
