/*
 * Runs the intro screen. On opening it checks Firebase Remote Config for a newer published
 * version, and for EU or KR locales it shows a terms popup until that popup has been closed once.
 * The update button's resting position is taken in Awake, so VerifyVersion can park it 200 units
 * to the right and slide it back when an update exists. Tapping start fades the start button and
 * broadcasts GameStart after a short delay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DORRATO;
using DORRATO.Generic;
using DORRATO.UI;
using DORRATO.UI.Helper;
using DORRATO.Extension;
using DG.Tweening;
using NorlaZa.AlviRix.PBrick;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.RemoteConfig;

namespace BBreaker
{
    /// <summary>
    /// UIIntro
    /// </summary>
    public class UIIntro : DORRATO.UI.UILayer
    {
        public UnityEngine.UI.Button m_startButton;
        public UnityEngine.UI.Button m_updateButton;

        private Vector3 m_updateButtonPosition;

        protected override void Awake()
        {
            base.Awake();
            // Captured once before any offset is applied; VerifyVersion moves the button relative
            // to this position on every open.
            m_updateButtonPosition = m_updateButton.transform.localPosition;
        }

        private void CheckTermsAndPrivacy()
        {
            Log.Trace("ISO Country - " + Configure.UserLocaleCountryCode);

            bool isAgreed = Options.TermsAndPrivacyAgreed;
            if (!isAgreed)
            {
                string popupName = null;

                if (Configure.IsLocaleInEU)
                    popupName = "EUStipulation";
                else if (Configure.IsLocaleInKR)
                    popupName = "KRStipulation";

                if (!string.IsNullOrEmpty(popupName))
                {
                    var layer = UIManager.Instance.Open(popupName);
                    // Closing the popup in any way counts as agreement. Users outside these
                    // regions never see a popup, and their agreement stays unset.
                    layer.OnClosedCallback = () => { Options.TermsAndPrivacyAgreed = true; };
                }
            }
        }

        private void VerifyVersion()
        {
            // Disabled and offset by default, so any early return below leaves no update offered.
            m_updateButton.interactable = false;
            Vector3 position = m_updateButtonPosition;
            m_updateButton.transform.localPosition = position + new Vector3(200, 0, 0);

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Log.Trace("Networkd not reachable.");
                return;
            }

            if (AnalyticsManagecr.Instance.IsInitialized == false)
            {
                Log.Trace("AnalyticsManagecr not initialized.");
                return;
            }

            Log.Trace("Version: " + Application.version);
            string latestVersion;

            // This reads the last activated values, so a fetch started below can only change what
            // later calls see.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                latestVersion = FirebaseRemoteConfig.GetValue("version_ios").StringValue;
            else
                latestVersion = FirebaseRemoteConfig.GetValue("version_android").StringValue;

            // Compared as version numbers, so "1.10" is newer than "1.9". A missing or malformed
            // remote value shows no update.
            Version latest;
            if (Version.TryParse(latestVersion, out latest) && new Version(Application.version) < latest)
            {
                m_updateButton.interactable = true;
                m_updateButton.transform.DOLocalMoveX(position.x, 0.50f)
                    .SetEase(Ease.OutBack);

                Log.Info("Update available: " + latestVersion);
            }

            // 원격 설정을 가져오기 위해 3시간 마다 요청 한다.
            FirebaseRemoteConfig.FetchAsync(TimeSpan.FromHours(3)).ContinueWith((Task task) => {
                if (FirebaseRemoteConfig.Info.LastFetchStatus == LastFetchStatus.Success)
                    FirebaseRemoteConfig.ActivateFetched();
                });
        }

        protected override void OnOpen()
        {
            base.OnOpen();

            VerifyVersion();
            CheckTermsAndPrivacy();
        }

        public virtual void OnSetting()
        {
            UIManager.Instance.Open("Setting");
        }

        IEnumerator DelayedStart()
        {
            m_startButton.GetComponent<Image>().DOFade(0.0f, 1.0f);
            m_startButton.transform.DOScale(1.5f, 1.0f);

            // GameStart goes out 0.35 s in, while the one-second fade and scale are still running.
            yield return new WaitForSeconds(0.35f);

            EventMessenger.Broadcast(Message.GameStart, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        public void OnStart()
        {
            // Disabled first so that repeated taps cannot start the coroutine twice.
            m_startButton.SetInteractable(false);
            StartCoroutine(DelayedStart());
        }

        public void OnUpdate()
        {
            // Passes Configure's OpenUpdatePage as the message box callback, alongside the cancel
            // and update labels.
            UIManager.MessageBox("noti", "new_version_available"
                , null
                , "cancel", SystemBehaviour<Configure>.Instance.OpenUpdatePage, "update"
               );
        }
    }
}
