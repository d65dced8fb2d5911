/*
 * Pause menu. It freezes the game by setting the time scale to zero, shows a middle banner for
 * players without ad removal, and edits the sound and vibration options. The previous time scale
 * is stored on open and restored on close, followed by a Resume broadcast. Home and retry each ask
 * for confirmation, then show an interstitial before leaving or replaying.
 */
using UnityEngine;
using UnityEngine.UI;
using DORRATO;
using DORRATO.Generic;
using DORRATO.UI;
using BBreaker;
using DORRATO.Table;

namespace BBreaker
{
    public class UIPause : UILayer
    {
        public Toggle m_soundToggle;
        public Toggle m_vibrationToggle;

        public Button m_retryButton;

        float m_befTimeScale;

        protected override void OnOpen() {
            base.OnOpen();

            if (m_soundToggle) m_soundToggle.isOn = Options.SoundOn;
            if (m_vibrationToggle) m_vibrationToggle.isOn = Options.Vibration;

            bool enableRetry = true;
            // When Arguments[0] is given it enables or disables retry; without it, retry stays
            // enabled.
            if (0 < Arguments.Length) {
                enableRetry = System.Convert.ToBoolean(Arguments[0]);
            }
            m_retryButton.interactable = enableRetry;

            if (false == PlayerManager.IsNoAds) {
                SystemBehaviour<ADManager>.Instance.ShowMiddleBanner();
            }

            m_befTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
        }

        public override void Close() {
            // The banner is hidden on every close, whether or not it was shown.
            SystemBehaviour<ADManager>.Instance.HideMiddleBanner();
            base.Close();
        }

        protected override void OnClose() {            
            Time.timeScale = m_befTimeScale;
            EventMessenger.Broadcast(Message.Resume, MessengerMode.DONT_REQUIRE_LISTENER);
            base.OnClose();
        }

        public void OnSoundToggle(bool isOn) {
            Options.SoundOn = isOn;
            // Broadcast without requiring a listener, so changing the option with no subscriber
            // does not fail.
            EventMessenger.Broadcast(Message.OptionChanged, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        public void OnVibrationToggle(bool isOn) {
            Options.Vibration = isOn;
            EventMessenger.Broadcast(Message.OptionChanged, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        public void OnHowToPlay() {
            SingletonBehaviour<DORRATO.UI.UIManager>.Instance.Open("HowToPlay");
        }

        public void OnHome() {
            UIManager.MessageBox("noti", "move_to_home_guide", null, "no", () => {
                // Forces the restored time scale to 1, so the lobby does not inherit a scale that
                // was set before pausing.
                m_befTimeScale = 1.0f;

                Close();

                SystemBehaviour<ADManager>.Instance.ShowInterstitial("Game", false, (r) => {
                    SingletonBehaviour<SubsceneManager>.Instance.Activate("Lobby", 0.5f);
                });
            }, "yes");
        }

        public void OnRetry() {
            UIManager.MessageBox("noti", "retry_current_level", null, "no", () => {
                // Closing first restores the time scale and broadcasts Resume, before the
                // interstitial and the replay broadcast.
                Close();

                SystemBehaviour<ADManager>.Instance.ShowInterstitial("Game", false, (r) => {
                    EventMessenger.Broadcast(Message.ReplayLevel, MessengerMode.DONT_REQUIRE_LISTENER);
                });
            }, "yes");
        }
    }
}
