/*
 * Stage-mode play: rows come straight from the loaded level, and score progress is turned into a
 * star rating shown on the HUD. On a clear it records stars, cumulative score, leaderboards,
 * analytics and the next available level, then opens the success result. On failure it opens the
 * failed result. Moving to the next level stops at the mode's last level.
 */
using UnityEngine;
using NorlaZa.AlviRix.PBrick;
using DORRATO;
using DORRATO.UI;
using DORRATO.Sys;
using DORRATO.Sound;
using DORRATO.Generic;

namespace BBreaker
{
	public class StagePlaySubscene : PlaySubscene
	{
		/// <summary>
		/// Rating state, reset in OnEnterPrepare; m_totalBrickScore holds the level's base score.
		/// </summary>
		private PlayRating m_rating = PlayRating.None;
		private int m_totalBrickScore = 0;
		private float m_ratingProgress = 0f;

		public override void OnActive(object[] args = null)
		{
			// Set before base.OnActive, because that call enters prepare and loads the level at
			// once.
			Launcher.Instance.UseRandomDeploy = false;

			base.OnActive (args);
		}

		protected override void OnUpdateScore (int totalScore, int additionalScore, int comboCount)
		{
			base.OnUpdateScore (totalScore, additionalScore, comboCount);

			// Progress is the score divided by base score times the Step3 ratio. With base 1000
			// and the default 0.6, a score of 300 gives 300/600 = 0.5, which CalcPlayRating turns
			// into Step1. The rating and HUD update only when progress changes.
			var rating3Score = SystemBehaviour<Configure>.Instance.GetPlayRatingValue(PlayRating.Step3);
			var ratingProgress = m_score / (m_totalBrickScore * rating3Score);
			if (!Mathf.Approximately (ratingProgress, m_ratingProgress)) {
				m_ratingProgress = ratingProgress;

				m_rating = SystemBehaviour<Configure>.Instance.CalcPlayRating(m_ratingProgress);
				m_playHud.OnUpdatePlayRating (ratingProgress, (int)m_rating);
			}
		}

		protected override void OnEnterPrepare()
		{
			base.OnEnterPrepare ();

			m_rating = PlayRating.None;
			m_ratingProgress = 0f;
			// Reads the base score from the board's level data, which the base prepare has just
			// set.
			m_totalBrickScore = m_playBoard.LevelData.m_baseScore;

			m_playHud.InitPlayRating ();

			SystemBehaviour<AnalyticsManagecr>.Instance.LevelStart (Mode, CurrentLevel);
		}

		/// <summary>
		/// Rows past MaxRow - 1 return null.
		/// </summary>
		protected override Level.Row BuildRowData (int row)
		{
			if (row > m_level.MaxRow - 1)
			{
				return null;
			}
			
			return m_level [row];
		}

		protected override void VerifyRowData (Level.Row row)
		{
		}
		
		/// <summary>
		/// On a clear, ClearLevel gets the rating as an int plus one and returns the star count
		/// used for the achievement and the Stars leaderboard. Both leaderboard categories match
		/// the configuration without regard to case. SetAvailableLevel runs before the base saves.
		/// </summary>
		protected override void ShowResult (bool isClear)
		{
			if (isClear) {
				var stars = PlayerManager.ClearLevel (CurrentLevel, (int)m_rating + 1);
				MainScene.Instance.UpdateStarAchievement (stars);

				SystemBehaviour<AnalyticsManagecr>.Instance.LevelComplete (Mode, CurrentLevel);

				var cumulativeStageScore = PlayerManager.AddCumulativeScore (Mode, (uint)m_totalBrickScore);

				SystemBehaviour<Configure>.Instance.ReportScore("Stars", stars, (result) => {});
				SystemBehaviour<Configure>.Instance.ReportScore("CumulativeStageScore", cumulativeStageScore, (result) => {});

				SingletonBehaviour<UIManager>.Instance.Open ("StageResultSuccess", Mode, true, m_levelData.m_levelIndex, m_score, m_rating, m_ratingProgress);

				PlayerManager.SetAvailableLevel (CurrentLevel);
			} else {
				SingletonBehaviour<UIManager>.Instance.Open ("StageResultFailed", Mode, false, m_levelData.m_levelIndex);
				SystemBehaviour<AnalyticsManagecr>.Instance.LevelFail (Mode, CurrentLevel);
			}

			base.ShowResult (isClear);
		}

		protected override void OnReplayLevel ()
		{
			base.OnReplayLevel ();

			SystemBehaviour<AnalyticsManagecr>.Instance.LevelReplay (Mode, CurrentLevel);
		}

		protected override void OnNextLevel ()
		{
			// Mode was lowercased in OnActive, so it is parsed ignoring case. Past the last level
			// nothing happens and prepare is not re-entered.
			if (CurrentLevel + 1 > LevelManager.Instance.GetMaxLevel ((LevelData.Mode)System.Enum.Parse (typeof(LevelData.Mode), Mode, true))) {
				return;
			}

			CurrentLevel++;

			base.OnNextLevel ();
		}
	}

}
