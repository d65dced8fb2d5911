// Stand-in for Unity's UnityEngine.Social: forwards to the active platform, which is Google Play Games here.
using System;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

namespace UnityEngine
{
	public static class Social
	{
		private static ISocialPlatform s_active;

		/// <summary>
		/// PlayGamesPlatform.Activate() sets this; until then it is Play Games too, the only
		/// platform in the stand-in.
		/// </summary>
		public static ISocialPlatform Active
		{
			get
			{
				if (s_active == null)
				{
					s_active = PlayGamesPlatform.Instance;
				}
				return s_active;
			}
			set { s_active = value; }
		}

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			Active.LoadAchievements(callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}

		public static void ShowLeaderboardUI()
		{
			Active.ShowLeaderboardUI();
		}
	}
}
