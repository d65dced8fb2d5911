using System.IO;
using System.Linq;
using BBreaker.Start;
using UnityEngine.Host;
using UnityEngine.Purchasing;
using Xunit;

namespace BBreaker.Tests
{
	/// <summary>
	/// Only a test's own call can mark a product paid, so these run the start in this process: the same scenes and
	/// commands, with the mark set between them.
	/// </summary>
	public class PaidPurchaseTests
	{
		private static string Run(string[] before, string paidProductId, params string[] after)
		{
			Directory.SetCurrentDirectory(Game.NewFolder());
			Engine.Reset();
			Scenes.Register();
			Engine.LoadScene((int)Scene.Intro);
			StringWriter output = new StringWriter();
			foreach (string line in before)
			{
				Commands.Execute(line, output);
			}
			UnityPurchasing.MarkPaidForTest(paidProductId);
			foreach (string line in after)
			{
				Commands.Execute(line, output);
			}
			Assert.Empty(Engine.Exceptions);
			return output.ToString();
		}

		[Fact]
		public void APaidProductIsDeliveredWithItsRewards()
		{
			string output = Run(StagePlayTests.Stage1, "gamepoint_1000", "click Shop", "wait 1", "click Buy_gamepoint_1000", "wait 2", "screen");

			Assert.Contains("text: x 1,000", Game.After(output, "[Popup] RewardMessage"));
			Assert.Contains("text: Shop\n  text: 1,300", Game.After(output, "[Popup] Shop").Replace("\r", ""));
		}

		[Fact]
		public void PaidRemoveAdsTurnsTheAdsOff()
		{
			string output = Run(LobbyTests.ClearStage1AndGoHome, "no_ads", "click Close", "wait 1", "click NoAds", "wait 2", "screen");

			Assert.DoesNotContain("button NoAds", Game.After(output, "[Hud] Lobby"));
		}
	}
}
