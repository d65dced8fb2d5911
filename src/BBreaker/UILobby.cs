/*
 * Runs the lobby screen. It shows point balances and the next stage, starts stage, classic and
 * 100-ball play, and opens the shop, inventory, missions, settings and other panels. While open it
 * listens for daily-check, asset and no-ads messages, and it removes those listeners on close. The
 * daily reward and roulette buttons slide aside when nothing is claimable today, measured from
 * anchor positions captured on the first open. The shop and advertising indicators follow whether
 * a rewarded ad is ready, and panels opened from here refresh the matching status through their
 * close callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DORRATO;
using DORRATO.Generic;
using DORRATO.UI;
using DORRATO.Extension;
using DG.Tweening;
using NorlaZa.AlviRix.PBrick;
using DORRATO.Table;
using BBreaker.Data;

namespace BBreaker
{
    /// <summary>
    /// UILobby
    /// </summary>
    public class UILobby : DORRATO.UI.UILayer
    {
        public Text m_gamePointsText;
        public Text m_starPointsText;
        public UnityEngine.UI.Button m_noAdButton;

        [Header("Level Info")]
        public Text m_latestLevelText;
        public StageListAdapter m_stageListAdapter;

        protected override void Awake()
        {
            base.Awake();
            // Picking a stage in the list goes through the same OnPlay path as the play button,
            // including the first-play interstitial.
            m_stageListAdapter.OnSelectCallback = (level) => OnPlay(level);
        }

        private void UpdateLatestLevel()
        {
            if (m_latestLevelText)
            {
                // Capped at one past the last level reached. With 50 stages and a last level of 12
                // it shows 13; with a last level of 50 it shows 50.
                int level = SystemBehaviour<LevelManager>.Instance.GetMaxLevel(LevelData.Mode.Stage);
                level = Mathf.Min(level, PlayerManager.GetLastLevel() + 1);
                m_latestLevelText.text = TextTable.FormattedLocalize("stage_formated", level);
            }
        }


        /// <summary>
        /// Set on the first open, so the anchor positions captured there are the untouched layout
        /// positions, taken before any slide offset.
        /// </summary>
        bool m_prepared = false;

        Vector3 m_dailyButtonPosition;
        Vector3 m_rouletteButtonPosition;

        [Header("Shop")]
        public GameObject m_shopIndicator;
        public DORRATO.UI.Helper.JumppingIndicator m_shopJumpIndicator;

        [Header("Daily Reward")]
        public Transform m_dailyButtonAnchor;
        public GameObject m_dailyIndicator;
        public DORRATO.UI.Helper.JumppingIndicator m_dailyJumpIndicator;

        [Header("Roulette")]
        public Transform m_rouletteButtonAnchor;
        public GameObject m_rouletteIndicator;
        public DORRATO.UI.Helper.JumppingIndicator m_rouletteJumpIndicator;

        [Header("Reward Advertising")]
        public GameObject m_advertisingIndicator;
        public DORRATO.UI.Helper.JumppingIndicator m_advertisingJumpIndicator;
        public Text m_advertisingRewardText;

        protected override void OnOpen()
        {
            base.OnOpen();

            if (!m_prepared)
            {
                m_dailyButtonPosition = m_dailyButtonAnchor.localPosition;
                m_rouletteButtonPosition = m_rouletteButtonAnchor.localPosition;

                m_prepared = true;
            }

            // Registered on every open and removed in OnClose, so each open and close pair stays
            // balanced.
            EventMessenger.AddListener(Message.UpdateDailyCheck, UpdateDailyRewardStatus);
            EventMessenger.AddListener(Message.UpdateAssets, UpdateAssetInfo);
            EventMessenger.AddListener(Message.UpdateNoAds, UpdateNoAds);

            UpdateAssetInfo();
            UpdateLatestLevel();

            if (m_advertisingRewardText)
            {
                var reward = SystemBehaviour<Configure>.Instance.GetAdvertisingReward();
                // The n0 format adds group separators and no decimals, so 1500 shows as "x 1,500"
                // in an English culture.
                m_advertisingRewardText.text = string.Format("x {0:n0}", reward.m_count);
            }

            UpdateShopIndicator();
            UpdateAdvertising();
            // No animation here, so the buttons snap into place as the screen appears.
            UpdateDailyRewardStatus(false);
            UpdateRouletteStatus(false);
            UpdateNoAds();
        }

        void UpdateNoAds()
        {
            if (m_noAdButton)
                m_noAdButton.gameObject.SetActive(!PlayerManager.IsNoAds);
        }

        protected override void OnClose()
        {
            EventMessenger.RemoveListener(Message.UpdateDailyCheck, UpdateDailyRewardStatus);
            EventMessenger.RemoveListener(Message.UpdateAssets, UpdateAssetInfo);
            EventMessenger.RemoveListener(Message.UpdateNoAds, UpdateNoAds);

            base.OnClose();
        }

        protected override void Start()
        {
            base.Start();
            // Scrolls once after Start; on later re-enables OnEnable does the scrolling instead.
            Invoke("ScrollToAvailableStage", 0.1f);
        }

        protected void OnEnable()
        {
            // Skipped before Start, which schedules its own scroll; after that, each re-enable
            // refreshes the list and scrolls right away.
            if (IsStarted)
            {
                m_stageListAdapter.UpdateList();
                ScrollToAvailableStage();
            }
        }

        protected void UpdateAssetInfo()
        {
            if (m_gamePointsText)
            {
                // Reads the current balances on each call, and runs again on every UpdateAssets
                // message while the screen is open.
                m_gamePointsText.text = string.Format("{0:n0}", PlayerManager.GamePoints);
            }

            if (m_starPointsText)
            {
                m_starPointsText.text = string.Format("{0:n0}", PlayerManager.StarPoints);
            }
        }

        void ScrollToAvailableStage()
        {
            // Scrolls to whatever level PlayerManager reports as available.
            m_stageListAdapter.ScrollToStage(PlayerManager.GetAvailableLevel());
        }

        public void OnCollection()
        {
            SubsceneManager.Instance.Activate("Hangar");
        }

        public void OnChargeGamePoints()
        {
            UIManager.Instance.Open("Shop");
        }

        public void OnInventory()
        {
            UIManager.Instance.Open("Inventory");
        }

        public void OnMission()
        {
            UIManager.Instance.Open("Missions");
        }

        /// <summary>
        /// Static, so it lasts across lobby instances for the session; only the first stage launch
        /// waits for an interstitial.
        /// </summary>
        public static bool s_firstPlay = true;
        private void OnPlay(int level)
        {
            if (s_firstPlay)
            {
                s_firstPlay = false;
                // The stage loads in the callback whatever the ad result is.
                ADManager.Instance.ShowInterstitial("Game", true, (bool result) => { SubsceneManager.Instance.Activate("StagePlay", 0.3f, level, LevelData.Mode.Stage.ToString()); });
            }
            else
            {
                SubsceneManager.Instance.Activate("StagePlay", 0.3f, level, LevelData.Mode.Stage.ToString());
            }
        }

        public void OnPlay()
        {
            int level = SystemBehaviour<LevelManager>.Instance.GetMaxLevel(LevelData.Mode.Stage);
            // Same cap as the level label, so the play button starts the stage that the label
            // shows.
            level = Mathf.Min(level, PlayerManager.GetLastLevel() + 1);
            OnPlay(level);
        }

        public void OnSetting()
        {
            UIManager.Instance.Open("Setting");
        }

        public void OnLeaderboards()
        {
            MainScene.Instance.OpenLeaderboards();
        }

        public void OnAchievements()
        {
            MainScene.Instance.OpenAchievements();
        }

        public void OnClassicModePlay()
        {
            // Classic and 100-ball modes always start at level 1 with a 0.5 s transition, against
            // 0.3 s for stages.
            SubsceneManager.Instance.Activate("ClassicPlay", 0.5f, 1, LevelData.Mode.Classic.ToString());
        }
        public void On100BallModePlay()
        {
            SubsceneManager.Instance.Activate("100BallPlay", 0.5f, 1, LevelData.Mode.Ball100.ToString());
        }

        public void OnPurchasNoAds()
        {
            // The button state is refreshed whatever the purchase result.
            MainScene.Instance.PurchaseNoAds((bool result) =>
            {
                UpdateNoAds();
            });
        }


        void UpdateShopIndicator()
        {
            // The shop indicator tracks rewarded ad readiness only.
            var isAvailable = ADManager.Instance.IsReadyToRewardAdvertising();
            m_shopJumpIndicator.IsActive = isAvailable;
            m_shopIndicator.SetActive(isAvailable);
        }

        public void OnShop()
        {
            // Rechecked when the shop closes.
            UIManager.Instance.Open("Shop").OnClosedCallback = UpdateShopIndicator;
        }

        /// <summary>
        /// Something counts as claimable when IsNewDailyCheck is set or when AdRewardDays differs
        /// from Today; either condition lights both indicators. With withAnimation the anchor
        /// tweens over 0.5 s; without it the anchor jumps straight there.
        /// </summary>
        private void UpdateDailyRewardStatus(bool withAnimation)
        {
            // The button shifts 90 units right when nothing is available.
            if (PlayerManager.IsNewDailyCheck || PlayerManager.Today != PlayerManager.AdRewardDays)
            {
                m_dailyIndicator.SetActive(true);
                m_dailyJumpIndicator.IsActive = true;

                if (withAnimation)
                    m_dailyButtonAnchor.DOLocalMoveX(m_dailyButtonPosition.x, 0.5f);
                else
                    m_dailyButtonAnchor.localPosition = m_dailyButtonPosition;
            }
            else
            {
                m_dailyIndicator.SetActive(false);
                m_dailyJumpIndicator.IsActive = false;

                if (withAnimation)
                    m_dailyButtonAnchor.DOLocalMoveX(m_dailyButtonPosition.x + 90, 0.5f);
                else
                    m_dailyButtonAnchor.localPosition = m_dailyButtonPosition + new Vector3(90, 0, 0);
            }
        }

        /// <summary>
        /// Parameterless form for message listeners and close callbacks, and always animated.
        /// </summary>
        void UpdateDailyRewardStatus()
        {
            UpdateDailyRewardStatus(true);
        }

        public void OnDailyReward()
        {
            // The close callback re-evaluates with animation, so the button slides aside once
            // nothing is left to claim.
            UIManager.Instance.Open("DailyReward").OnClosedCallback = UpdateDailyRewardStatus;
        }

        /// <summary>
        /// Defaults to animated so the roulette close callback can call it with no argument; OnOpen
        /// passes false to snap.
        /// </summary>
        void UpdateRouletteStatus(bool withAnimation = true)
        {
            // Same day comparison as the daily reward; the button shifts 95 units right when the
            // spin is used.
            if (PlayerManager.Today != PlayerManager.DailySpinDay)
            {
                m_rouletteIndicator.SetActive(true);
                m_rouletteJumpIndicator.IsActive = true;

                if (withAnimation)
                    m_rouletteButtonAnchor.DOLocalMoveX(m_rouletteButtonPosition.x, 0.5f);
                else
                    m_rouletteButtonAnchor.localPosition = m_rouletteButtonPosition;
            }
            else
            {
                m_rouletteIndicator.SetActive(false);
                m_rouletteJumpIndicator.IsActive = false;

                if (withAnimation)
                    m_rouletteButtonAnchor.DOLocalMoveX(m_rouletteButtonPosition.x + 95, 0.5f);
                else
                    m_rouletteButtonAnchor.localPosition = m_rouletteButtonPosition + new Vector3(95, 0, 0);
            }
        }

        public void OnRoulette()
        {
            UIManager.Instance.Open("Roulette").OnClosedCallback = () => UpdateRouletteStatus();
        }

        void UpdateAdvertising(bool isAutoCheck = true)
        {
            var isAvailable = ADManager.Instance.IsReadyToRewardAdvertising();
            // Passing false forces both advertising indicators off even when an ad is ready.
            if (isAutoCheck && isAvailable)
            {
                m_advertisingJumpIndicator.IsActive = true;
                m_advertisingIndicator.SetActive(true);
            }
            else
            {
                m_advertisingJumpIndicator.IsActive = false;
                m_advertisingIndicator.SetActive(false);
            }
        }

        public void OnAdvertising()
        {
            // Both indicators are rechecked after the ad whatever its result, since they share the
            // same readiness test.
            MainScene.Instance.ShowCommonRewardAdvertising((bool result) =>
            {
                UpdateAdvertising();
                UpdateShopIndicator();
            });
        }

        public void OnShare()
        {
            // Empty completion callback, so nothing on the lobby changes after sharing.
            MainScene.Instance.ShareScreen(() => {});
        }

        public void OnYoutube()
        {
            SystemBehaviour<Configure>.Instance.OpenYoutube();
        }
    }
}
