/*
 * Base result screen for the end of a level. OnOpen reads the mode, clear flag, level and optional
 * score from Arguments, hides the effect and sub-info groups, and shows a middle banner ad. A
 * subclass runs ShowSubGroups to reveal those groups, and that is what unlocks the buttons through
 * m_closeByBackkey. Retry, Home and Next store m_closeType and call Close, which may first show a
 * review prompt. OnClose may then show an interstitial before OnPostProcess acts on m_closeType
 * and finishes closing. m_advertising links these steps so the interstitial is skipped once a
 * review prompt or reward ad has been shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DORRATO.UI;
using DORRATO.Generic;
using DG.Tweening;
using DORRATO.Table;
using DORRATO.UI.Helper;
using System.Collections.Generic;
using DORRATO;
using BBreaker.Data;

namespace BBreaker
{
	public abstract class UIResult : UILayer
	{
		protected enum CloseType
		{
			Retry,
			Home,
			Next
		}

		protected string Mode { get; set; }
		protected int CurrentLevel { get; set; }
		protected bool IsClear { get; set; }
		protected int Score { get; private set; }

		[Header("Common")]
		public Text m_gamePointsText;
		public Text m_stageText;
		public Text m_resultText;
		public Image m_backFx;
		public Button m_noAdButton;
		public CanvasGroup m_subInfoCanvas;

		/// <summary>
		/// Set when a review prompt or reward ad was shown for this result, so OnClose skips the
		/// interstitial. Each OnOpen resets it.
		/// </summary>
		protected bool m_advertising = false;
		/// <summary>
		/// Written by OnRetry, OnHome or OnNext and read by OnPostProcess; Home is the default.
		/// </summary>
		protected CloseType m_closeType = CloseType.Home;

		[Header("Rewrad Advertising")]
		public Button m_advertisingButton;
		public GameObject m_advertisingIndicator;
		public Text m_advertisingRewardText;

		/// <summary>
		/// The points text follows UpdateAssets broadcasts only while the object is enabled.
		/// </summary>
		private void OnEnable()
		{
			EventMessenger.AddListener(Message.UpdateAssets, UpdateAssets);
		}
		private void OnDisable()
		{
			EventMessenger.RemoveListener(Message.UpdateAssets, UpdateAssets);
		}

		protected void UpdateAssets()
		{
			if(m_gamePointsText)	m_gamePointsText.text = string.Format("{0:n0}", PlayerManager.GamePoints);
		}

		protected virtual void UpdateStageInfo()
		{
            if (m_stageText)
            {
                m_stageText.text = TextTable.FormattedLocalize("stage_formated", CurrentLevel);
            }
		}

		protected override void OnOpen()
		{
			base.OnOpen();
			m_advertising	= false;
			// Buttons stay locked until ShowSubGroups finishes its fades.
			m_closeByBackkey = false;
			UpdateAssets();

			// Expected arguments are the mode string, the clear flag, the level number and,
			// optionally, the score at index 3. Without a fourth argument Score keeps its previous
			// value.
			Mode		= Arguments[0] as string;
			IsClear	= System.Convert.ToBoolean(Arguments[1]);
			CurrentLevel	= System.Convert.ToInt32(Arguments[2]);
			if (3 < Arguments.Length)
			{
				Score = System.Convert.ToInt32(Arguments[3]);
			}

			if (m_backFx) m_backFx.gameObject.SetActive(false);
			if (m_resultText) m_resultText.gameObject.SetActive(false);
			if (m_subInfoCanvas) m_subInfoCanvas.alpha = 0f;

			PrepareRewardAdvertising();
			UpdateStageInfo();
			UpdateNoAds();

			SystemBehaviour<ADManager>.Instance.ShowMiddleBanner();
		}

		/// <summary>
		/// After the given delay, scales and fades in the back effect and fades in the sub-info
		/// canvas. It then waits out the 0.5 s tweens before unlocking the buttons.
		/// </summary>
		protected IEnumerator ShowSubGroups(float delay)
		{
			yield return new WaitForSeconds(delay);

			if (m_backFx)
			{
				m_backFx.gameObject.SetActive(true);
				m_backFx.transform.localScale = Vector3.zero;
				m_backFx.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
				m_backFx.color = new Color(1f, 1f, 1f, 0f);
				m_backFx.DOFade(1f, 0.5f);
			}
			if (m_subInfoCanvas)	m_subInfoCanvas.DOFade(1f, 0.5f);

			yield return new WaitForSeconds(0.5f);

			m_closeByBackkey = true;
		}

		/// <summary>
		/// Last step of the close chain, run directly or from the interstitial callback. It replays
		/// the level, goes back to Lobby, or fades into the next level, then finishes through the
		/// base OnClose.
		/// </summary>
		private void OnPostProcess()
		{
            switch (m_closeType)
            {
                case CloseType.Retry:
                    EventMessenger.Broadcast(Message.ReplayLevel);
                    break;
                case CloseType.Home:
                    SingletonBehaviour<SubsceneManager>.Instance.Activate("Lobby", 0.5f);
                    break;
                case CloseType.Next:
                    DORRATO.Generic.SingletonBehaviour<UIManager>.Instance.FadeCall(() =>
                    {
                        EventMessenger.Broadcast(Message.NextLevel);
                    }, 0.5f);
                    break;
            }

			base.OnClose();
		}

		private IEnumerator OpenReviewPage()
		{
			SystemBehaviour<Configure>.Instance.OpenAssessmentPage();
			yield return new WaitForSeconds(0.5f);
            base.Close();
		}

		public override void Close()
		{
			// Repeated taps while already closing are ignored, so prompts don't stack.
			if (IsClosing) return;

			SystemBehaviour<ADManager>.Instance.HideMiddleBanner();

			// The review prompt needs a cleared level at or past ASSESMENT_LEVEL, a network
			// connection, no earlier prompt, and a Mode equal to the lowercased Stage name. The
			// flag is saved before asking, so the prompt appears once.
			if(IsClear && !PlayerManager.IsAssessmentComplete && Application.internetReachability != NetworkReachability.NotReachable && Configure.ASSESMENT_LEVEL <= CurrentLevel)
			{
				if(NorlaZa.AlviRix.PBrick.LevelData.Mode.Stage.ToString().ToLower() == Mode)
				{
					m_advertising = true;
					PlayerManager.IsAssessmentComplete = true;
					PlayerManager.Save();

					// Both answers end in base.Close; "yes" opens the review page first and closes
					// 0.5 s later.
					DORRATO.UI.UIManager.MessageBox("noti", "review_guide", ()=>{
						base.Close();
					}, "no", ()=>{
						StartCoroutine(OpenReviewPage());
					}, "yes");
					return;
				}
			}

            base.Close();
		}
        protected override void OnClose()
        {
            // The interstitial plays only when no review prompt or reward ad was shown and the
            // last level is past MIN_INTERSTITIAL_ADS_STAGE. Post-processing waits for the ad
            // callback whatever its result.
            if (!m_advertising && Configure.MIN_INTERSTITIAL_ADS_STAGE < PlayerManager.GetLastLevel())
            {
                SystemBehaviour<ADManager>.Instance.ShowInterstitial("Game", false, (result) =>
                {
                    OnPostProcess();
                });
                return;
            }

			OnPostProcess();
        }

		public virtual void OnRetry()
		{
			// Every action button uses this guard: nothing happens while closing or before the sub
			// groups are shown.
			if (IsClosing || !m_closeByBackkey) return;
            m_closeType = CloseType.Retry;

			Close();
		}

		public virtual void OnHome()
		{
			if (IsClosing || !m_closeByBackkey) return;
            m_closeType = CloseType.Home;

			Close();
		}

		public virtual void OnNext()
		{
			if (IsClosing || !m_closeByBackkey) return;
            m_closeType = CloseType.Next;
			
			Close();
		}

		private void PrepareRewardAdvertising()
		{
			var isReady = SystemBehaviour<ADManager>.Instance.IsReadyToRewardAdvertising();
			if (m_advertisingRewardText)
			{
				var reward = SystemBehaviour<Configure>.Instance.GetAdvertisingReward();
				m_advertisingRewardText.text = string.Format("x {0:n0}", reward.m_count);
			}

			EnableRewardAdvertising(isReady);
		}

		private void EnableRewardAdvertising(bool isReady)
		{
			m_advertisingIndicator.SetActive(isReady);
		}

		public void OnAdvertising()
		{
			if (IsClosing || !m_closeByBackkey) return;

			// The indicator is hidden before the readiness check, so it stays hidden when the ad
			// isn't ready.
			EnableRewardAdvertising(false);

			if(!SystemBehaviour<ADManager>.Instance.IsReadyToRewardAdvertising())
			{
                UIManager.Instance.Open<UINoti>("Noti", "ad_not_ready");
				return;
			}

			SystemBehaviour<ADManager>.Instance.HideMiddleBanner();
			// Stores whether the reward ad was shown, which later suppresses the interstitial on
			// close.
			m_advertising = MainScene.Instance.ShowCommonRewardAdvertising(result => 
			{
				UpdateAssets();
			});
		}

		public void OnShare()
		{
			// Buttons are locked during sharing and unlocked only in the share callback.
			m_closeByBackkey = false;
            MainScene.Instance.ShareScreen(() =>
			{
				m_closeByBackkey = true;
			});
		}

		private void UpdateNoAds()
		{
			if (m_noAdButton)
			{
				m_noAdButton.gameObject.SetActive(!PlayerManager.IsNoAds);
			}
		}

		public void OnPurchasNoAds()
		{
			if (IsClosing || !m_closeByBackkey) return;

			SystemBehaviour<ADManager>.Instance.HideMiddleBanner();
			MainScene.Instance.PurchaseNoAds(result=>
			{
				UpdateNoAds();
			});
		}

		public void OnShop()
		{
			if (IsClosing || !m_closeByBackkey) return;

			SystemBehaviour<ADManager>.Instance.HideMiddleBanner();
			// Points and the no-ads button are refreshed after the Shop closes, since a purchase
			// may change them.
			UIManager.Instance.Open("Shop").OnClosedCallback = () =>
			{
    			UpdateAssets();
				UpdateNoAds();
			};
		}

		public void OnInventory()
		{
			if (IsClosing || !m_closeByBackkey) return;

			SystemBehaviour<ADManager>.Instance.HideMiddleBanner();
			UIManager.Instance.Open("Inventory").OnClosedCallback = () =>
			{
    			UpdateAssets();
				UpdateNoAds();
			};
		}
	}
}
