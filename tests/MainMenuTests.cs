/*
 * Clicks the main menu's buttons at fixed screen points for a returning player and checks the
 * flags each stores, the screens opened and the alert, web view and OpenFeint calls logged in
 * ServiceLog.
 */
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class MainMenuTests
{
	[Fact]
	public void PlayOpensTheThemeCarouselInInfiniteMode()
	{
		Play.Start(returning: true);
		Host.Frames(30);
		Assert.True(Play.Drawn("play"));
		// Play at (850, 40) stores Infinite as well as ThemeMenu.
		Play.Click(850, 40);
		Assert.Equal(1, Prefs.GetInt("ThemeMenu"));
		Assert.Equal(1, Prefs.GetInt("Infinite"));
		Host.Frames(10);
		Assert.True(Play.Drawn("bubblegumOdysseySlide"));
	}

	[Fact]
	public void OptionsAndTutorialButtonsOpenTheirScreens()
	{
		Play.Start(returning: true);
		Host.Frames(30);
		Play.Click(850, 100);
		Assert.Equal(1, Prefs.GetInt("Options"));
		Assert.True(Play.Manager<OptionsMenu>().showing);
		Host.Frames(30);
		Play.Click(480, 120);
		Host.Frame();
		Assert.Equal(0, Prefs.GetInt("Options"));
		Host.Frames(40);
		Play.Click(800, 620);
		Assert.Equal(1, Prefs.GetInt("TutorialOn"));
	}

	[Fact]
	public void LinksOpenOnlyWhenANetworkIsReachable()
	{
		Play.Start(returning: true);
		Host.Frames(30);
		// With no network neither link does anything; once reachable, one opens a URL and the
		// other a web view, so exactly one URL is recorded.
		Host.SetReachable(false);
		Play.Click(940, 620);
		Play.Click(880, 620);
		Assert.Empty(Application.openedUrls);
		Assert.False(Play.Called("Etcetera.showWebView"));
		Host.SetReachable(true);
		Play.Click(940, 620);
		Play.Click(880, 620);
		Assert.Single(Application.openedUrls);
		Assert.True(Play.Called("Etcetera.showWebView"));
	}

	[Fact]
	public void LeaderboardsAndAchievementsUseOpenFeintWhenLoggedInElseTheDashboardOrAnAlert()
	{
		Play.Start(returning: true);
		Host.Login("gamecenter");
		Host.Frames(30);
		// Logged in to Game Center, the first tap shows the OpenFeint alert while unreachable and
		// the second opens the dashboard once reachable; after an openfeint login the same taps
		// launch the leaderboards and achievements.
		Host.SetReachable(false);
		Play.Click(850, 100);
		Assert.True(Play.Called("Etcetera.showAlert OpenFeint"));
		Host.SetReachable(true);
		Play.Click(850, 150);
		Assert.True(Play.Called("OpenFeint.OpenDashboard"));
		Host.Login("openfeint");
		Play.Click(850, 100);
		Play.Click(850, 150);
		Assert.True(Play.Called("OpenFeint.LaunchLeaderboards"));
		Assert.True(Play.Called("OpenFeint.LaunchAchievements"));
	}

	[Fact]
	public void MuteSavesTheVolumeAndUnmuteRestoresIt()
	{
		Play.Start(returning: true);
		Play.StartRound();
		// The mute at (920, 30) moves Volume 0.5 into LastVolume and stores 0; a second tap
		// restores 0.5.
		Play.Click(920, 30);
		Assert.Equal(1, Prefs.GetInt("Mute"));
		Assert.Equal(0f, Prefs.GetFloat("Volume"));
		Assert.Equal(0.5f, Prefs.GetFloat("LastVolume"));
		Play.Click(920, 30);
		Assert.Equal(0.5f, Prefs.GetFloat("Volume"));
	}

	[Fact]
	public void EscapeAsksToExitAndPausesARunningRound()
	{
		Play.Start(returning: true);
		Play.StartRound();
		Host.Key(KeyCode.Escape);
		Host.Frames(5);
		Assert.True(Play.Called("Etcetera.showAlert : Are you sure"));
		Assert.True(Play.Manager<MainMenu>().paused);
		Assert.Equal(0, Prefs.GetInt("ShouldPause"));
	}
}
