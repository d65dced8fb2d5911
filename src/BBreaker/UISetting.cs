/*
 * Settings panel. OnOpen copies the stored sound, vibration and notification options into the
 * toggles and shows either sign-in or sign-out to match the social login state. Toggle handlers
 * write each option back and broadcast OptionChanged. Other buttons open pages or layers. The
 * consent flow clears the terms agreement and shows the EU guide again.
 */
using UnityEngine;
using UnityEngine.UI;
using DORRATO.UI;
using DORRATO.Generic;
using DORRATO;

namespace BBreaker
{
	public class UISetting : UILayer
	{
		public Toggle m_soundToggle;
		public Toggle m_vibrationToggle;
		public Toggle m_pushToggle;
		public GameObject m_signGroup;
		public Button m_signInButton;
		public Button m_signOutButton;
		public Text m_versionText;
		public Button m_withDrawButton;
		
		/// <summary>
		/// Ignores toggle callbacks fired while OnOpen sets isOn during the first open, so stored
		/// options are not rewritten or rebroadcast.
		/// </summary>
		private bool m_initialized = false;

		protected override void Awake()
		{
			base.Awake();

			// The sign-in group is hidden on iPhone and shown on every other platform.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				m_signGroup.SetActive(false);
			}
			else
			{
				m_signGroup.SetActive(true);
			}
		}

		private void UpdateSignInOutState()
		{
			if (m_signInButton || m_signOutButton)
			{
				if (Social.localUser.authenticated)
				{
					if (m_signInButton)		m_signInButton.gameObject.SetActive(false);
					if (m_signOutButton)	m_signOutButton.gameObject.SetActive(true);
				}
				else
				{
					if (m_signInButton)		m_signInButton.gameObject.SetActive(true);
					if (m_signOutButton)	m_signOutButton.gameObject.SetActive(false);
				}
			}
		}


		protected override void OnOpen()
		{
			base.OnOpen();
            if (m_soundToggle)	m_soundToggle.isOn		= Options.SoundOn;
            if (m_vibrationToggle)	m_vibrationToggle.isOn	= Options.Vibration;
            if (m_pushToggle)	m_pushToggle.isOn		= Options.AllowNotification;
            UpdateSignInOutState();

			if (m_withDrawButton)
			{
				// Consent withdrawal is offered only for EU locales.
				m_withDrawButton.gameObject.SetActive(Configure.IsLocaleInEU);
			}

			m_initialized = true;
		}

		protected virtual void OnApplyOption()
		{
			EventMessenger.Broadcast(Message.OptionChanged);
		}

        public void OnSoundToggle(bool isOn)
        {
			if(!m_initialized) return;
			
            Options.SoundOn	= isOn;
			OnApplyOption();
        }

		public void OnVibrationToggle(bool isOn)
		{
			if(!m_initialized) return;
			
			Options.Vibration = isOn;
			OnApplyOption();
		}

        public void OnPushToggle(bool isOn)
        {
			if(!m_initialized) return;
			
			Options.AllowNotification = isOn;
			// Switches the notification manager as well as the stored option.
			SystemBehaviour<NotificationManager>.Instance.IsEnable = isOn;
			OnApplyOption();
        }

		public void OnHowToPlay()
		{
			UIManager.Instance.Open("HowToPlay");
			Close();
		}

		public void OnFanPage()
		{
			SystemBehaviour<Configure>.Instance.OpenFanPage();
		}

		public void OnReview()
		{	
			SystemBehaviour<Configure>.Instance.OpenAssessmentPage();
		}

        public void OnMoreGames()
        {
        }

        public void OnSignIn()
        {
			if(Social.localUser.authenticated) return;

			// The progress overlay stays until the sign-in callback, which also refreshes the
			// buttons.
			UIManager.Instance.ShowProgress(true);
			MainScene.Instance.SignIn(result =>
			{
				UIManager.Instance.ShowProgress(false);
				UpdateSignInOutState();
			});
	}

		public void OnSignOut()
		{
			if(!Social.localUser.authenticated) return;

			MainScene.Instance.SignOut();
			UpdateSignInOutState();
		}

		public void OnSupporters()
		{
			UIManager.Instance.Open("Supporter");
		}

		public void OnPrivacyPolicy()
		{
			SystemBehaviour<Configure>.Instance.OpenPrivacyPolocyPage();
		}

		private void OpenGDPRGuide()
		{
			if (!Configure.IsLocaleInEU) return;

			UIManager.Instance.Open("EUStipulation").OnClosedCallback = () =>
			{
				Options.TermsAndPrivacyAgreed = true;
			};
		}

		public void OnWithdrawConsent()
		{
			// Withdrawing clears the agreement and reopens the EU guide; closing that guide sets
			// the agreement back to true.
			UIManager.Instance.Open<UIWithdrawConsent>("WithdrawConsent").OnWithdrawCallback = () =>
			{
				Options.TermsAndPrivacyAgreed = false;

				OpenGDPRGuide();
			};
		}
	}
}
