/*
 * Drives stage play through command scripts run by Game.Run, then checks the printed screens,
 * boards and log lines. Each test except the last starts in a fresh folder behind the Stage1
 * prefix, so play begins on a new player's stage 1. FirstShot and LoseStage1 set up known boards:
 * after FirstShot's turn the score is 450 and only Brick_7 is left. Where a script prints several
 * screens, the output is cut before the last marker so that Game.After reads an earlier screen.
 * Only the restart test reuses one folder for two runs, to check what is saved.
 */
using System.Linq;
using Xunit;

namespace BBreaker.Tests
{
	public class StagePlayTests
	{
		// A new player's start goes into stage 1; the board shows its bricks after the start popup.
		internal static readonly string[] Stage1 = { "wait 8", "click Start", "wait 5" };
		// A shot aimed a little left of straight up: on stage 1 it leaves one brick, at (-2, 3) once scrolled.
		internal static readonly string[] FirstShot = { "touch 540 1300", "drag 500 1300", "release" };

		/// <summary>
		/// Prefixes Stage1 and runs in a new folder, so every test that uses it starts with nothing
		/// saved.
		/// </summary>
		private static string Play(params string[] commands)
		{
			return Game.Run(Game.NewFolder(), Stage1.Concat(commands).ToArray());
		}

		// Shoots into the left corner and recalls the balls at once, turn after turn, until the bricks reach the bottom.
		private static string[] LoseStage1()
		{
			// Repeat returns the same five-command array six times and SelectMany flattens it into
			// one 30-command script, six quick turns.
			return Enumerable.Repeat(new[] { "touch 100 400", "release", "wait 0.1", "click Recovery", "wait 3" }, 6).SelectMany(c => c).ToArray();
		}

		[Fact]
		public void ANewPlayersStartGoesIntoStageOne()
		{
			string output = Play("screen");

			string hud = Game.After(output, "[Hud] Play");
			Assert.Contains("text: Stage 1", hud);
			Assert.Contains("[Board] score 0", hud);
			Assert.Contains("brick Brick_3 at (0.0, 2.0) durability 3", hud);
		}

		[Fact]
		public void ALaunchHitsAndBreaksBricksScoresAndScrollsTheBoardWhenTheBallsAreBack()
		{
			// The first screen comes half a second after release, while balls fly; the wait of 6
			// lets them return and the board scroll before the second.
			string output = Play(FirstShot.Concat(new[] { "wait 0.5", "screen", "wait 6", "screen" }).ToArray());

			// Cutting before the last '[Hud] Play' leaves the mid-flight screen as the last one in
			// the text searched.
			string flying = Game.After(output.Substring(0, output.LastIndexOf("[Hud] Play")), "[Hud] Play");
			Assert.Contains("button Recovery", flying);
			Assert.Contains("brick Brick_3 at (0.0, 2.0) durability 2", flying);
			string back = Game.After(output, "[Hud] Play");
			Assert.Contains("[Board] score 450", back);
			Assert.Contains("brick Brick_7 at (-2.0, 3.0) durability 1", back);
			// Brick_3 drops from 3 to 2 durability in flight and is gone once the turn ends, so it
			// took further hits.
			Assert.DoesNotContain("Brick_3", back);
		}

		[Fact]
		public void DraggingBelowTheLauncherCancelsTheAimSoTheReleaseLaunchesNothing()
		{
			// With the aim cancelled nothing launches, so Recovery never appears and Brick_3 keeps
			// all 3 durability.
			string output = Play("touch 540 1300", "drag 540 200", "release", "wait 2", "screen");

			string hud = Game.After(output, "[Hud] Play");
			Assert.DoesNotContain("button Recovery", hud);
			Assert.Contains("brick Brick_3 at (0.0, 2.0) durability 3", hud);
		}

		[Fact]
		public void ClearingAStageShowsItsStarsGrantsTheStarRewardAndNextPlaysTheFollowingLevel()
		{
			// The second shot is meant to clear the last brick; the wait of 8 leaves time for the
			// result popup before Confirm and Next.
			string output = Play(FirstShot.Concat(new[] { "wait 6", "touch 340 1260", "release", "wait 8", "screen", "click Confirm", "wait 3", "click Next", "wait 3", "screen" }).ToArray());

			Assert.Contains("[GPGS] Score reported: LEADERBOARD_COLLECT_TROPHIES_ID 3", output);
			string result = Game.After(output, "[Popup] StageResultSuccess");
			// Splitting yields one more piece than there are matches, so 3 stars give 4 pieces.
			Assert.Equal(3, result.Split("text: star").Length - 1);
			Assert.Contains("[Popup] RewardMessage", result);
			Assert.Contains("text: Game Points", Game.After(output, "[Popup] RewardMessage"));
			Assert.Contains("text: Stage 2", Game.After(output, "[Hud] Play"));
		}

		[Fact]
		public void BricksReachingTheBottomOfferAContinueWhoseCountdownEndsInTheFailedResult()
		{
			// The first screen catches the Continue offer; waiting 11 lets its countdown run out
			// before the second.
			string output = Play(LoseStage1().Concat(new[] { "screen", "wait 11", "screen" }).ToArray());

			Assert.Contains("button Continue", Game.After(output, "[Popup] Continue"));
			Assert.Contains("Analytics - level_fail mode=stage level=1", output);
			Assert.Contains("button Retry", Game.After(output, "[Popup] StageResultFailed"));
		}

		[Fact]
		public void ContinuingPaysWithTheOwnedItemAndRemovesTheThreeLowestLines()
		{
			string output = Play(LoseStage1().Concat(new[] { "click Continue", "wait 3", "screen" }).ToArray());

			Assert.Contains("use_item item=remove_3line", output);
			string board = Game.After(output, "[Board]");
			Assert.DoesNotContain("Brick_0", board);
			Assert.DoesNotContain("Brick_5", board);
			// Brick_0 and Brick_5 go with the removed lines while Brick_7, higher up, stays.
			Assert.Contains("brick Brick_7 at (-2.0, -2.0)", board);
			Assert.Contains("button Bomb", Game.After(output, "[Hud] Play"));
		}

		[Fact]
		public void PauseStopsTheGameUntilClosedAndItsRetryRestartsTheLevelAfterConfirming()
		{
			// While paused for 3 seconds the board must not move, then Escape, Retry and the Right
			// confirmation restart the level.
			string output = Play(FirstShot.Concat(new[] { "wait 0.5", "click Pause", "wait 3", "screen", "click Resume", "wait 6", "screen",
				"key escape", "wait 1", "click Retry", "wait 1", "click Right", "wait 3", "screen" }).ToArray());

			// Searching from the first Pause popup on makes the paused screen the first one seen.
			string paused = output.Substring(output.IndexOf("[Popup] Pause"));
			Assert.Contains("[Board] score 0", paused);
			Assert.Contains("brick Brick_7 at (-2.0, 4.0)", paused);
			Assert.Contains("[Board] score 450", output);
			Assert.Contains("Analytics - level_replay mode=stage level=1", output);
			// The last board dump follows the restart, so it must show the level's starting layout
			// again.
			string replayed = Game.After(output, "[Board]");
			Assert.Contains("[Board] score 0", replayed);
			Assert.Contains("at (0.0, 2.0) durability 3", replayed);
		}

		[Fact]
		public void HowToPlayFromThePauseScreenTurnsItsPages()
		{
			string output = Play("click Pause", "click HowToPlay", "wait 1", "screen", "click Next", "wait 0.5", "screen");

			// Cutting before the last HowToPlay popup keeps the first page, which has no Prev
			// button.
			string first = Game.After(output.Substring(0, output.LastIndexOf("[Popup] HowToPlay")), "[Popup] HowToPlay");
			Assert.Contains("text: Drag on the board to aim", first);
			Assert.DoesNotContain("button Prev", first);
			string second = Game.After(output, "[Popup] HowToPlay");
			Assert.Contains("text: Every hit takes one point off a brick", second);
			Assert.Contains("button Prev", second);
		}

		[Fact]
		public void ItemsBeforeALaunchArePaidFromTheInventoryAndResetTakesBackAFlyingTurn()
		{
			string output = Play("click LineBomb", "wait 1", "screen", "touch 540 1300", "release", "wait 0.3", "click Reset", "wait 2", "screen");

			Assert.Contains("use_item item=line_bomb", output);
			// Cutting at the reset log line isolates the board dumped right after the bomb.
			string bombed = Game.After(output.Substring(0, output.IndexOf("use_item item=reset")), "[Board]");
			Assert.DoesNotContain("Brick_0", bombed);
			Assert.Contains("brick Brick_3 at (0.0, 2.0) durability 3", bombed);
			string reset = Game.After(output, "[Board]");
			Assert.Contains("brick Brick_3 at (0.0, 2.0) durability 3", reset);
			// Brick_7 still at y 4.0 shows that the reset turn never scrolled the board.
			Assert.Contains("brick Brick_7 at (-2.0, 4.0)", reset);
		}

		[Fact]
		public void ABrickBrokenInATurnAndBroughtBackByResetBreaksAgainOnTheNextShot()
		{
			// Extra balls keep the launch going, so Reset is still open when the first ball breaks Brick_0.
			string[] shot = { "touch 540 1300", "drag 440 1300", "release", "wait 0.5" };
			string output = Play(new[] { "click AddBall", "wait 1" }.Concat(shot).Concat(new[] { "click Reset", "wait 2", "screen" }).Concat(shot).Concat(new[] { "screen" }).ToArray());

			// The second-to-last board follows Reset and shows Brick_0 back; the last, after the
			// same shot again, shows it broken for 10 points.
			string reset = Game.After(output.Substring(0, output.LastIndexOf("[Board]")), "[Board]");
			Assert.Contains("brick Brick_0 at (-1.0, 1.0) durability 1", reset);
			string again = Game.After(output, "[Board]");
			Assert.Contains("[Board] score 10", again);
			Assert.DoesNotContain("Brick_0", again);
		}

		[Fact]
		public void ResetWithoutTheItemOrEnoughGamePointsShowsNotEnoughMoney()
		{
			string[] shotAndReset = { "touch 540 1300", "release", "wait 0.3", "click Reset", "wait 2" };
			// Four rounds make 20 commands; Take(19) drops the final wait 2 so the fourth Reset's
			// outcome is read after only 0.5 seconds.
			string output = Play(Enumerable.Repeat(shotAndReset, 4).SelectMany(c => c).Take(19).Concat(new[] { "wait 0.5", "screen" }).ToArray());

			// Three logged uses mean the first three resets were paid with the item and the fourth
			// showed the Noti tip.
			Assert.Equal(3, output.Split("use_item item=reset").Length - 1);
			Assert.Contains("[Tip] Noti", output);
		}

		[Fact]
		public void SpeedUpAndRecoveryEndAFlyingTurnSooner()
		{
			string output = Play(FirstShot.Concat(new[] { "wait 0.5", "click SpeedUp", "wait 2.2", "screen", "wait 1", "touch 340 1260", "release", "wait 0.3", "click Recovery", "wait 1.5", "screen" }).ToArray());

			string sped = Game.After(output.Substring(0, output.LastIndexOf("[Board]")), "[Board]");
			// Matching only up to '3.' accepts Brick_7 anywhere mid-scroll, so the sped-up turn
			// ended within about 2.7 seconds of release.
			Assert.Contains("brick Brick_7 at (-2.0, 3.", sped);
			Assert.Contains("brick Brick_7 at (-2.0, 2.0)", Game.After(output, "[Board]"));
		}

		[Fact]
		public void ThePlayersItemsAreKeptAcrossARestart()
		{
			// Both runs share this folder, so the second sees what the first saved.
			string folder = Game.NewFolder();
			Game.Run(folder, Stage1.Concat(new[] { "click Bomb", "wait 1" }).ToArray());

			string output = Game.Run(folder, Stage1.Concat(new[] { "screen" }).ToArray());

			// Removing carriage returns lets the multi-line expected text match whatever line
			// endings the output uses.
			Assert.Contains("button Bomb\n  text: Bomb\n  text: x 1", Game.After(output, "[Hud] Play").Replace("\r", ""));
		}
	}
}
