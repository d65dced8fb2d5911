/*
 * Lobby scenarios built on ClearStage1AndGoHome, which clears stage 1 and reaches the Lobby; the
 * Lobby helper runs it in a fresh folder and appends a test's own commands. Checks read the screen
 * dumps through Game.After, with carriage returns removed so multi-line expectations match, and
 * numbers are parsed with their thousands commas stripped. Tests that run twice in one folder
 * check what a restart keeps: points, stars, the stage reached and collected rewards.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace BBreaker.Tests
{
	public class LobbyTests
	{
		// Clears stage 1 in two shots, takes the star reward and goes home: the Lobby opens with the new day's DailyReward.
		internal static readonly string[] ClearStage1AndGoHome = StagePlayTests.Stage1.Concat(StagePlayTests.FirstShot)
			.Concat(new[] { "wait 6", "touch 340 1260", "release", "wait 8", "click Confirm", "wait 3", "click Home", "wait 4" }).ToArray();

		/// <summary>
		/// Each call gets a new folder, so no saved state passes between tests.
		/// </summary>
		private static string Lobby(params string[] commands)
		{
			return Game.Run(Game.NewFolder(), ClearStage1AndGoHome.Concat(commands).ToArray());
		}

		/// <summary>
		/// The first run ends in the Lobby with 400 game points and stage 2 marked Next. The second
		/// run, in the same folder, returns to the Lobby, where stage 1 shows three stars and
		/// locked stage 3 refuses the click, and stage 2 starts after an interstitial ad.
		/// </summary>
		[Fact]
		public void AfterAClearTheLobbyShowsTheEarnedPointsAndARestartReturnsToItsMapWhereOnlyUnlockedStagesStart()
		{
			string folder = Game.NewFolder();
			string first = Game.Run(folder, ClearStage1AndGoHome.Concat(new[] { "screen" }).ToArray());

			string lobby = Game.After(first, "[Hud] Lobby");
			Assert.Contains("text: Game Points\n  text: 400", lobby.Replace("\r", ""));
			Assert.Contains("button Column 2\n  text: 2\n  text: Next", lobby.Replace("\r", ""));
			string output = Game.Run(folder, "wait 8", "click Start", "wait 4", "click Close", "wait 1", "screen", "click 3", "click 2", "wait 5", "screen");
			// Taking the part before the Play dump and then its last Lobby dump reads the map as
			// it was shown before stage 2 started.
			string map = Game.After(output.Substring(0, output.LastIndexOf("[Hud] Play")), "[Hud] Lobby").Replace("\r", "");
			Assert.Contains("text: Stars\n  text: 3", map);
			Assert.Contains("button Column 1\n  text: 1\n  text: *\n  text: *\n  text: *", map);
			Assert.Contains("no active button or toggle named 3", output);
			Assert.Contains("[Ads] Interstitial shown", output);
			Assert.Contains("text: Stage 2", Game.After(output, "[Hud] Play"));
		}

		/// <summary>
		/// Buying from the Shop during stage 1 is declined. The Play HUD keeps its 300, the figure
		/// that a 50-point reward raises to 350, and its two Bombs and two Extra Balls.
		/// </summary>
		[Fact]
		public void AShopPurchaseIsAnsweredUnpaidAndGrantsNothing()
		{
			string output = Game.Run(Game.NewFolder(), StagePlayTests.Stage1.Concat(new[] { "click Shop", "wait 1", "click Buy_package_starter", "wait 1", "screen" }).ToArray());

			Assert.Contains("text: The payment was declined.", Game.After(output, "[Popup] Message"));
			string hud = Game.After(output, "[Hud] Play").Replace("\r", "");
			Assert.Contains("text: Stage 1\n  text: 0\n  text: 300", hud);
			Assert.Contains("text: Bomb\n  text: x 2", hud);
			Assert.Contains("text: Extra Balls\n  text: x 2", hud);
		}

		/// <summary>
		/// The purchase is declined, so the NoAds button stays in the Lobby.
		/// </summary>
		[Fact]
		public void RemovingAdsIsAnsweredUnpaidAndLeavesTheAdsOn()
		{
			string output = Lobby("click Close", "wait 1", "click NoAds", "wait 1", "screen");

			Assert.Contains("text: The payment was declined.", Game.After(output, "[Popup] Message"));
			Assert.Contains("button NoAds", Game.After(output, "[Hud] Lobby"));
		}

		/// <summary>
		/// The rewarded video adds 50 to a new player's 300, and a restart in the same folder shows
		/// 300 + 50 = 350, so the points were saved.
		/// </summary>
		[Fact]
		public void ARewardAdAddsGamePointsThatAreKeptAfterARestart()
		{
			string folder = Game.NewFolder();
			string output = Game.Run(folder, StagePlayTests.Stage1.Concat(new[] { "click Shop", "wait 1", "click Advertising", "wait 2", "screen" }).ToArray());

			Assert.Contains("[Ads] Rewarded video shown", output);
			Assert.Contains("text: x 50", Game.After(output, "[Popup] RewardMessage"));
			string restarted = Game.Run(folder, StagePlayTests.Stage1.Concat(new[] { "screen" }).ToArray());
			Assert.Contains("text: Stage 1\n  text: 0\n  text: 350", Game.After(restarted, "[Hud] Play").Replace("\r", ""));
		}

		/// <summary>
		/// The first Collect grants x 100. After Confirm the button is gone, so a second Collect is
		/// refused, and reopening Daily shows Claimed with no Collect.
		/// </summary>
		[Fact]
		public void TheDailyRewardOpensOnANewDayAndIsCollectedOnlyOnce()
		{
			string output = Lobby("click Collect", "wait 2", "screen", "click Confirm", "wait 1", "click Collect", "click Close", "wait 1", "click Daily", "wait 1", "screen");

			// Before the last Lobby dump only the first screen remains, taken while the reward
			// message was up.
			Assert.Contains("text: x 100", Game.After(output.Substring(0, output.LastIndexOf("[Hud] Lobby")), "[Popup] RewardMessage"));
			Assert.Contains("no active button or toggle named Collect", output);
			string reopened = Game.After(output, "[Popup] DailyReward");
			Assert.Contains("text: Claimed", reopened);
			Assert.DoesNotContain("button Collect", reopened);
		}

		/// <summary>
		/// The first spin is free and the second costs 100, shown on the Spin button; the points
		/// after it must equal the points before, minus 100, plus any game-point prize.
		/// </summary>
		[Fact]
		public void TheRoulettesFirstSpinIsFreeAndTheNextCostsGamePoints()
		{
			string output = Lobby("click Close", "wait 1", "click Roulette", "wait 1", "screen", "click Spin", "wait 8", "click Confirm", "wait 4", "screen",
				"click Spin", "wait 8", "screen");

			// Skipping the text before the first Roulette dump leaves one piece per dump: before
			// the first spin, before the second, and after it.
			string[] screens = output.Split("[Popup] Roulette").Skip(1).ToArray();
			Assert.Contains("text: Free Spin", screens[0]);
			Assert.Contains("button Spin\n  text: Spin\n  text: 100", screens[1].Replace("\r", ""));
			// The second spin pays 100 game points and adds its prize, which may be game points too.
			Match prize = Regex.Match(Game.After(output, "[Popup] RewardMessage"), @"text: Game Points\s+text: x ([\d,]+)");
			// Only the last screen can hold a RewardMessage, since none was screened after the
			// first spin; a prize of another kind leaves prize unmatched and won at 0.
			int won = prize.Success ? int.Parse(prize.Groups[1].Value.Replace(",", "")) : 0;
			// For example, 1,250 before and a 300-point prize give 1250 - 100 + 300 = 1450 after.
			Assert.Equal(Points(screens[1]) - 100 + won, Points(screens[2]));
		}

		/// <summary>
		/// Reads the number under the Lucky Roulette title, so "1,250" becomes 1250; with no match,
		/// the empty string makes int.Parse throw and the test fail.
		/// </summary>
		private static int Points(string roulette)
		{
			return int.Parse(Regex.Match(roulette, @"Lucky Roulette\s+text: ([\d,]+)").Groups[1].Value.Replace(",", ""));
		}

		[Fact]
		public void TheInventoryListsEveryItemWithItsCountOrPrice()
		{
			// The new player's only Line Bomb is used up, so it shows its price.
			string output = Game.Run(Game.NewFolder(), StagePlayTests.Stage1.Concat(new[] { "click LineBomb", "wait 1", "click Shop", "wait 1", "click Inventory", "wait 1", "screen" }).ToArray());

			// Removes each capitalised line that contains a period, which are the descriptions, so
			// an item's name sits right above its count or price.
			string inventory = Regex.Replace(Game.After(output, "[Popup] Inventory").Replace("\r", ""), @"\n  text: [A-Z][^\n]*\.", "");
			foreach (string item in new[] { "Bomb\n  text: x 2", "Extra Balls\n  text: x 2", "Rewind\n  text: x 1", "Clear 3 Rows\n  text: x 1", "Line Bomb\n  text: 100", "Power Ball\n  text: x 1", "Reflect Ball\n  text: x 1" })
			{
				Assert.Contains("text: " + item, inventory);
			}
			Assert.Contains("button Shop", inventory);
		}

		/// <summary>
		/// The Missions popup has a Close button, and it is gone from the dump once Close is
		/// clicked.
		/// </summary>
		[Fact]
		public void TheMissionsViewOpensAndCloses()
		{
			string output = Lobby("click Close", "wait 1", "click Mission", "wait 1", "screen", "click Close", "wait 1", "screen");

			Assert.Contains("button Close", Game.After(output.Substring(0, output.LastIndexOf("[Hud] Lobby")), "[Popup] Missions"));
			Assert.DoesNotContain("[Popup] Missions", Game.After(output, "[Hud] Lobby"));
		}
	}
}
