/*
 * Checks the loading and title screens with command scripts run by Game.Run. Settings persistence
 * is checked by running twice in one folder and reading the PlayerPrefs.json saved there.
 */
using System.IO;
using Xunit;

namespace BBreaker.Tests
{
	public class StartTests
	{
		[Fact]
		public void LoadsThroughTheProgressSliderToTheTitleScreen()
		{
			string output = Game.Run(Game.NewFolder(), "wait 3", "screen", "wait 8", "screen");

			int loading = output.IndexOf("[Scene] Canvas");
			// Passing the output as the message prints it in full when no loading canvas appears.
			Assert.True(loading >= 0, output);
			// Only text after the loading canvas is searched for a percentage with one decimal,
			// such as 42.5 %.
			Assert.Matches(@"text: \d+\.\d %", output.Substring(loading));
			string title = Game.After(output, "[Hud] Intro");
			Assert.Contains("button Start", title);
			Assert.Contains("button Setting", title);
		}

		[Fact]
		public void SettingTogglesPersistAcrossARestart()
		{
			string folder = Game.NewFolder();
			Game.Run(folder, "wait 11", "click Setting", "wait 1", "click Sound", "click Vibration");

			string output = Game.Run(folder, "wait 11", "click Setting", "wait 1", "screen");

			string setting = Game.After(output, "[Popup] Setting");
			Assert.Contains("toggle Sound [off]", setting);
			Assert.Contains("toggle Vibration [on]", setting);
			// Toggles are saved as 0 or 1 under their own keys.
			string prefs = File.ReadAllText(Path.Combine(folder, "persistent", "PlayerPrefs.json"));
			Assert.Contains("\"BBreaker.options.sound\": 0", prefs);
			Assert.Contains("\"BBreaker.options.vibration\": 1", prefs);
		}

		[Fact]
		public void AMalformedSaveIsReplacedByANewPlayerWhoseStartGoesIntoStageOne()
		{
			string folder = Game.NewFolder();
			Directory.CreateDirectory(Path.Combine(folder, "persistent"));
			// A player value that is not valid Base64 must not stop startup from making a new
			// player.
			File.WriteAllText(Path.Combine(folder, "persistent", "PlayerPrefs.json"), "{\"bbreaker.player\": \"not base64!\"}");

			string output = Game.Run(folder, "wait 8", "click Start", "wait 5", "screen");

			Assert.Contains("text: Stage 1", Game.After(output, "[Hud] Play"));
		}

		[Fact]
		public void BackKeyOnTheTitleOpensQuitWhoseQuitButtonEndsTheProgram()
		{
			string output = Game.Run(Game.NewFolder(), "wait 11", "key escape", "wait 1", "screen", "click Quit", "screen");

			Assert.Contains("button Quit", Game.After(output, "[Popup] Quit"));
			// The trailing screen command must add nothing after the quit line for this to pass.
			Assert.EndsWith("Application.Quit", output.TrimEnd());
		}

		[Fact]
		public void BackKeyClosesAnOpenPopupBeforeOfferingToQuit()
		{
			string output = Game.Run(Game.NewFolder(), "wait 11", "click Setting", "wait 1", "key escape", "wait 1", "screen");

			// Nothing after the title HUD may be a popup, so Escape closed Setting without opening
			// Quit.
			Assert.DoesNotContain("[Popup]", Game.After(output, "[Hud] Intro"));
		}
	}
}
