/*
 * Each test plays a returning player's round, with or without a login, and checks what the
 * achievement system does as stored counts change over frames. It checks which submissions and log
 * events Play.Called records, how the unlock banner slides in and hides, and what partial progress
 * is kept in the preferences.
 */
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class AchievementTests
{
	/// <summary>
	/// Starts the session, logs in only when asked, begins a round and pauses the spawner with
	/// 1000, then hands back the achievement system that the tests drive.
	/// </summary>
	static AchievementSystem Playing(bool loggedIn)
	{
		Play.Start(returning: true);
		if (loggedIn) Host.Login("openfeint");
		Play.StartRound();
		Play.Manager<GameManager>().GetSpawner().PauseSpawns(1000);
		return Play.Manager<AchievementManager>().achievementSystem;
	}

	[Fact]
	public void ACountReachedIsReportedQueuedAndSlidInAsABanner()
	{
		var acs = Playing(true);
		Assert.Equal(1, Prefs.GetInt("OpenFeintEnabled"));
		Prefs.SetInt("GamesPlayed", 2);
		Host.Frames(10);
		Assert.True(Play.Called("OpenFeint.SubmitAchievement 1001"));
		Assert.True(Play.Called("Flurry.logEventWithParameters Unlocked Achievement {Achievement=Played two games}"));
		Assert.Equal("Played two games", acs.achievementText.text);
		// Forty more frames move the banner's offset past -100 with its text shown;
		// showAchievement then clears within 300 frames and the text is hidden.
		Host.Frames(40);
		Assert.True(acs.achievementOffset.x < -100);
		Assert.True(Play.Text("Played two games").renderer.isVisible);
		Assert.True(Play.Until(() => !acs.showAchievement, 300));
		Assert.False(Play.Text("Played two games").renderer.isVisible);
	}

	[Fact]
	public void ATimeIsReportedOnceReachedAndTheRoundTimeSubmittedAtGameOver()
	{
		Playing(true);
		var gm = Play.Manager<GameManager>();
		// Starting from a timer of 9, 1002 is not reported after 10 frames but is after 40, and
		// game over submits a round time of 10.
		gm.GameTimer = 9;
		Host.Frames(10);
		Assert.False(Play.Called("OpenFeint.SubmitAchievement 1002"));
		Host.Frames(30);
		Assert.True(Play.Called("OpenFeint.SubmitAchievement 1002"));
		gm.SetGameOver();
		Assert.True(Play.Called("OpenFeint.SubmitScore bubblegumOdysseyNormal 10"));
	}

	[Fact]
	public void NothingIsReportedUntilTheUserLogsIn()
	{
		Playing(false);
		Prefs.SetInt("GamesPlayed", 2);
		Host.Frames(10);
		Assert.False(Play.Called("OpenFeint.SubmitAchievement"));
		Play.Manager<GameManager>().SetGameOver();
		Assert.False(Play.Called("OpenFeint.SubmitScore"));
		Host.Login("openfeint");
		// Reset and Play begin a new round after the login, and this time the two games played are
		// reported as 1001.
		Play.Manager<GameManager>().Reset();
		Play.Manager<GameManager>().Play();
		Host.Frames(10);
		Assert.True(Play.Called("OpenFeint.SubmitAchievement 1001"));
	}

	[Fact]
	public void ClearedAchievementsAreCheckedNoMore()
	{
		Playing(true).ClearAchievements();
		Host.Frames(2);
		Prefs.SetInt("GamesPlayed", 2);
		Host.Frames(10);
		Assert.False(Play.Called("OpenFeint.SubmitAchievement"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PartialProgressAddsUpToTheAchievement()
	{
		Playing(true);
		var games = Play.Manager<AchievementManager>().achievementSystem.globalAchievements[0].GetComponent<CountAchievement>();
		games.percent = 50;
		games.Reset();
		Prefs.SetInt("GamesPlayed", 1);
		Host.Frames(10);
		// After one game, the progress stored under 1001 is 50, and nothing is submitted.
		Assert.Equal(50, Prefs.GetFloat("1001"));
		Assert.False(Play.Called("OpenFeint.SubmitAchievement"));
		games.wasReported = false;
		Prefs.SetInt("GamesPlayed", 2);
		Host.Frames(10);
		Assert.True(Play.Called("OpenFeint.SubmitAchievement 1001"));
	}
}
