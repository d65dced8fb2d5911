/*
 * Runs random-deploy play. Each load picks a random level from the whole range, and rows come
 * straight from that level with no appending. Row bricks keep the durability from their data. The
 * result reports only the best score and the cumulative score.
 */
using UnityEngine;
using DORRATO.UI;

namespace BBreaker
{
	public class HyperPlaySubscene : PlaySubscene
	{
		public override void OnActive(object[] args = null)
		{
			// Generate aplat or random pattern brick.
			Launcher.Instance.UseRandomDeploy = true;

			// Base will be called last.
			base.OnActive(args);
		}

		protected override bool LoadLevel(int level)
		{
			int stageMax = LevelManager.Instance.GetMaxLevel(m_playMode);
			DORRATO.Log.Trace("Max level: " + stageMax);
			// The upper bound is exclusive, so stageMax + 1 makes every level from 1 to stageMax
			// possible; with 50 levels, any of 1 to 50.
			level = Random.Range(1, stageMax + 1);
			return base.LoadLevel(level);
		}

		protected override NorlaZa.AlviRix.PBrick.Level.Row BuildRowData(int row)
		{
			if (row >= m_level.MaxRow)
			{
				// No more level data.
				return null;
			}
			return m_level[row];
		}

		protected override void VerifyRowData(NorlaZa.AlviRix.PBrick.Level.Row row)
		{
			// Nop
		}

		protected override void ShowResult(bool isClear)
		{
			// Update achievement.
			PlayerManager.UpdateBestScore(Mode, (uint)m_score);

			// Cumulative.
			var cumulativeScore = PlayerManager.AddCumulativeScore(Mode, (uint)m_score);
			Configure.Instance.ReportScore("Cumulative100Score", cumulativeScore, result => {});

			UIManager.Instance.Open("Ball100Result", Mode, true, 1, m_score);
			base.ShowResult(true);
		}
	}
}
