/*
 * Wraps the Google Mobile Ads SDK for a top banner, a medium-rectangle middle banner, cached
 * interstitials and a rewarded video. Initialize(isTestMode, ...) picks the unit IDs, starts the
 * SDK and creates the ad units. It must run before any Show call, since those calls use the reward
 * and interstitial objects it creates. The top and middle banners exclude each other: showing the
 * middle one hides the top one, and hiding it calls ShowBanner again. Interstitial and rewarded
 * results are not returned straight from SDK events. The events record a result, and LateUpdate
 * passes it to the single stored m_resultCallback. A new Show call replaces any callback that is
 * still pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORRATO;
using DORRATO.Generic;
using DORRATO.Sound;
using LOG = DORRATO.Log;

namespace DORRATO
{
    public class ADManager : SystemBehaviour<ADManager>
    {
        /// <summary>
        /// Unused by the code shown.
        /// </summary>
        const float REQUEST_TIMEOUT = 30.0f;

        [Serializable]
        public class UnitInfo
        {
            public string m_appId;
            public string m_rewardedUnitId;
            public string m_gameInterstitial;

            public string m_bannerUnitId;
            public string m_middleBannerUnitId;
        }

        [Header("Platform")]
        public UnitInfo m_googleUnitInfo;
        public UnitInfo m_iosUnitInfo;
        // Test device IDs are found by looking at the output log after an
        // ad request has been made.
        public string[] m_androidTestDeviceIds;
        public string[] m_iosTestDeviceIds;

        public UnitInfo m_testAOSUnitInfo;
        public UnitInfo m_testIOSUnitInfo;

        /// <summary>
        /// Set by the ad close handlers on iPhone and read in LateUpdate, which then resets the
        /// sound manager's mute state and clears the flag.
        /// </summary>
        [NonSerialized, HideInInspector] public bool m_needCheckSound = false;
        [NonSerialized, HideInInspector] public bool m_requiredSoundMute = false;

        /// <summary>
        /// Shared by interstitials and rewarded video. Each finish path calls it once and then
        /// clears it.
        /// </summary>
        Action<bool> m_resultCallback;
        [Header("Test")]
        [HideInInspector] public bool m_adsTestMode = true;

        /// <summary>
        /// Test mode picks the test units. iPhone gets the iOS set and every other platform gets
        /// the Google set.
        /// </summary>
        UnitInfo Unit
        {
            get
            {
                if (m_adsTestMode)
                    return (Application.platform == RuntimePlatform.IPhonePlayer) ? this.m_testIOSUnitInfo : this.m_testAOSUnitInfo;
                else
                    return (Application.platform == RuntimePlatform.IPhonePlayer) ? this.m_iosUnitInfo : this.m_googleUnitInfo;
            }
        }

        /// <summary>
        /// Set by SetNoAdsMode. When true, ShowBanner, ShowMiddleBanner and ShowInterstitial show
        /// nothing.
        /// </summary>
        public bool IsNoAds { get; private set; }

        public override void Initialize(System.Action<bool> callback)
        {
        }

        public void Initialize(bool isTestMode, System.Action<bool> callback)
        {
            this.m_adsTestMode = isTestMode;

            LOG.Trace("Initialize ADManager - AppId: " + this.Unit.m_appId);
            // The SDK is started with the app ID of whichever unit set the mode above selected, so
            // m_adsTestMode must be set first.
            GoogleMobileAds.Api.MobileAds.Initialize(this.Unit.m_appId);
            GoogleMobileAds.Api.MobileAds.SetApplicationMuted(!BBreaker.Options.SoundOn);
            GoogleMobileAds.Api.MobileAds.SetiOSAppPauseOnBackground(true);

            // The interstitial and reward initializers both start loading an ad right away.
            InitBannerUnit();
            InitMiddleBannerUnit();
            InitInterstitialUnit();
            InitRewardBaseUnit();
        }

        #region Banner Control

        #region Platform Specific

        [Header("Top or Bottom Banner")]
        public bool m_enableTopBanner;

        GoogleMobileAds.Api.BannerView m_bannerView;
        GoogleMobileAds.Api.BannerView m_middleBannerView;

        bool m_isMiddleBannerLoaded = false;

        public void EnableBanner(bool enableBanner)
        {
            // Only acts while the top banner is enabled, so this call can switch it off.
            if (this.m_enableTopBanner)
                m_enableTopBanner = enableBanner;
        }

        public bool Muted
        {
            set
            {
                GoogleMobileAds.Api.MobileAds.SetApplicationMuted(value);
            }
        }
        #endregion

        /// <summary>
        /// Turning no-ads on hides both banners at once. Turning it off only clears the flag and
        /// does not reshow anything.
        /// </summary>
        public void SetNoAdsMode(bool isNoAds)
        {
            this.IsNoAds = isNoAds;

            if (this.IsNoAds)
            {
                LOG.Trace("Remove the ad.");
                this.HideBanner();
                if (this.IsVisibleMiddleBanner)
                {
                    this.HideMiddleBanner();
                }
            }
        }

        /// <summary>
        /// Registers the non-empty test device IDs for the current platform. iPhone uses the iOS
        /// list and any other platform uses the Android list.
        /// </summary>
        private void AddTestDevices(ref GoogleMobileAds.Api.AdRequest.Builder builder)
        {
            string[] ids = Application.platform == RuntimePlatform.IPhonePlayer ? this.m_iosTestDeviceIds : this.m_androidTestDeviceIds;
            for (int i = 0; i < ids.Length; i++)
            {
                if (!string.IsNullOrEmpty(ids[i]))
                {
                    builder.AddTestDevice(ids[i]);
                }
            }
        }

        #region Banner

        public bool IsLoadedBanner { get; private set; }

        public bool IsVisibleBanner { get; private set; }

        private GoogleMobileAds.Api.AdRequest GetBannerRequest()
        {
            GoogleMobileAds.Api.AdRequest.Builder Builder = new GoogleMobileAds.Api.AdRequest.Builder();
            this.AddTestDevices(ref Builder);

            return Builder.Build();
        }

        private void InitBannerUnit()
        {
        }

        /// <summary>
        /// A load may finish after visibility has changed, so the view is shown only if the top
        /// banner is still wanted and the middle banner is not up.
        /// </summary>
        private void OnBannerLoaded(object sender, EventArgs args)
        {
            LOG.Trace("BANNER LOADED!!!!");
            this.IsLoadedBanner = true;

            if (this.IsVisibleBanner && !this.IsVisibleMiddleBanner)
            {
                this.m_bannerView.Show();
            }
            else
            {
                this.m_bannerView.Hide();
            }
        }

        public void ShowBanner()
        {
            if (!this.m_enableTopBanner)
            {
                LOG.Trace("Disabled banner.");
                return;
            }

            if (this.IsNoAds)
            {
                LOG.Trace("NO ADS!!");
                return;
            }

            // The flag stops repeated calls from creating a second view.
            if (this.IsVisibleBanner)
            {
                LOG.Trace("The banner is already displayed.");
                return;
            }

            this.IsVisibleBanner = true;
            // The flag is set before this editor check, so in the editor the banner counts as
            // visible although no view is created.
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) return;

            if (this.m_bannerView != null)
            {
                if (this.IsLoadedBanner)
                    this.m_bannerView.Show();
            }
            else
            {

                this.m_bannerView = new GoogleMobileAds.Api.BannerView(this.Unit.m_bannerUnitId, GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Top);
                // On failure the view is destroyed and both flags are cleared, so the next
                // ShowBanner builds a new view and requests again.
                this.m_bannerView.OnAdFailedToLoad += (object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args) =>
                {
                    Log.Error("Banner Ad Failed: " + args.Message + ", Id: " + this.Unit.m_bannerUnitId);
                    this.m_bannerView.Destroy();
                    this.m_bannerView = null;

                    this.IsLoadedBanner = false;
                    this.IsVisibleBanner = false;
                };
                this.m_bannerView.OnAdLoaded += this.OnBannerLoaded;

                this.m_bannerView.LoadAd(GetBannerRequest());
            }
        }

        /// <summary>
        /// Clears the visible flag even before the view has loaded, so OnBannerLoaded will hide it
        /// when the load finishes.
        /// </summary>
        public void HideBanner()
        {
            if (!this.m_enableTopBanner)
                return;

            this.IsVisibleBanner = false;
            if (this.m_bannerView != null)
            {
                if (this.IsLoadedBanner)
                    this.m_bannerView.Hide();
            }
        }


        #endregion

        #region Middle Banner

        public bool IsVisibleMiddleBanner { get; private set; }

        private GoogleMobileAds.Api.AdRequest GetMiddleBannerRequest()
        {
            GoogleMobileAds.Api.AdRequest.Builder Builder = new GoogleMobileAds.Api.AdRequest.Builder();
            this.AddTestDevices(ref Builder);

            return Builder.Build();
        }

        private void InitMiddleBannerUnit()
        {
        }

        /// <summary>
        /// As with the top banner, a late load applies whatever visibility was requested last.
        /// </summary>
        private void OnMiddleBannerLoaded(object sender, EventArgs args)
        {
            this.m_isMiddleBannerLoaded = true;

            if (this.IsVisibleMiddleBanner)
            {
                this.m_middleBannerView.Show();
            }
            else
            {
                this.m_middleBannerView.Hide();
            }
        }

        public void ShowMiddleBanner()
        {
            if (this.IsNoAds)
            {
                LOG.Trace("NO ADS!!");
                return;
            }

            if (this.IsVisibleMiddleBanner)
            {
                LOG.Trace("Middle banner is already displayed.");
                return;
            }

            this.IsVisibleMiddleBanner = true;

            // The top banner is hidden first because the two banners should not be visible
            // together.
            this.HideBanner();

            if (this.m_middleBannerView != null && this.m_isMiddleBannerLoaded)
            {
                this.m_middleBannerView.Show();
            }
            else
            {
                // Any existing view that has not finished loading is destroyed and replaced.
                if (this.m_middleBannerView != null)
                {
                    this.m_middleBannerView.Destroy();
                }
                var view = this.m_middleBannerView = new GoogleMobileAds.Api.BannerView(this.Unit.m_middleBannerUnitId, GoogleMobileAds.Api.AdSize.MediumRectangle, GoogleMobileAds.Api.AdPosition.Top);
                // The handler compares against the captured view, so a failure from a view that
                // has already been replaced does not clear its replacement.
                this.m_middleBannerView.OnAdFailedToLoad += (object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args) =>
                {
                    Log.Error("Middle Banner Ad Failed: " + args.Message + ", Id: " + this.Unit.m_middleBannerUnitId);
                    view.Destroy();
                    if (this.m_middleBannerView == view)
                    {
                        this.m_isMiddleBannerLoaded = false;
                        this.m_middleBannerView = null;
                    }
                };
                this.m_middleBannerView.OnAdLoaded += this.OnMiddleBannerLoaded;

                this.m_middleBannerView.LoadAd(GetMiddleBannerRequest());
            }
        }

        /// <summary>
        /// Calls ShowBanner afterwards, so the top banner comes back whenever it is enabled and ads
        /// are not removed.
        /// </summary>
        public void HideMiddleBanner()
        {
            this.IsVisibleMiddleBanner = false;

            if (this.m_middleBannerView != null)
            {
                this.m_middleBannerView.Hide();
            }

            this.ShowBanner();
        }

        #endregion

        #endregion


        #region Interstitial

        #region Platform Spedific

        /// <summary>
        /// None means the ad is still pending. True means it was closed after showing, and False
        /// means it failed to load. LateUpdate polls this value.
        /// </summary>
        public enum Result
        {
            None,
            True,
            False
        }

        public delegate GoogleMobileAds.Api.AdRequest GetRequestDelegate();
        /// <summary>
        /// Holds one interstitial unit and reloads it when caching is on. Result events are
        /// recorded in m_result for the manager to collect.
        /// </summary>
        private class Interstitial
        {
            public string m_unitName;
            public string m_unitId;
            public GoogleMobileAds.Api.InterstitialAd m_interstitial;
            public Result m_result;
            public bool m_needCaching;

            ADManager m_manager;
            GetRequestDelegate m_requestDelegate;

            public Interstitial(ADManager manager, string unitName, string unitId, GetRequestDelegate requestDelegate, bool needCaching)
            {
                this.m_manager = manager;
                this.m_unitName = unitName;
                this.m_unitId = unitId;
                this.m_needCaching = needCaching;
                this.m_requestDelegate = requestDelegate;

                // Loading starts as soon as the wrapper is built, so the first ad can be ready
                // before it is needed.
                this.RequestInterstitialVideo();
            }

            /// <summary>
            /// Reading this has a side effect: when there is no ad object, it starts a new request
            /// and reports not ready.
            /// </summary>
            public bool IsReady
            {
                get
                {
                    if (this.m_interstitial != null)
                        return m_interstitial.IsLoaded();
                    else
                        this.RequestInterstitialVideo();
                    return false;
                }
            }
            private GoogleMobileAds.Api.InterstitialAd CreateInstance()
            {
                GoogleMobileAds.Api.InterstitialAd instance;
                instance = new GoogleMobileAds.Api.InterstitialAd(this.m_unitId);
                // On failure the current ad is destroyed and set to null, which lets IsReady or
                // Show request again later.
                instance.OnAdFailedToLoad += (object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args) =>
                        {
                            if (this.m_interstitial != null)
                            {
                                Log.Error("Intersititial Ad Failed: " + args.Message + ", Id: " + m_unitId);
                                m_interstitial.Destroy();
                                m_interstitial = null;
                            }

                            this.m_result = Result.False;
                        };

                instance.OnAdOpening += (object sender, EventArgs args) =>
                    {

                    };

                // On iPhone, closing asks LateUpdate to restore game sound. The used ad is
                // destroyed, and a new one is loaded only when caching is on.
                instance.OnAdClosed += (object sender, EventArgs args) =>
                    {
                        this.m_result = Result.True;

                        if (Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            m_manager.m_needCheckSound = true;
                            m_manager.m_requiredSoundMute = false;
                        }
                        if (this.m_interstitial != null)
                        {
                            LOG.Trace("OnAdClosed: Interstitial destroy!!");
                            m_interstitial.Destroy();
                            m_interstitial = null;
                        }
                        if (this.m_needCaching)
                        {
                            this.RequestInterstitialVideo();
                        }
                    };

                return instance;
            }

            public void RequestInterstitialVideo()
            {
                this.m_interstitial = CreateInstance();
                Log.Trace(m_unitName + " - Request intersititial video.");
                m_interstitial.LoadAd(m_requestDelegate());
            }

            /// <summary>
            /// Returns whether an ad object exists after the call.
            /// </summary>
            public bool Show()
            {
                if (this.m_interstitial != null)
                    this.m_interstitial.Show();
                else if (m_needCaching)
                    this.RequestInterstitialVideo();

                return (null != m_interstitial);
            }
        }

        #endregion

        /// <summary>
        /// Time of the last shown interstitial. Initialization also sets it, so the first
        /// interstitial without ignoreInterval waits two minutes after startup.
        /// </summary>
        DateTime m_latestInterstitial;
        /// <summary>
        /// The interstitial whose result LateUpdate is waiting for. While it is set, the rewarded
        /// video result is held back.
        /// </summary>
        Interstitial m_curInterstitial;

        public enum RewardBasedState
        {
            None,
            Open,
            Close
        }


        private Dictionary<string, Interstitial> m_interstitialAds = new Dictionary<string, Interstitial>();

        private GoogleMobileAds.Api.AdRequest GetInterstitialRequest()
        {
            GoogleMobileAds.Api.AdRequest.Builder Builder = new GoogleMobileAds.Api.AdRequest.Builder();
            this.AddTestDevices(ref Builder);

            return Builder.Build();
        }

        private void InitInterstitialUnit()
        {
            Log.Trace("Init interstitial units");

            this.m_latestInterstitial = DateTime.Now;

            // "Game" is the only registered type. GetInterstitial returns null for any other name,
            // and ShowInterstitial then reports failure.
            this.m_interstitialAds.Add("Game", new Interstitial(this, "Game", this.Unit.m_gameInterstitial, this.GetInterstitialRequest, true));
        }

        private Interstitial GetInterstitial(string type)
        {
            Interstitial ad = null;
            if (!this.m_interstitialAds.TryGetValue(type, out ad))
                return null;
            return ad;
        }

        void OnInterstitialFinish(bool result)
        {
            if (this.m_resultCallback != null)
            {
                this.m_resultCallback(result);
                this.m_resultCallback = null;
            }
        }

        /// <summary>
        /// Failure is reported after a 0.1 second delay rather than during the caller's own call.
        /// </summary>
        IEnumerator CallFailedResult()
        {
            // The callback is taken now, so a later request keeps its own and this one runs once.
            var callback = m_resultCallback;
            m_resultCallback = null;
            yield return new WaitForSeconds(0.1f);
            if (callback != null)
                callback(false);
        }

        /// <summary>
        /// For example, a call 90 seconds after the last interstitial is under two minutes, so it
        /// fails unless ignoreInterval is true. On success the result arrives later, through
        /// LateUpdate, once the ad closes.
        /// </summary>
        public void ShowInterstitial(string type, bool ignoreInterval, Action<bool> resultCallback = null)
        {
            this.m_resultCallback = resultCallback;

            if (this.IsNoAds || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                StartCoroutine(CallFailedResult());
                return;
            }

            TimeSpan intervalTime = DateTime.Now - this.m_latestInterstitial;
            if (ignoreInterval || intervalTime.TotalMinutes >= 2)
            {
                var ad = GetInterstitial(type);
                if (ad != null && ad.IsReady)
                {
                    m_curInterstitial = ad;
                    if (m_curInterstitial.Show())
                    {
                        Log.Trace("Show Interstitial: " + type);
                        m_latestInterstitial = DateTime.Now;

                        // On iPhone with sound on, the game's sound manager is unmuted as the ad
                        // is shown.
                        if (Application.platform == RuntimePlatform.IPhonePlayer && BBreaker.Options.SoundOn)
                            SystemBehaviour<SoundManager>.Instance.Mute(false);
                        return;
                    }
                }
            }
            StartCoroutine(CallFailedResult());
        }

        #endregion

        #region Reward Based Video

        GoogleMobileAds.Api.RewardBasedVideoAd m_rewardBasedVideo;

        /// <summary>
        /// Set by the SDK's reward event. OnRewardedAdsFinish reports it and then resets it.
        /// </summary>
        bool m_rewardResult;

        /// <summary>
        /// Prevents a second load request while one is pending. It is cleared when the load
        /// succeeds or fails.
        /// </summary>
        bool m_isRewardRequested;
        RewardBasedState m_rewardBasedState = RewardBasedState.None;

        GoogleMobileAds.Api.AdRequest GetRewardRequest()
        {
            GoogleMobileAds.Api.AdRequest.Builder Builder = new GoogleMobileAds.Api.AdRequest.Builder();
            this.AddTestDevices(ref Builder);

            return Builder.Build();
        }

        private void InitRewardBaseUnit()
        {
            Log.Trace("Init reward ads");
            // Get singleton reward based video ad reference.
            this.m_rewardBasedVideo = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;
            // The SDK's reward object is a single shared instance, so these handlers are added
            // once here.
            this.m_rewardBasedVideo.OnAdFailedToLoad += (object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args) =>
            {

                Log.Error("Reward Ad Failed: " + args.Message + ", Id: " + this.Unit.m_rewardedUnitId);

                this.m_rewardResult = false;
                this.m_isRewardRequested = false;
            };
            this.m_rewardBasedVideo.OnAdLoaded += (object sender, EventArgs args) =>
            {
                this.m_isRewardRequested = false;

            };

            this.m_rewardBasedVideo.OnAdRewarded += OnAdRewarded;
            this.m_rewardBasedVideo.OnAdClosed += OnRewardAdClosed;

            RequestRewardBasedVideo();
        }

        /// <summary>
        /// Polling while no ad is loaded and no request is pending starts a new load.
        /// </summary>
        public bool IsReadyToRewardAdvertising()
        {
            if (this.m_rewardBasedVideo.IsLoaded())
                return true;
            else if (!m_isRewardRequested)
                RequestRewardBasedVideo();
            return false;
        }

        private void RequestRewardBasedVideo()
        {
            Log.Trace("Request reward based video.");
            this.m_isRewardRequested = true;
            this.m_rewardBasedVideo.LoadAd(this.GetRewardRequest(), this.Unit.m_rewardedUnitId);
        }

        private void OnAdRewarded(object sender, EventArgs args)
        {
            LOG.Trace("RewardAds - Rewarded!!");
            this.m_rewardResult = true;
        }

        /// <summary>
        /// The close is only recorded here. LateUpdate reports it with the reward flag, and the
        /// next video starts loading right away.
        /// </summary>
        private void OnRewardAdClosed(object sender, EventArgs args)
        {
            LOG.Trace("RewardAds - Closed!!");
            this.m_rewardBasedState = RewardBasedState.Close;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                this.m_needCheckSound = true;
                this.m_requiredSoundMute = false;
            }
            this.RequestRewardBasedVideo();
        }

        private void OnRewardedAdsFinish(bool result)
        {
            Log.Trace("OnRewardedAdsFinish - result: " + result);


            this.m_rewardResult = false;
            m_rewardBasedState = RewardBasedState.None;

            if (this.m_resultCallback != null)
            {
                this.m_resultCallback(result);
                this.m_resultCallback = null;
            }
        }

        /// <summary>
        /// When no video is loaded, the state goes straight to Close, so the next LateUpdate
        /// reports false to the callback.
        /// </summary>
        public void ShowRewardAds(Action<bool> resultCallback)
        {
            Log.Trace("Show reward ads");
            this.m_rewardResult = false;

            this.m_resultCallback = resultCallback;
            if (this.m_rewardBasedVideo.IsLoaded())
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer && BBreaker.Options.SoundOn)
                    SystemBehaviour<SoundManager>.Instance.Mute(false);

                m_rewardBasedState = RewardBasedState.Open;
                this.m_rewardBasedVideo.Show();
            }
            else
            {
                this.m_rewardResult = false;
                m_rewardBasedState = RewardBasedState.Close;
            }
        }

        #endregion

        /// <summary>
        /// Runs each frame after Update and passes finished ad results to the stored callback. A
        /// pending interstitial is handled before the rewarded video, which waits until no
        /// interstitial is pending.
        /// </summary>
        private void LateUpdate()
        {
            if (m_curInterstitial != null)
            {
                // The result is reported once the ad has closed or failed.
                if (Result.None != m_curInterstitial.m_result)
                {
                    OnInterstitialFinish(Result.True == m_curInterstitial.m_result);
                    // Clearing the result and the current ad makes sure each interstitial result
                    // is reported only once.
                    m_curInterstitial.m_result = Result.None;
                    m_curInterstitial = null;
                }
            }
            else
            {
                if (this.m_rewardBasedState == RewardBasedState.Close)
                {
                    OnRewardedAdsFinish(m_rewardResult);
                }
            }

            // Sound is changed only when the game's sound option is on. Both close handlers leave
            // the mute request false, so this unmutes, and the flag is cleared in every case.
            if (m_needCheckSound)
            {
                if (BBreaker.Options.SoundOn)
                {
                    if (m_requiredSoundMute)
                        SystemBehaviour<SoundManager>.Instance.Mute(true);
                    else
                        SystemBehaviour<SoundManager>.Instance.Mute(false);
                }
                m_needCheckSound = false;
            }
        }
    }
}
