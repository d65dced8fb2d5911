/*
 * Boots the game. Awake covers the screen with opaque black and sets frame rate, vsync and single
 * touch. Start loads the tables and runs a coroutine that fades in and initializes the global
 * managers and Google Play Games. The coroutine then loads the main scene asynchronously with
 * activation held back while a slider shows progress. Only after the slider reads 100% and the
 * screen fades back to black may the main scene activate.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace BBreaker
{
	public class IntroScene : DORRATO.Scene
	{
		public CanvasGroup m_ciCanvas;
		public Slider m_loadingSlider;
		public Text m_loadingText;
		public Image m_fadeImage;
		public GameObject m_dummyForAtlas;
		public AudioSource m_audioSource;

		void Awake()
		{
			m_loadingSlider.value = 0f;
			m_loadingSlider.gameObject.SetActive(false);
			m_fadeImage.gameObject.SetActive(true);
			m_fadeImage.color = new Color(0f, 0f, 0f, 1f);
			Application.targetFrameRate = 60;
			QualitySettings.vSyncCount = 1;
			Input.multiTouchEnabled = false;
		}

		// Use this for initialization
		protected override void Start()
		{
			base.Start();

		    // Initialize Global socre table.
		    DORRATO.Table.TableManager.Instance.Initialize();

			// Started by name so that OnDestroy can stop it by the same string.
			StartCoroutine("LoadingMainScene");
		}

		protected override void OnDestroy()
		{
			StopCoroutine("LoadingMainScene");
			base.OnDestroy();
		}

		private void InitManagers()
		{
			DORRATO.Log.Trace("Initialize Managers.");

			Configure.Instance.Initialize();
			DORRATO.Sound.SoundManager.Instance.Initialize();
			DORRATO.ADManager.Instance.Initialize(Configure.Instance.m_isDebugMode, null);
			DORRATO.AnalyticsManagecr.Instance.Initialize();
			IAPManager.Instance.Initialize(result => {});

			DORRATO.Log.Trace("Initialize Google Play Games.");

			// iOS와 동일하게 서버 인증 비활성화
			GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
				.RequestServerAuthCode(false)
				.Build();
			GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
			GooglePlayGames.PlayGamesPlatform.Activate();
		}

		private IEnumerator LoadingMainScene()
		{
			yield return new WaitForEndOfFrame();

            // Create animations.
            m_fadeImage.DOFade(0f, 1f);
			// Waits past the one-second fade before manager setup begins.
			yield return new WaitForSeconds(1.5f);

			// Initialize global manager.
			InitManagers();

			yield return new WaitForEndOfFrame();
			m_loadingSlider.transform.localScale = new Vector3(1, 0, 1f);
			m_loadingSlider.gameObject.SetActive(true);
			m_loadingSlider.transform.DOScaleY(1f, 0.3f);
			yield return new WaitForSeconds(0.5f);

			// Start async scene loading.
			AsyncOperation async = SceneManager.LoadSceneAsync((int)Scene.Main);
			// With activation off, Unity holds progress at 0.9, so the loop below ends there
			// rather than at 1.
			async.allowSceneActivation = false;

			while (async.progress < 0.9f)
			{
				m_loadingSlider.value = async.progress;
				// P1 shows a percentage with one decimal, so 0.45 reads as 45.0 percent, with
				// culture-dependent spacing.
				m_loadingText.text = string.Format("{0:P1}", m_loadingSlider.value);
				yield return true;
			}

			// Show loading progress for 100%.
			yield return new WaitForEndOfFrame();

			// Output UI atlas.
			m_dummyForAtlas.SetActive(true);
			m_loadingSlider.value = 1f;
			m_loadingText.text = string.Format("{0:P1}", m_loadingSlider.value);
			yield return new WaitForSeconds(1f);

			m_fadeImage.gameObject.SetActive(true);
			m_fadeImage.DOFade(1f, 1f);
			yield return new WaitForSeconds(1f);
			
			// Only now does the main scene replace this one, under the black overlay.
			async.allowSceneActivation = true;
		}
	}
}
