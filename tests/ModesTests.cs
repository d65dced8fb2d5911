/*
 * Plays the Classic and 100-ball modes from a folder in which a first run has already cleared
 * stage 1, so the modes can be picked from the Lobby. A later run in that folder begins with the
 * Lobby commands, then picks a mode, then plays turns made by Turns, which repeats FastTurn so
 * that each turn ends at once through Recovery. Saved state is checked by a further run in the
 * same folder: the best level or score, and a paused Classic game that is offered back.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace BBreaker.Tests
{
	public class ModesTests
	{
		// From a cleared player's start: the Lobby, with the new day's DailyReward closed.
		private static readonly string[] Lobby = { "wait 8", "click Start", "wait 3", "click Close", "wait 1" };
		// A turn shot into the left corner and recalled at once.
		private static readonly string[] FastTurn = { "touch 540 1300", "drag 60 420", "release", "click Recovery", "wait 2" };

		/// <summary>
		/// Repeats the five FastTurn commands, so Turns(3) gives 15 commands.
		/// </summary>
		private static string[] Turns(int count)
		{
			return Enumerable.Repeat(FastTurn, count).SelectMany(c => c).ToArray();
		}

		/// <summary>
		/// Only the folder is kept; the first run's output is not read.
		/// </summary>
		private static string ClearedFolder()
		{
			string folder = Game.NewFolder();
			Game.Run(folder, LobbyTests.ClearStage1AndGoHome);
			return folder;
		}

		/// <summary>
		/// Classic starts at Level 1 and after three turns shows Level 4, with at least one brick
		/// of durability 4.
		/// </summary>
		[Fact]
		public void ClassicModeClimbsALevelEachTurnWithBricksAsDurableAsTheLevel()
		{
			string output = Game.Run(ClearedFolder(), Lobby.Concat(new[] { "click Classic", "wait 3", "screen" }).Concat(Turns(3)).Concat(new[] { "screen" }).ToArray());

			// Before the last Play dump, the last one left is the dump taken right after starting.
			Assert.Contains("text: Level 1", Game.After(output.Substring(0, output.LastIndexOf("[Hud] Play")), "[Hud] Play"));
			string later = Game.After(output, "[Hud] Play");
			Assert.Contains("text: Level 4", later);
			Assert.Contains("durability 4", later);
		}

		/// <summary>
		/// Nine quick turns bring the ClassicResult popup with the level reached, and a new Classic
		/// game in the same folder shows that level as Best Level.
		/// </summary>
		[Fact]
		public void AClassicGameEndsInItsResultAndTheBestLevelIsKept()
		{
			string folder = ClearedFolder();
			string output = Game.Run(folder, Lobby.Concat(new[] { "click Classic", "wait 3" }).Concat(Turns(9)).Concat(new[] { "click No", "wait 3", "screen" }).ToArray());

			string level = Regex.Match(Game.After(output, "[Popup] ClassicResult"), @"text: Level (\d+)").Groups[1].Value;
			Assert.NotEqual("", level);
			Assert.Contains("button Retry", Game.After(output, "[Popup] ClassicResult"));
			string again = Game.Run(folder, Lobby.Concat(new[] { "click Classic", "wait 3", "screen" }).ToArray());
			Assert.Contains("text: Best Level " + level, Game.After(again, "[Hud] Play"));
		}

		/// <summary>
		/// A Classic game paused after a Line Bomb and two turns is offered back through a Message
		/// on the next run. Right resumes it with the same score and the same non-moving bricks.
		/// </summary>
		[Fact]
		public void AClassicGameLeftInTheBackgroundIsResumedFromTheLobbyWithItsBoardAndScore()
		{
			string folder = ClearedFolder();
			string first = Game.Run(folder, Lobby.Concat(new[] { "click Classic", "wait 3", "click LineBomb", "wait 2" }).Concat(Turns(2)).Concat(new[] { "screen", "pause", "wait 1" }).ToArray());

			string output = Game.Run(folder, Lobby.Concat(new[] { "screen", "click Right", "wait 3", "screen" }).Concat(Turns(9)).Concat(new[] { "click No", "wait 3", "screen" }).ToArray());
			Assert.Contains("Do you want to continue it?", Game.After(output, "[Popup] Message"));
			string before = Game.After(first, "[Hud] Play");
			int resumed = output.IndexOf("[Hud] Play");
			// The resumed board is the dump from the first Play header to the next one, made just
			// after Right.
			string after = output.Substring(resumed, output.IndexOf("[Hud] Play", resumed + 1) - resumed);
			string score = Regex.Match(before, @"\[Board\] score (\d+)").Groups[1].Value;
			Assert.Contains("[Board] score " + score, after);
			// No brick breaks after the resume, so the result keeps the stored game's score.
			Assert.Contains("text: Score " + score, Game.After(output, "[Popup] ClassicResult"));
			// Moving bricks go on moving; every other brick is where it was, as durable as it was.
			string pattern = @"brick (?!Moving)\S+ (at \(.*)";
			// The lookahead skips bricks whose kind starts with Moving; the rest are compared by
			// their text from "at" onward and sorted, so the order in which they are printed does
			// not matter.
			Assert.Equal(Regex.Matches(before, pattern).Select(m => m.Groups[1].Value).OrderBy(b => b), Regex.Matches(after, pattern).Select(m => m.Groups[1].Value).OrderBy(b => b));
		}

		/// <summary>
		/// One drag fires the whole volley, and after wait 15 the Ball100Result shows a score equal
		/// to its best; the next run's Play HUD shows that same best.
		/// </summary>
		[Fact]
		public void HundredBallModePlaysOneVolleyIntoItsResultWhoseBestScoreIsKept()
		{
			string folder = ClearedFolder();
			string output = Game.Run(folder, Lobby.Concat(new[] { "click Ball100", "wait 3", "touch 540 1300", "drag 500 1300", "release", "wait 15", "screen" }).ToArray());

			string result = Game.After(output, "[Popup] Ball100Result");
			string best = Regex.Match(result, @"text: Best Score ([\d,]+)").Groups[1].Value;
			Assert.NotEqual("", best);
			Assert.Contains("text: Score " + best, result);
			string again = Game.Run(folder, Lobby.Concat(new[] { "click Ball100", "wait 3", "screen" }).ToArray());
			Assert.Contains("text: Best Score " + best, Game.After(again, "[Hud] Play"));
		}
	}
}
