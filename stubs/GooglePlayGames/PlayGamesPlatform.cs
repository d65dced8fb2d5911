// Stand-in for Google Play Games' PlayGamesPlatform (no network): signs a local user in, records achievement progress in memory and logs scores and progress.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using Stubs;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform s_instance;

		private readonly LocalUser m_localUser = new LocalUser();
		private readonly Dictionary<string, double> m_progress = new Dictionary<string, double>();

		private PlayGamesPlatform()
		{
		}

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new PlayGamesPlatform();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// The configuration is ignored; Google Play Games builds its client from it.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			if (s_instance == null)
			{
				s_instance = new PlayGamesPlatform();
			}
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return m_localUser; }
		}

		public void SignOut()
		{
			m_localUser.m_authenticated = false;
			Debug.Log("[GPGS] Signed out.");
		}

		/// <summary>
		/// Empty here; Google Play Games moves its popups to the given gravity.
		/// </summary>
		public void SetGravityForPopups(Gravity gravity)
		{
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!m_localUser.m_authenticated)
			{
				Debug.Log("[GPGS] Progress not reported, not signed in: " + achievementID);
				LaterFrame.Run(() => callback(false));
				return;
			}

			double recorded;
			if (!m_progress.TryGetValue(achievementID, out recorded) || recorded < progress)
			{
				m_progress[achievementID] = progress;
			}
			Debug.Log("[GPGS] Achievement progress: " + achievementID + " " + progress);
			LaterFrame.Run(() => callback(true));
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!m_localUser.m_authenticated)
			{
				Debug.Log("[GPGS] Score not reported, not signed in: " + board);
				LaterFrame.Run(() => callback(false));
				return;
			}

			Debug.Log("[GPGS] Score reported: " + board + " " + score);
			LaterFrame.Run(() => callback(true));
		}

		/// <summary>
		/// Returns only achievements with recorded progress, completed at 100 or more; Google Play
		/// Games loads every achievement of the game.
		/// </summary>
		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> achievements = new List<IAchievement>();
			if (m_localUser.m_authenticated)
			{
				foreach (KeyValuePair<string, double> pair in m_progress)
				{
					achievements.Add(new Achievement(pair.Key, pair.Value >= 100.0));
				}
			}
			LaterFrame.Run(() => callback(achievements.ToArray()));
		}

		/// <summary>
		/// Only logs; Google Play Games opens its achievements screen.
		/// </summary>
		public void ShowAchievementsUI()
		{
			Debug.Log("[GPGS] Achievements UI shown.");
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("[GPGS] Leaderboard UI shown.");
		}

		private class LocalUser : ILocalUser
		{
			public bool m_authenticated;

			public bool authenticated
			{
				get { return m_authenticated; }
			}

			public void Authenticate(Action<bool> callback)
			{
				LaterFrame.Run(() =>
				{
					m_authenticated = true;
					Debug.Log("[GPGS] Signed in.");
					callback(true);
				});
			}
		}

		private class Achievement : IAchievement
		{
			public Achievement(string id, bool completed)
			{
				this.id = id;
				this.completed = completed;
			}

			public string id { get; private set; }
			public bool completed { get; private set; }
		}
	}
}
