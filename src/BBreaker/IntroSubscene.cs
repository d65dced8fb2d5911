/*
 * Listens for GameStart while enabled. When it arrives, this shows the banner and opens the lobby
 * if a last level is recorded; otherwise it starts stage mode at level 1.
 */
using UnityEngine;
using NorlaZa.AlviRix.PBrick;

namespace BBreaker
{
	public class IntroSubscene : Subscene
	{
		private void OnEnable()
		{
			// Register event.
			EventMessenger.AddListener(Message.GameStart, OnGameStart);
		}

		protected override void OnDisable()
		{
			EventMessenger.RemoveListener(Message.GameStart, OnGameStart);
			base.OnDisable();
		}

		private void OnGameStart()
		{
			// Initial esabilish of advertising.
			DORRATO.ADManager.Instance.ShowBanner();

			// Show last.
			if (PlayerManager.GetLastLevel() >= 1)
			{
				SubsceneManager.Instance.Activate("Lobby", 0.5f);
			}
			else
			{
				SubsceneManager.Instance.Activate("StagePlay", 0.5f, 1, LevelData.Mode.Stage.ToString());
			}
		}
	}
}
