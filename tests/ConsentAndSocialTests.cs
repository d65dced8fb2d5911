/*
 * Drives the game as separate processes through Game.Run or Game.RunWithLocale, each in its own
 * working folder, and checks what it prints: screen dumps, where a Hud line is followed by its
 * popups, and log lines such as OpenURL, [GPGS], [Haptic] and [Facebook]. Game.After cuts the
 * output at the last copy of a marker, so a test that screens twice first trims the output before
 * the later dump to read the earlier one. Running again in the same folder checks what was saved
 * under its persistent folder, such as the consent choice.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace BBreaker.Tests
{
	public class ConsentAndSocialTests
	{
		/// <summary>
		/// In a German locale the EUStipulation popup opens, and its Confirm stays inactive until
		/// the Allow toggle is on.
		/// </summary>
		[Fact]
		public void AnEuPlayerMustAllowTheTermsBeforeConfirmingAndIsNotAskedAgain()
		{
			string folder = Game.NewFolder();
			string output = Game.RunWithLocale("de_DE.UTF-8", folder, "wait 11", "screen", "click Confirm", "click Allow", "click Confirm", "wait 1", "screen");

			// Cutting at the refusal of the first Confirm leaves only the first screen, so After
			// reads the popup as it was first shown.
			Assert.Contains("toggle Allow [off]", Game.After(output.Substring(0, output.IndexOf("no active button")), "[Popup] EUStipulation"));
			Assert.Contains("no active button or toggle named Confirm", output);
			Assert.DoesNotContain("[Popup]", Game.After(output, "[Hud] Intro"));
			// The choice is saved under the folder's persistent data, so a second run in the same
			// folder does not ask again.
			Assert.Contains("\"BBreaker.options.terms\": 1", File.ReadAllText(Path.Combine(folder, "persistent", "PlayerPrefs.json")));
			Assert.DoesNotContain("EUStipulation", Game.RunWithLocale("de_DE.UTF-8", folder, "wait 11", "screen"));
		}

		/// <summary>
		/// In a Korean locale, turning on AgreeTerms alone brings no message; the agreement message
		/// appears only once AgreePrivacy is on as well.
		/// </summary>
		[Fact]
		public void AKoreanPlayerAgreesOnceEveryToggleIsOn()
		{
			string output = Game.RunWithLocale("ko_KR.UTF-8", Game.NewFolder(), "wait 11", "click AgreeTerms", "wait 1", "screen", "click AgreePrivacy", "wait 1", "screen");

			// Up to the last screen's Intro header only the first screen is left, the one taken
			// after AgreeTerms alone.
			Assert.DoesNotContain("[Popup] Message", output.Substring(0, output.LastIndexOf("[Hud] Intro")));
			Assert.Contains("text: You agreed to the Terms of Service", Game.After(output, "[Popup] Message"));
		}

		/// <summary>
		/// Withdrawing from Setting brings the EU popup back, with Allow reset to off.
		/// </summary>
		[Fact]
		public void WithdrawingConsentInTheEuAsksForItAgain()
		{
			string output = Game.RunWithLocale("de_DE.UTF-8", Game.NewFolder(), "wait 11", "click Allow", "click Confirm", "wait 1",
				"click Setting", "wait 1", "click WithdrawConsent", "wait 1", "click Withdraw", "wait 1", "screen");

			Assert.Contains("toggle Allow [off]", Game.After(output, "[Popup] EUStipulation"));
		}

		/// <summary>
		/// Both runs play the same shots after their own opening, with Stage1's first command
		/// dropped; only the second turns Vibration on in Setting first, and only it may print
		/// [Haptic] lines.
		/// </summary>
		[Fact]
		public void BreakingBricksVibratesOnlyWithTheVibrationSettingOn()
		{
			string[] play = StagePlayTests.Stage1.Skip(1).Concat(StagePlayTests.FirstShot).Concat(new[] { "wait 3" }).ToArray();
			string off = Game.Run(Game.NewFolder(), new[] { "wait 11" }.Concat(play).ToArray());
			string on = Game.Run(Game.NewFolder(), new[] { "wait 11", "click Setting", "wait 1", "click Vibration", "click Close", "wait 1" }.Concat(play).ToArray());

			Assert.DoesNotContain("[Haptic]", off);
			Assert.Contains("[Haptic] MediumImpact", on);
		}

		/// <summary>
		/// Each link prints an OpenURL line; Review leads to the Android store page, and Supporters
		/// opens a popup with a Close button.
		/// </summary>
		[Fact]
		public void TheSettingLinksOpenTheirPagesAndSupportersOpensItsView()
		{
			string output = Game.Run(Game.NewFolder(), "wait 11", "click Setting", "wait 1", "click FanPage", "click Review", "click PrivacyPolicy", "click Supporters", "wait 1", "screen");

			Assert.Contains("OpenURL: https://example.com/bbreaker/fanpage", output);
			Assert.Contains("OpenURL: https://example.com/bbreaker/store/android", output);
			Assert.Contains("OpenURL: https://example.com/bbreaker/privacy", output);
			Assert.Contains("button Close", Game.After(output, "[Popup] Supporter"));
		}

		/// <summary>
		/// After signing out, the Setting popup offers SignIn instead of SignOut, and signing in
		/// brings SignOut back.
		/// </summary>
		[Fact]
		public void SigningOutAndInSwitchesTheSettingButtons()
		{
			string output = Game.Run(Game.NewFolder(), "wait 11", "click Setting", "wait 1", "click SignOut", "wait 1", "screen", "click SignIn", "wait 1", "screen");

			Assert.Contains("[GPGS] Signed out.", output);
			// Cutting before the last Setting dump and then taking the last one left gives the
			// first dump, which was made while signed out.
			string signedOut = Game.After(output.Substring(0, output.LastIndexOf("[Popup] Setting")), "[Popup] Setting");
			Assert.Contains("button SignIn", signedOut);
			Assert.DoesNotContain("button SignOut", signedOut);
			Assert.Contains("button SignOut", Game.After(output, "[Popup] Setting"));
		}

		/// <summary>
		/// A remote version above the installed one, here 9.9.9 in remote_config.json in the
		/// working folder, shows an Update button; the Right button of its message opens the store,
		/// and that is the last line printed.
		/// </summary>
		[Fact]
		public void ANewerRemoteVersionShowsTheUpdateButtonWhichAsksAndOpensTheStore()
		{
			string folder = Game.NewFolder();
			File.WriteAllText(Path.Combine(folder, "remote_config.json"), "{\"version_android\": \"9.9.9\"}");
			string output = Game.Run(folder, "wait 11", "click Update", "wait 1", "screen", "click Right");

			Assert.Contains("text: A new version is available.", Game.After(output, "[Popup] Message"));
			Assert.EndsWith("OpenURL: https://example.com/bbreaker/store/android", output.TrimEnd());
			// Without that file, a fresh folder shows no Update button.
			Assert.DoesNotContain("button Update", Game.Run(Game.NewFolder(), "wait 11", "screen"));
		}

		/// <summary>
		/// The escape key opens the quit dialog, whose MoreGames and Promo buttons each open an
		/// Android page.
		/// </summary>
		[Fact]
		public void TheQuitDialogsMoreGamesAndAppLinkButtonsOpenTheirPages()
		{
			string output = Game.Run(Game.NewFolder(), "wait 11", "key escape", "wait 1", "click MoreGames", "click Promo");

			Assert.Contains("OpenURL: https://example.com/bbreaker/moregames/android", output);
			Assert.Contains("OpenURL: https://example.com/bbreaker/promo/android", output);
		}

		/// <summary>
		/// Share writes result_share.png under the folder's persistent data and prints the share
		/// text and the file path; the file is still there after the process exits.
		/// </summary>
		[Fact]
		public void TheLobbysShareButtonLeavesTheScreenshotAndSharesItWithTheText()
		{
			string folder = Game.NewFolder();
			string output = Game.Run(folder, LobbyTests.ClearStage1AndGoHome.Concat(new[] { "click Close", "wait 1", "click Share", "wait 2" }).ToArray());

			Assert.Contains("Text: Can you beat my score?", output);
			Assert.Contains("File: " + Path.Combine(folder, "persistent", "result_share.png"), output);
			Assert.True(File.Exists(Path.Combine(folder, "persistent", "result_share.png")));
		}

		/// <summary>
		/// With the player signed out, Leaderboards first signs in and then shows the leaderboard,
		/// and Achievements opens afterwards.
		/// </summary>
		[Fact]
		public void LeaderboardsFromTheLobbySignInFirstWhenSignedOut()
		{
			string output = Game.Run(Game.NewFolder(), LobbyTests.ClearStage1AndGoHome.Concat(new[] { "click Close", "wait 1", "click Setting", "wait 1", "click SignOut",
				"wait 1", "click Close", "wait 1", "click Leaderboards", "wait 2", "click Achievements", "wait 1" }).ToArray());

			string after = output.Substring(output.IndexOf("[GPGS] Signed out."));
			// Removing carriage returns lets this two-line check also hold with Windows line
			// endings.
			Assert.Contains("[GPGS] Signed in.\n[GPGS] Leaderboard UI shown.", after.Replace("\r", ""));
			Assert.Contains("[GPGS] Achievements UI shown.", after);
		}

		/// <summary>
		/// Splitting on the message gives one piece more than it occurs, so three pieces mean 2:
		/// one activation at start and one on resume.
		/// </summary>
		[Fact]
		public void FacebookActivatesTheAppAtStartAndOnResume()
		{
			string output = Game.Run(Game.NewFolder(), "wait 11", "pause", "resume", "wait 1");

			Assert.Equal(2, output.Split("[Facebook] App activated.").Length - 1);
		}
	}
}
