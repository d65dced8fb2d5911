/*
 * Shows one reward (icon, name and count) and reports clicks on it. SetReward stores the reward
 * and calls UpdateData, which sets the icon and then OnUpdateText. Which text goes where depends
 * on which of the optional text widgets are assigned. A Button on the same object, found in Awake,
 * forwards clicks to OnCollect, which passes this component to OnCollectCallback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DORRATO;
using DORRATO.Table;

namespace BBreaker
{
    public class RewardInfo : MonoBehaviour
    {
        // Inspector values
        public Image m_iconImage;
        public Text m_nameText;
        public Text m_countText;
        public GameObject m_countGroup;
        protected Button m_collectButton;

        public BBreaker.Data.Reward Reward { get; private set; }

        public Action<RewardInfo> OnCollectCallback;

        void Awake()
        {
            // Only a Button on this same GameObject is hooked up. Without one, OnCollect runs only
            // when called directly.
            this.m_collectButton = this.GetComponent<Button>();
            if (this.m_collectButton)
            {
                this.m_collectButton.onClick.AddListener(this.OnCollect);
            }
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        #region Language

        /// <summary>
        /// Game points show a localized generic name. Other rewards use Reward.Name. When
        /// m_countText is missing, the count is moved into m_nameText, such as "x 1,000" for points
        /// or "Name x 3" for others.
        /// </summary>
        protected virtual void OnUpdateText()
        {
            if (this.Reward == null)
            {
                return;
            }

            if (this.Reward.m_type == BBreaker.Data.RewardType.GamePoint)
            {
                if (this.m_countText)
                {
                    this.m_countText.text = string.Format("x {0:n0}", this.Reward.m_count);
                    if (this.m_nameText)
                    {
                        this.m_nameText.text = TextTable.Localize("gamepoint_name");
                    }
                }
                else if (this.m_nameText)
                {
                    this.m_nameText.text = string.Format("x {0:n0}", this.Reward.m_count);
                    if (this.m_countGroup)
                    {
                        this.m_countGroup.SetActive(false);
                    }
                }
            }
            else
            {
                if (this.m_nameText)
                {
                    if (!this.m_countText)
                    {
                        this.m_nameText.text = string.Format("{0} x {1:n0}", this.Reward.Name, this.Reward.m_count);
                    }
                    else
                    {
                        this.m_nameText.text = this.Reward.Name;
                    }
                }

                // Turned back on here because a previous game-point reward on this same widget may
                // have hidden it.
                if (this.m_countGroup)
                {
                    this.m_countGroup.SetActive(true);
                }

                if (this.m_countText)
                {
                    this.m_countText.text = string.Format("x {0:n0}", this.Reward.m_count);
                }
            }
        }

        #endregion

        #region UI

        /// <summary>
        /// Needs Reward to be set, since the icon line reads it without a null check.
        /// </summary>
        public virtual void UpdateData()
        {
            if (this.m_iconImage)
            {
                this.m_iconImage.sprite = this.Reward.Icon;
            }

            this.OnUpdateText();
        }

        #endregion

        public void SetReward(BBreaker.Data.Reward reward)
        {
            this.Reward = reward;
            this.UpdateData();
        }

        public virtual void OnCollect()
        {
            if (this.OnCollectCallback != null)
            {
                this.OnCollectCallback(this);
            }
        }
    }
}
