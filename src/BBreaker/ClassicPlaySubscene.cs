/*
 * Runs classic mode play. Each level group loads one of its ten levels at random, and when rows
 * near the end of the loaded data the next group's level is appended, so play goes on until a load
 * fails. A level saved on app pause is restored once by the next instantiate and then cleared.
 * Leaving the subscene also clears it. Each new row's bricks get durability equal to the board
 * phase, and a few are raised further by that phase's difficulty settings.
 */
using UnityEngine;
using System.Collections.Generic;
using DORRATO.Table;
using NorlaZa.AlviRix.PBrick;
using DORRATO.UI;

namespace BBreaker
{
	public class ClassicPlaySubscene : PlaySubscene
	{
		private const int LEVEL_PER_GROUP = 10;
		private bool m_noMoreLevel = false;

		public override void OnActive(object[] args = null)
		{
			// Generate aplat or random pattern brick.
			Launcher.Instance.UseRandomDeploy = false;

			// Base will be called last.
			base.OnActive(args);
		}

		public override void OnInactive()
		{
			// Remove saved level.
			Level.ClearSavedLevel();
			base.OnInactive();
		}
		
		/// <summary>
		/// Group g covers levels (g-1)*10+1 to g*10. Random.Range excludes its upper bound, so
		/// group 3 yields 21 plus 0..9, which is 21 to 30.
		/// </summary>
		protected LevelData LoadLevelImpl(int levelGroup)
		{
			// Random pick one level per group.
			var level = (levelGroup - 1) * LEVEL_PER_GROUP + 1 + UnityEngine.Random.Range(0, LEVEL_PER_GROUP);
			
            DORRATO.Log.Trace("Load classic level: " + level);
            return LevelManager.Instance.LoadLevel(m_playMode, level);
		}

		protected override bool LoadLevel(int level)
		{
			// Reset so that BuildRowData may append further groups after a fresh load.
			m_noMoreLevel = false;
			m_levelData = null;
			m_levelData = LoadLevelImpl(level);

			// Block instantiated level.
			if (m_level != null)
			{
				m_level.Destroy();
			}
            m_level = InstantiateLevel(m_levelData);
			return true;
		}

		protected override Level InstantiateLevel(LevelData levelData)
		{
			// Restore from stored level.
			Level level = null;
			// A saved level takes priority over levelData. Clearing it at once means it is
			// restored only once.
			if (Level.HasSavedLevel())
			{
				level = Level.Load();
				level.IsStored = true;

				// Child also remove level data when parent's data are absolutely changed.
				Level.ClearSavedLevel();
			}
			else
			{
				level = base.InstantiateLevel(levelData);
				level.IsStored = false;

				// Focus to end of level data.
				level.m_scrollPos = -LevelData.FIELD_ROW + levelData.GetBottomRow() + 2;
			}
			
			return level;
		}

		private bool LoadAdditiveLevel(int levelGroup)
		{
			LevelData ld = LoadLevelImpl(levelGroup);
			if (null != ld)
			{
				m_level.Append(ld);
				return true;
			}
			return false;
		}

		protected override Level.Row BuildRowData(int row)
		{
			// Appending is tried at the second-to-last row, so the next group is in place before
			// rows run out. Once a load fails, m_noMoreLevel stops further tries until LoadLevel
			// resets it.
			if (row >= m_level.MaxRow - 1)
			{
				// Not has more level data.
				if (!m_noMoreLevel)
				{
					// Append next level.
					if(LoadAdditiveLevel(CurrentLevel + 1))
					{
						// CurrentLevel advances only while the next group stays below max level
						// divided by 10. With 50 levels it stops at 4, so later appends keep
						// loading group 5.
						if(CurrentLevel + 1 < LevelManager.Instance.GetMaxLevel(LevelData.Mode.Classic) / LEVEL_PER_GROUP)
							CurrentLevel++;
					}
					else
					{
						m_noMoreLevel = true;
					}
				}
			}

			if (row >= m_level.MaxRow)
			{
				// No more level data.
				return null;
			}
			return m_level[row];
		}

		protected override void VerifyRowData(Level.Row row)
		{
			// Modify durability of brick by phase.
			int phase = m_playBoard.Phase;
			List<Destroyable> recepted = new List<Destroyable>();
			for (int i = 0; i < row.m_columns.Length; i++)
			{
				if (row.m_columns[i].m_entity && (row.m_columns[i].m_entity is Destroyable))
				{
					Destroyable d = row.m_columns[i].m_entity as Destroyable;
					row.m_columns[i].m_durability = phase;
					d.SetDurability(phase);
					recepted.Add(d);
				}
			}

			// New additive brick with difficulty.
			if (0 < recepted.Count)
			{
				ClassicDiffMod dm = Configure.Instance.GetClassicDiffMode(phase);
				if (dm != null)
				{
					for (int i = 0; i < dm.m_incTargetCount && 0 < recepted.Count; i++)
					{
						int pick = Random.Range(0, recepted.Count);
						// The cast truncates: phase 10 with rate 0.5 gives 15, and phase 3 with
						// rate 0.5 gives 4. Removing each pick keeps a brick from being raised
						// twice, and the loop ends early when there are fewer bricks than
						// m_incTargetCount.
						int dura = phase + (int)(phase * dm.m_incRate);
						recepted[pick].SetDurability(dura);
						recepted[pick].ReferedSlot.m_durability = dura;
						recepted.RemoveAt(pick);
					}
				}
			}
		}

		protected override void ShowResult(bool isClear)
		{
			// Update achievement.
			PlayerManager.UpdateBestScore(Mode, (uint)m_score);
			// The Classic leaderboard receives UpdateBestLevel's return value, which is fed by the
			// phase, not the score.
			var bestLevel = PlayerManager.UpdateBestLevel(Mode, m_playBoard.Phase);

			// Reporting in leaderboards.
			Configure.Instance.ReportScore("Classic", bestLevel, result => {});

			// Cumulative.
			var cumulativeScore = PlayerManager.AddCumulativeScore(Mode, (uint)m_score);
			Configure.Instance.ReportScore("CumulativeClassicScore", cumulativeScore, result => {});

			UIManager.Instance.Open("ClassicResult", Mode, true, m_playBoard.Phase, m_score);

			DORRATO.AnalyticsManagecr.Instance.LevelComplete(Mode, m_playBoard.Phase);
			base.ShowResult(true);
		}

		protected override void OnReplayLevel()
		{
			// Replay restarts from group 1.
			CurrentLevel = 1;
			base.OnReplayLevel();
		}

		protected override void OnApplicationPause(bool pauseStatus)
		{
			base.OnApplicationPause(pauseStatus);

			// Save level data for reconnect.
			if (pauseStatus && IsPlaying && (m_mode == LevelData.Mode.Classic))
			{
				// Only a running classic game is saved. On its next end of sequence, the lobby
				// offers to resume it.
				Level.Save(m_level);
			}
		}
	}
}
