/*
 * Controls the main scene and is reachable through the static Instance set in Awake. Start
 * initializes player data, levels, subscenes, the banner and the fade in a fixed order. It then
 * signs in to Play Games if auto sign-in is on, starts Facebook, loads saved player data, syncs
 * the no-ads state and opens the intro subscene. Other code uses it as a hub for screen sharing,
 * the no-ads purchase, achievements, leaderboards and rewarded ads. IAP events re-run the no-ads
 * check.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using DG.Tweening;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Facebook.Unity;

namespace BBreaker
{
	public class MainScene : DORRATO.Scene
	{
		public static MainScene Instance {get; private set;} // 객체를 찾기 편하기 위한 성능을 깍아먹는 음악스러운 사탕발림. Editor 스크립트가 많아진다면 제거 대상.
		public BrickPlayBoard m_playBoard;
		public SubsceneManager m_subsceneManager;
		public bool m_processedFacebook;
		public GameObject m_devIndicator;
		private Dictionary<string, Achievement> m_achievementsDict;
		private System.Action<bool> m_noAdsPurchaseCallback;

		void Awake()
		{
			Instance = this;
			m_playBoard.gameObject.SetActive(false);
		}

		public int GetSDKLevel()
		{
			// Reads Android's Build.VERSION.SDK_INT through JNI, and the using block disposes the
			// Java class reference. This works only where Android Java classes exist.
			using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
			{
				return version.GetStatic<int>("SDK_INT");
			}
		}

		// Use this for initialization
		protected override void Start()
		{
			base.Start();

			// Must be before processing order.
			m_devIndicator.SetActive(Configure.Instance.m_isDebugMode);

			// Both IAP events re-run VerifyNoAds. OnDestroy removes them.
			EventMessenger.AddListener(Message.InitializedIAP, VerifyNoAds);
			EventMessenger.AddListener(Message.InAppPurchased, VerifyNoAds);

			// Initialze global manager. // no deps.
			PlayerManager.Initialize();
			NorlaZa.AlviRix.PBrick.Level.Initialize();

			// Setup and init subscene manager. // deps by none.
			if (!m_subsceneManager)
			{
				// Falls back to a child SubsceneManager when none is assigned.
				m_subsceneManager = GetComponentInChildren<SubsceneManager>();
			}
			m_subsceneManager.Initialize();

			// level manager.
			LevelManager.Instance.Initialize();
			DORRATO.ADManager.Instance.EnableBanner(DORRATO.UI.UIManager.Instance.IsAvailableTopBanner);

			// Tweak
			DORRATO.UI.UIManager.Instance.FadeSet(1f);
			DORRATO.UI.UIManager.Instance.FadeIn(1f, null);

			ActivateFirstSubscene();
		}

		protected override void OnDestroy()
		{
			EventMessenger.RemoveListener(Message.InAppPurchased, VerifyNoAds);
			EventMessenger.RemoveListener(Message.InitializedIAP, VerifyNoAds);
			base.OnDestroy();
		}

		private void ActivateFirstSubscene()
		{
			InitSocialPlatform();
			InitFacebook();

			// 최상위에서 Load만 해주도록 한다. Save는 변경 시 PlayerPrefs에 write 하도록 수정.
			PlayerManager.Load();

			// Called after Load, because VerifyNoAds does nothing while PlayerManager.IsValid is
			// false.
			VerifyNoAds();
			SubsceneManager.Instance.Activate("intro", 0f);
		}

		private void ActivateFacebookApp()
		{
            FB.ActivateApp();

            if (Application.isMobilePlatform)
			{
                FB.Mobile.FetchDeferredAppLinkData(null);
			}
			// This flag lets OnApplicationPause re-activate Facebook on resume, but only after the
			// first activation.
			m_processedFacebook = true;
		}

		private void InitFacebook()
		{
			if (!FB.IsInitialized)
			{
				FB.Init(()=>
				{
					DORRATO.Log.Trace("FB Initialized.");
					ActivateFacebookApp();
				});
			}
			else
			{
				ActivateFacebookApp();
			}
		}

		private void OnApplicationPause(bool pause)
		{
			// Resume from SNS.
			if (!pause)
			{
				if (m_processedFacebook)
				{
					if (FB.IsInitialized)
					{
						FB.ActivateApp();
					}
					else
					{
						// If Facebook is not initialized, Init runs again and activates in its
						// callback.
						FB.Init(ActivateFacebookApp);
					}
				}
			}
		}

		private IEnumerator Share(System.Action callback)
		{
			// Waits for the end of the frame so that the capture holds the fully rendered frame.
			yield return new WaitForEndOfFrame();

			// Capture the screen
			string imageName = "result_share.png";
			string shareSubject = DORRATO.Table.TextTable.Localize("share_subject");
			string shareText = DORRATO.Table.TextTable.Localize("share_text");
			shareText += "\n[Android: " + Configure.Instance.m_androidMarketUrl + "]";
			shareText += "\n[iOS: " + Configure.Instance.m_iosMarketUrl + "]";

			// A relative name is written under persistentDataPath on mobile, which is where the
			// path below looks. The file appears later, hence the extra frame and the half-second
			// wait.
			ScreenCapture.CaptureScreenshot(imageName);

			// Capturing screen shot is not imediatley processed.
			yield return new WaitForEndOfFrame();

			// Check prepared.
			DORRATO.UI.UIManager.Instance.ShowProgress();
			yield return new WaitForSeconds(0.5f);

			string imagePathName = Path.Combine(Application.persistentDataPath, imageName);
			if (File.Exists(imagePathName))
			{
				// Setup social networking.
				NativeShare share = new NativeShare();
				share.SetTitle(Application.productName);
				share.SetSubject(shareSubject);
				share.SetText(shareText);
				share.AddFile(imagePathName);
				share.Share();
			}
			else
			{
				DORRATO.Log.Trace("File does not exist at path: " + imagePathName);
			}
			// The callback runs and the spinner hides whether or not the file was found. The share
			// itself is not awaited.
			yield return new WaitForEndOfFrame();

			// Resume.
			if (callback != null)
			{
				callback();
			}
			DORRATO.UI.UIManager.Instance.ShowProgress(false);
		}

		public void ShareScreen(System.Action callback = null)
		{
			StartCoroutine(Share(callback));
		}

		public void VerifyNoAds()
		{
			// IAP events that fire before player data is valid are ignored here.
			if (!PlayerManager.IsValid)
			{
				return;
			}

			DORRATO.Log.Trace("Verify No Ads.");
			// When the store is ready, its ownership record overrides the stored flag in both
			// directions and UpdateNoAds is broadcast. Otherwise the stored flag alone sets the ad
			// mode, with no broadcast.
			if (IAPManager.Instance.IsInitialized)
			{
				Data.Product p = DORRATO.Table.TableManager.Instance.GetInstance<Data.ProductTable>().Find<Data.Product>(Configure.Instance.m_noAdProductId);
				if (IAPManager.Instance.HasNonConsumable(p))
				{
					DORRATO.Log.Trace("Purchased.");
					if (!PlayerManager.IsNoAds)
					{
						PlayerManager.IsNoAds = true;
					}

					DORRATO.ADManager.Instance.SetNoAdsMode(true);
					EventMessenger.Broadcast(Message.UpdateNoAds);
				}
				else
				{
					DORRATO.Log.Trace("No Purchased.");
					if (PlayerManager.IsNoAds)
					{
						PlayerManager.IsNoAds = false;
					}
					DORRATO.ADManager.Instance.SetNoAdsMode(false);
					EventMessenger.Broadcast(Message.UpdateNoAds);
				}
			}
			else
			{
				DORRATO.Log.Trace("IAPManager not initialzied. Check with stored value.");
				DORRATO.ADManager.Instance.SetNoAdsMode(PlayerManager.IsNoAds);
			}
		}

		private void OnPurchsedNoAds(Data.Product product, bool result)
		{
			DORRATO.UI.UIManager.Instance.ShowProgress(false);
			if (result)
			{
				// No-ads is granted only when the purchase succeeded and the store also reports
				// ownership. The stored callback is called once and then cleared either way.
				if(IAPManager.Instance.HasNonConsumable(product))
				{
					PlayerManager.IsNoAds = true;
					DORRATO.ADManager.Instance.SetNoAdsMode(true);
					EventMessenger.Broadcast(Message.UpdateNoAds);
				}
			}

			if (m_noAdsPurchaseCallback != null)
			{
				m_noAdsPurchaseCallback(result);
				m_noAdsPurchaseCallback = null;
			}
		}

		public bool PurchaseNoAds(System.Action<bool> callback)
		{
			// Returns false when ads are already off, when the store is not ready (after showing a
			// message) or when the product is missing from the table; otherwise it returns true.
			if(PlayerManager.IsNoAds)
			{
				return false;
			}

			if(! IAPManager.Instance.IsInitialized)
			{
				DORRATO.UI.UIManager.MessageBox("noti", "no_internet_connection");
				return false;
			}

			Data.Product input = DORRATO.Table.TableManager.Instance.GetInstance<Data.ProductTable>().Find<Data.Product>(Configure.Instance.m_noAdProductId);

			if (input != null)
			{
				// Stored so that OnPurchsedNoAds can report the result. The spinner shows only
				// when DoPurchase accepts the request.
				m_noAdsPurchaseCallback = callback;
				if (IAPManager.Instance.DoPurchase(input, OnPurchsedNoAds))
				{
					DORRATO.UI.UIManager.Instance.ShowProgress(true);
				}
				return true;
			}
			return false;
		}

		// ****************************************************************
		// 구글 플레이 게임 인증

		private IEnumerator SignInDelayedCallback(System.Action<bool> resultCallback)
		{
			// Even when already signed in, the result arrives at the end of the frame, so callers
			// always receive it asynchronously.
			yield return new WaitForEndOfFrame();
			resultCallback(true);
		}

		public void SignIn(System.Action<bool> resultCallback)
		{
			if (Social.localUser.authenticated)
			{
				StartCoroutine(SignInDelayedCallback(resultCallback));
			}
			else
			{
				Social.localUser.Authenticate(isSuccess =>
				{
					((PlayGamesPlatform)Social.Active).SetGravityForPopups(Gravity.BOTTOM);
					// The outcome becomes the auto sign-in flag, so a failed sign-in stops
					// automatic attempts on later launches. The cast above requires Play Games to
					// be the active social platform.
					Options.AudoSignIn = isSuccess;
					resultCallback(isSuccess);
				});
			}
		}
		
		public void SignOut()
		{
			// Clears auto sign-in even when no user is signed in.
			Options.AudoSignIn = false;
			if (Social.localUser.authenticated)
			{
				PlayGamesPlatform.Instance.SignOut();
			}
		}

		private void InitSocialPlatform()
		{
			if (Options.AudoSignIn)
			{
				// Achievements are requested whether or not sign-in succeeded, and the result also
				// rewrites the auto sign-in flag.
				SignIn(result =>
				{
					// Load achievements.
					Social.LoadAchievements(OnLoadAchievements);
					DORRATO.Log.Trace("Authenticate - " + (result ? "Success" : "Failed"));
					Options.AudoSignIn = result;
				});
			}
		}

		private void OnLoadAchievements(IAchievement[] achievements)
		{
			DORRATO.Log.Trace("Load achievements.");
			if (m_achievementsDict == null)
			{
				// Built once from the configured list, and Dictionary.Add throws on a duplicate
				// Id. Server entries whose id is not configured are skipped below.
				m_achievementsDict = new Dictionary<string, Achievement>();
				// Make dictionary for refer.
				for (int i = 0; i < Configure.Instance.m_achievements.Length; i++)
				{
					m_achievementsDict.Add(Configure.Instance.m_achievements[i].Id, Configure.Instance.m_achievements[i]);
				}
			}

			if (achievements != null)
			{
				for (int i = 0; i < achievements.Length; i++)
				{
					DORRATO.Log.Trace("Achievement - ID: " + achievements[i].id + ", Completed: " + achievements[i].completed);

					Achievement achievement = null;
					if (m_achievementsDict.TryGetValue(achievements[i].id, out achievement))
					{
						achievement.IsCompleted = achievements[i].completed;
					}
				}
			}
		}

		public void UpdateStarAchievement(int stars)
		{
			// Only iPhone and Android builds report.
			if ((Application.platform != RuntimePlatform.IPhonePlayer) &&
				(Application.platform != RuntimePlatform.Android))
			{
				return;
			}

			DORRATO.Log.Trace("Update stars - " + stars);
			if (!Social.localUser.authenticated || (m_achievementsDict == null))
			{
				DORRATO.Log.Trace("Not initialized achievements system.");
				return;
			}

			// Find target.
			Achievement target = null;
			// The target is the first uncompleted entry in the dictionary's enumeration, so at
			// most one achievement unlocks per call.
			foreach (var pair in m_achievementsDict)
			{
				if (!pair.Value.IsCompleted)
				{
					target = pair.Value;
					break;
				}
			}

			// With a goal of 30, 29 stars returns here. 30 stars reports 100 percent and marks the
			// target complete locally, so the next call targets another.
			if ((target == null) || (stars < target.m_goalPoint))
			{
				return;
			}

			DORRATO.Log.Trace("Update stars - id: " + target.Id);

			// Achievements with increment.
			if ((Application.platform == RuntimePlatform.Android) ||
				(Application.platform == RuntimePlatform.IPhonePlayer))
			{
				PlayGamesPlatform.Instance.ReportProgress(target.Id, 100.0, success => {});
			}
			
			target.IsCompleted = true;
		}

		public void OpenAchievements()
		{
			if (Social.localUser.authenticated)
			{
				Social.ShowAchievementsUI();
			}
			else
			{
				// When not signed in, this shows a spinner, signs in, and opens the achievements
				// UI only on success.
				DORRATO.UI.UIManager.Instance.ShowProgress();
				SignIn(result =>
				{
					DORRATO.UI.UIManager.Instance.ShowProgress(false);
					if (result)
					{
						Social.ShowAchievementsUI();
					}
				});
			}
		}

		/// <summary>
		/// Follows the same sign-in-on-demand flow as OpenAchievements, but for leaderboards.
		/// </summary>
		public void OpenLeaderboards()
		{
			if (Social.localUser.authenticated)
			{
				Social.ShowLeaderboardUI();
			}
			else
			{
				DORRATO.UI.UIManager.Instance.ShowProgress();
				SignIn(result =>
				{
					DORRATO.UI.UIManager.Instance.ShowProgress(false);
					if (result)
					{
						Social.ShowLeaderboardUI();
					}
				});
			}
		}

		public bool ShowRewardAdvertising(Data.Reward reward, System.Action <bool> resultCallback)
		{
			// If no rewarded ad is ready, a notice opens and false is returned without calling
			// resultCallback.
			if (!DORRATO.ADManager.Instance.IsReadyToRewardAdvertising())
			{
				DORRATO.UI.UIManager.Instance.Open<UINoti>("Noti", "ad_not_ready");
				return false;
			}

			DORRATO.ADManager.Instance.ShowRewardAds(result =>
			{
				// On success, the reward is added and saved before the broadcast and the message.
				// resultCallback runs for both outcomes.
				if (result)
				{
					PlayerManager.AddReward(reward);
					PlayerManager.Save();
					EventMessenger.Broadcast(Message.UpdateAssets);

					// Show Reward message.
					DORRATO.UI.UIManager.Instance.Open<UIRewardMessage>("RewardMessage", reward);
				}

				resultCallback(result);
			});
			return true;
		}

		public bool ShowCommonRewardAdvertising(System.Action<bool> resultCallback)
		{
			// Uses the configured default reward.
			return ShowRewardAdvertising(Configure.Instance.GetAdvertisingReward(), resultCallback);
		}
	}
}
