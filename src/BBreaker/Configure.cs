/*
 * Holds game-wide tuning values set in the inspector and helpers over them: star rating
 * thresholds, brick and text colours, weighted random rewards, classic-mode difficulty tiers,
 * leaderboard reporting, store and web links, locale checks and haptics. On awake it sets the log
 * level. Initialize must run before ReportScore, because it fills the category-to-leaderboard
 * table that score reports look up. iOS and Android values are chosen at call time from
 * Application.platform, and every platform other than iPhone takes the Android value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DORRATO;
using DORRATO.Generic;
using DORRATO.UI;
using DORRATO.Sys;
using DORRATO.Sound;
using MoreMountains.NiceVibrations;

namespace BBreaker
{
	/// <summary>
	/// One classic-mode difficulty tier; GetClassicDiffMode returns it for qualifying levels at or
	/// past m_level.
	/// </summary>
	[Serializable]
	public class ClassicDiffMod
	{
		public int m_level;
		public int m_incTargetCount;
		public float m_incRate;
	}

    public sealed class Configure : SystemBehaviour<Configure>
    {
        #region Constant

        public const int SCORE_PER_BRICK = 10;
        public const float SPEED_UP_TIME_SCALE = 2f;
        public const int ASSESMENT_LEVEL = 20;
        public const int ADDBALL_MIN = 5;
        public const int BOMB_MIN_POWER = 5;
		public const int BOMB_MAX_POWER = 200;
        public const int BOMB_POWER = 200;

        public const float ADD_BALL_INCREASE = 0.7f;

        public const int CONTINUE_INC_COST = 100;

        public const int MIN_INTERSTITIAL_ADS_STAGE = 10;

        #endregion

        #region Public Member


		public bool m_isDebugMode = false;
		

        [Header("Layer")]
        public LayerMask m_wallLayerMask;
        public LayerMask m_guiderLayerMask;
        [HideInInspector]
        public int m_bottomLayer;
        [HideInInspector]
        public int m_destroyableLayer;

        [Header("Default Supplies")]
        public Data.Reward[] m_supplies;

        [Header("Ball")]
        public float m_ballSpeed;
		public float m_ballForceRecoveryRate;

        /// <summary>
        /// One weighted entry for GetRandomReward; m_percentage is a weight relative to the sum of
        /// all entries, so the weights need not add up to 100.
        /// </summary>
        [Serializable]
		public class RandomReward
        {
			public Data.RewardType m_rewardType;
			public string m_id;
            public float m_percentage;
            public int m_minValue;
            public int m_maxValue;
        }

        public Color[] m_brickColors;
        public Color[] m_textColors;

        public RandomReward[] m_randomPageRewards;

        /// <summary>
        /// Maps a category name, the lookup key used by ReportScore, to per-platform leaderboard
        /// ids.
        /// </summary>
        [Serializable]
        public class Leaderboard
        {
			public string m_category;
			public string m_googleId;
			public string m_iosId;

			public string Id
			{
				get { return Application.platform == RuntimePlatform.IPhonePlayer ? m_iosId : m_googleId; }
			}
        }

        [Header("Items")]
        public string m_remove3LineItemId;

        public string m_noAdProductId;

        [Header("Advertising Rewards")]
		public Data.Reward m_advertisingReward;
		public Data.Reward m_dailyAdReward;
		public Data.Reward[] m_advertisingItemReward;

        public Leaderboard[] m_leaderBoards;

        [Header("Achievements")]
        public Achievement[] m_achievements;

        [Header("Star Rewards")]
        public int m_starCountToReward = 100;
		public Data.Reward m_starIntermediateReward;
        public Data.Reward[] m_starFinalRewards;

		[Header("URLs")]
		public string m_fanPageUrl;
		public string m_iosMarketUrl;
		public string m_androidMarketUrl;
		public string m_privacyPolocyUrl;
		public string m_iosMoreGamesUrl;
		public string m_androidMoreGamesUrl;
		public string m_youtubeUrl;


        public Log.Level m_logLevel = Log.Level.Trace;

		#endregion
		
		#region Brick Game

		[Header("Stage Mode")]
		public float m_rating1 = 0.2f;
		public float m_rating2 = 0.4f;
		public float m_rating3 = 0.6f;

		[Header("Classic Mode")]
		public int m_classMinDiffMode = 50;
		public int m_classDiffModeInterval = 3;
		public ClassicDiffMod[] m_classDiffModes;


		[Header("Cost")]
		public int m_rouletteCost = 100;

		#endregion

        /// <summary>
        /// Filled by PrepareLeaderboards, with lowercased categories as keys.
        /// </summary>
        private Dictionary<string, Leaderboard> m_leaderBoardTable = new Dictionary<string, Leaderboard>();

        #region Singleton Override Function

        /// <summary>
        /// Debug mode forces Trace logging whatever m_logLevel says; otherwise the inspector level
        /// applies.
        /// </summary>
        protected override void OnAwakeSingleton()
        {
            base.OnAwakeSingleton();

			if (SystemBehaviour<Configure>.Instance.m_isDebugMode)
			{
				Log.SetLevel(Log.Level.Trace);
			}
			else
			{
				Log.SetLevel(m_logLevel);
			}
        }

        /// <summary>
        /// Builds the leaderboard table; until this runs, ReportScore finds no leaderboard.
        /// </summary>
        public override void Initialize(System.Action<bool> callback)
        {
            PrepareLeaderboards();
        }
		
		/// <summary>
		/// Expects progress scaled so that the Step3 threshold equals 1, since each threshold is
		/// divided by m_rating3. With the defaults 0.2, 0.4 and 0.6 the cut-offs are about 0.33,
		/// 0.67 and 1, so progress 0.5 gives Step1 and 0.7 gives Step2.
		/// </summary>
		public PlayRating CalcPlayRating (float rating)
		{
			if (rating >= m_rating3 / m_rating3) {
				return PlayRating.Step3;
			}
			
			if (rating >= m_rating2 / m_rating3) {
				return PlayRating.Step2;
			}
			
			if (rating >= m_rating1 / m_rating3) {
				return PlayRating.Step1;
			}
			
			return PlayRating.None;
		}
		
		/// <summary>
		/// Maps a step back to its raw threshold; StagePlaySubscene uses the Step3 value in the
		/// denominator of its progress. Any other value gives 0.
		/// </summary>
		public float GetPlayRatingValue (PlayRating rating)
		{
			switch (rating)
			{
			case PlayRating.Step1:
				return m_rating1;
			case PlayRating.Step2:
				return m_rating2;
			case PlayRating.Step3:
				return m_rating3;
			}
			
			return 0f;
		}

		public int GetMaxColorType ()
		{
			return m_brickColors.Length;
		}

		/// <summary>
		/// Out-of-range indices fall back to white instead of throwing; GetTextColor does the same.
		/// </summary>
		public Color GetBrickColor (int index)
		{
			if (index < 0 || index >= m_brickColors.Length) {
				return Color.white;
			}
			
			return m_brickColors [index];
		}
		
		public Color GetTextColor (int index)
        {
			if (index < 0 || index >= m_textColors.Length) {
				return Color.white;
			}
			
			return m_textColors [index];
		}

		/// <summary>
		/// Weighted pick: the first pass sums the weights, a random value up to that sum is drawn,
		/// and the second pass returns the first entry whose running sum reaches it. With weights
		/// 10, 30 and 60, a draw of 35 passes 10, then meets 40 and picks the second entry.
		/// </summary>
		private Data.Reward GetRandomReward (ref RandomReward[] rewards)
        {
			RandomReward selectedReward = null;
			
			float maxPercentage = 0;
			for (int i = 0; i < rewards.Length; ++i) {
				maxPercentage += rewards [i].m_percentage;
			}

			// The float Range can return the full total, and the <= test below then lands on the
			// last entry.
			float randValue = UnityEngine.Random.Range (0, maxPercentage);
			
			maxPercentage = 0;
			for (int i = 0; i < rewards.Length; ++i) {
				maxPercentage += rewards [i].m_percentage;
				
				if (randValue <= maxPercentage) {
					selectedReward = rewards [i];
					break;
				}
			}
			
			// If no entry was reached, an entry is picked uniformly instead.
			if (selectedReward == null) {
				selectedReward = rewards [UnityEngine.Random.Range (0, rewards.Length)];
			}
			
			// The integer Range excludes its upper bound, so the +1 makes m_maxValue a possible
			// amount.
			return new Data.Reward (selectedReward.m_rewardType, selectedReward.m_id, UnityEngine.Random.Range (selectedReward.m_minValue, selectedReward.m_maxValue + 1));
		}
		
		public Data.Reward GetRandomPageReward ()
        {
			return GetRandomReward (ref m_randomPageRewards);
		}
		
		/// <summary>
		/// Draws from the same m_randomPageRewards table as GetRandomPageReward.
		/// </summary>
		public Data.Reward GetRandomEpisodeReward ()
        {
			return GetRandomReward (ref m_randomPageRewards);
		}
		
		/// <summary>
		/// Returns a tier only on every m_classDiffModeInterval-th level past m_classMinDiffMode,
		/// at offset 2. With 50 and 3, levels 52, 55 and 58 qualify and 53 does not. Levels at or
		/// below the minimum give null. The interval must not be zero, because the modulo throws on
		/// zero.
		/// </summary>
		public ClassicDiffMod GetClassicDiffMode (int level)
        {
			if (level <= m_classMinDiffMode) {
				return null;
			}
			
			var mod = level - m_classMinDiffMode;
			if (mod % m_classDiffModeInterval != 2) {
				return null;
			}
			
			// Scans from the end and returns the first tier whose m_level is at or below level.
			// With tiers listed by ascending m_level, the highest tier reached wins; if none is
			// reached, the result is null.
			for (var i = m_classDiffModes.Length - 1; i >= 0; --i) {
				if (level >= m_classDiffModes [i].m_level)
                {
					return m_classDiffModes [i];
				}
			}
			
			return null;
		}

		public Data.Reward GetAdvertisingReward ()
        {
			return m_advertisingReward;
		}
		
		/// <summary>
		/// Uniform pick; the integer Range excludes the length, so every index is valid, but the
		/// array must not be empty.
		/// </summary>
		public Data.Reward GetAdvertisingItemReward ()
        {
			return m_advertisingItemReward [UnityEngine.Random.Range (0, m_advertisingItemReward.Length)];
		}

		public bool IsNoAdsProduct (BBreaker.Data.Product product)
        {
			return product.m_id == m_noAdProductId;
		}
		
		#endregion

        #region Leaderboard

        /// <summary>
        /// Dictionary.Add throws if two categories are equal after lowercasing, and a second call
        /// of this method would throw the same way.
        /// </summary>
        private void PrepareLeaderboards()
        {
            foreach (var leaderboard in m_leaderBoards)
            {
				m_leaderBoardTable.Add(leaderboard.m_category.ToLower(), leaderboard);
            }
        }

        /// <summary>
        /// Expects an id that is already lowercased; unknown categories give null.
        /// </summary>
        private Leaderboard GetLeaderboard(string id)
        {
            if (false == m_leaderBoardTable.ContainsKey(id))
            {
                return null;
            }

            return m_leaderBoardTable[id];
        }

		/// <summary>
		/// Returns without calling callback in the Windows or macOS editor, when the local Social
		/// user is not authenticated, or when no category matches. The match ignores case, because
		/// both the keys and id are lowercased.
		/// </summary>
		public void ReportScore (string id, long score, Action<bool> callback)
		{
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
				return;
			}
			
			if (false == Social.localUser.authenticated) {
				return;
			}
			
			var leaderboard = GetLeaderboard(id.ToLower ());
			
			if (leaderboard != null)
			{
				Log.Trace ("Report score - id: " + id + ", score: " + score);
				// Leaderboard.Id supplies the iOS or Google id for the running platform.
				Social.ReportScore (score, leaderboard.Id, callback);
			}
		}

        #endregion

        #region Executor

        public string StoreUrl
        {
			get
			{
				return Application.platform == RuntimePlatform.IPhonePlayer ? m_iosMarketUrl : m_androidMarketUrl;
			}
		}

		public void OpenFanPage()
		{
			if (false == string.IsNullOrEmpty(m_fanPageUrl)) {
				Application.OpenURL(m_fanPageUrl);
			}
		}

		public void OpenPrivacyPolocyPage()
		{
			if (false == string.IsNullOrEmpty(m_privacyPolocyUrl)) {
				Application.OpenURL(m_privacyPolocyUrl);
			}
		}

		/// <summary>
		/// Opens the same market URL as OpenMarketPage and OpenUpdatePage; only the log line
		/// differs. Empty URLs are skipped.
		/// </summary>
		public void OpenAssessmentPage()
		{
			string url = (Application.platform == RuntimePlatform.IPhonePlayer) ? m_iosMarketUrl : m_androidMarketUrl;

			Log.Trace ("Open review page: " + url);

			if (false == string.IsNullOrEmpty(url)) {
				Application.OpenURL (url);
			}
		}
		
		public void OpenUpdatePage ()
		{
			string url = (Application.platform == RuntimePlatform.IPhonePlayer) ? m_iosMarketUrl : m_androidMarketUrl;

			if (false == string.IsNullOrEmpty(url)) {
				Application.OpenURL (url);
			}
		}

		public void OpenMarketPage()
		{
			string url = (Application.platform == RuntimePlatform.IPhonePlayer) ? m_iosMarketUrl : m_androidMarketUrl;

			Log.Trace ("Open market page: " + url);
			
			if (false == string.IsNullOrEmpty(url)) {
				Application.OpenURL (url);
			}
		}

		public void OpenMoreGames ()
		{
			string url = (Application.platform == RuntimePlatform.IPhonePlayer) ? m_iosMoreGamesUrl : m_androidMoreGamesUrl;

			Log.Trace ("Open more games: " + url);

			if (false == string.IsNullOrEmpty(url)) {
				Application.OpenURL (url);
			}
		}

		public void OpenYoutube ()
		{
			if (false == string.IsNullOrEmpty(m_youtubeUrl)) {
				Application.OpenURL (m_youtubeUrl);
			}
		}

		#endregion

		#region Locale
		
		/// <summary>
		/// Reads the default locale's country through Unity's Android Java bridge by calling
		/// java.util.Locale.getDefault().getCountry(); each read makes fresh JNI calls.
		/// </summary>
		public static string UserLocaleCountryCode 
		{
			get
			{
				AndroidJavaClass jclass = new AndroidJavaClass ("java.util.Locale");
				AndroidJavaObject jLocale = jclass.CallStatic<AndroidJavaObject>("getDefault", new object[0]);
				string countryCode = jLocale.Call<string> ("getCountry", new object[0]);
				
				return countryCode;
			}
		}
		
		/// <summary>
		/// Uppercases the country code and checks it against a fixed list of two-letter codes; the
		/// list is rebuilt on every read.
		/// </summary>
		public static bool IsLocaleInEU {
			get {
				var locale = Configure.UserLocaleCountryCode.ToUpper();
				var countryList = new List<string>(){
					"GR",  "NL",  "DK",  "DE",  "LV",  "RO",  "LU",  "LT",  "MT",  "BE",  "BG",  "SE",
					"ES",  "SK",  "SI",  "IE",  "EE",  "GB",  "AT",  "IT",  "CZ",  "HR",  "CY",  "PT",  "PL",   "FR",  "FI",  "HU"
				};
				
				return countryList.Contains(locale);
			}
		}
		
		/// <summary>
		/// True only when the uppercased country code is KR.
		/// </summary>
		public static bool IsLocaleInKR
		{
			get
			{
				return "KR" == Configure.UserLocaleCountryCode.ToUpper();
			}
		}

		#endregion

		/// <summary>
		/// Plays the haptic pattern only when the player's vibration option is on; the default
		/// pattern is a light impact.
		/// </summary>
		public void TriggerHaptics(HapticTypes types = HapticTypes.LightImpact)
		{
			if (Options.Vibration) {
				MMVibrationManager.Haptic(types);
			}
		}
	}
}
