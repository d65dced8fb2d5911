/*
 * Lobby subscene. On activation it keeps the banner up and queues a daily-check step. When the
 * sequence ends and a classic game is saved, it asks whether to continue.
 */
using UnityEngine;
using UnityEngine.Events;
using NorlaZa.AlviRix.PBrick;
using DORRATO.Sys;
using DORRATO.UI;

namespace BBreaker
{
	public class LobbySubscene : Subscene
	{		
		public override void OnActive(object[] args = null)
		{
			base.OnActive(args);

			// Keep advertising.
			if (!DORRATO.ADManager.Instance.IsVisibleBanner)
			{
				DORRATO.ADManager.Instance.ShowBanner();
			}

			// Daily check sequence processor with reward at start of interval.
			RegisterSequencer(SeqProcDailyCheck);
		}

		/// <summary>
		/// Returning false holds the sequence until the reward popup closes and calls callback.
		/// Returning true lets it move on at once.
		/// </summary>
		private bool SeqProcDailyCheck(Sequencer sequencer, Sequencer.NextTriggerCallback callback)
		{
			if (PlayerManager.IsNewDailyCheck)
			{
				UIManager.Instance.Open("DailyReward").OnClosedCallback = () =>
				{
					EventMessenger.Broadcast(Message.UpdateDailyCheck);
					callback();
				};
				return false;
			}

			return true;
		}

		protected override void OnEndSequenceProcessor()
		{
			base.OnEndSequenceProcessor();
			if (Level.HasSavedLevel())
			{
				// The callback paired with "no" drops the saved level. The one paired with "yes"
				// opens classic play, where InstantiateLevel restores it.
				UIManager.MessageBox("noti", "continue_classic_mode_guide", () =>
				{
					Level.ClearSavedLevel();
				}, "no", () => {
                    SubsceneManager.Instance.Activate("ClassicPlay", 0.5f, 1, LevelData.Mode.Classic.ToString());
                }, "yes");
			}
		}
	}
}
