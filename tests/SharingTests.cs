/*
 * Checks the social and leaderboard calls the game makes, counted by prefix in ServiceLog.Calls,
 * and, in a second class, pause behaviour. A share is requested by setting the Twitter or Facebook
 * pref to 1 and letting a few frames pass. The tests show a request is handled once, that at most
 * one tweet is posted per round, and that requests wait while the network is unreachable. The
 * pause tests click fixed screen spots and watch Time.timeScale ramp rather than jump.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class SharingTests
{
	static int Count(string prefix) => ServiceLog.Calls.Count(c => c.StartsWith(prefix));

	[Fact]
	public void ARequestPostsOneTweetARoundOrOpensTheFeedOrLoginDialog()
	{
		Play.Start(returning: true);
		Host.Login("twitter");
		Prefs.SetInt("Twitter", 1);
		Host.Frames(3);
		Assert.Equal(1, Count("Twitter.postUpdate I survived"));
		Assert.Equal(1, Prefs.GetInt("Tweeted"));
		// A second request in the same round posts nothing; only after StartRound does a further
		// request post again.
		Prefs.SetInt("Twitter", 1);
		Host.Frames(3);
		Assert.Equal(1, Count("Twitter.postUpdate"));
		Play.StartRound();
		Prefs.SetInt("Twitter", 1);
		Host.Frames(3);
		Assert.Equal(2, Count("Twitter.postUpdate"));
		// Before a Facebook login, the request only opens the login dialog.
		Prefs.SetInt("Facebook", 1);
		Host.Frames(3);
		Assert.Equal(1, Count("Facebook.showLoginDialog"));
		Host.Login("facebook");
		Prefs.SetInt("Facebook", 1);
		Host.Frames(3);
		Assert.Equal(1, Count("Facebook.showDialog feed"));
		// Extra frames with no new request open no second feed dialog.
		Host.Frames(3);
		Assert.Equal(1, Count("Facebook.showDialog feed"));
	}

	[Fact]
	public void TheFlagsFollowTheNetworkAndARequestIsHandledOnceItComesBack()
	{
		Play.Start(returning: true);
		Host.Login("twitter");
		// While the network is unreachable, both flags read 1 and a Twitter request stays pending
		// until the network returns.
		Host.SetReachable(false);
		Host.Frames(40);
		Assert.Equal(1, Prefs.GetInt("Tweeted"));
		Assert.Equal(1, Prefs.GetInt("Facebooked"));
		Prefs.SetInt("Twitter", 1);
		Host.Frames(3);
		Assert.Equal(0, Count("Twitter.postUpdate"));
		Host.SetReachable(true);
		Host.Frames(40);
		Assert.Equal(0, Prefs.GetInt("Facebooked"));
		Assert.Equal(1, Count("Twitter.postUpdate"));
	}

	[Fact]
	public void OpenFeintStartsOnceASessionAfterTheTutorial()
	{
		Play.Start();
		Host.Frames(60);
		Assert.Equal(0, Count("OpenFeint.Init"));
		Prefs.SetInt("TutorialOn", 0);
		// Once the tutorial is off, the OpenFeint.Init call comes once; a later round in the same
		// session adds none.
		Play.Manager<GameManager>().Reset();
		Host.Frames(30);
		Assert.Equal(1, Count("OpenFeint.Init"));
		Play.StartRound();
		Play.Manager<GameManager>().SetGameOver();
		Play.Manager<GameManager>().Reset();
		Play.Manager<GameManager>().Play();
		Host.Frames(30);
		Assert.Equal(1, Count("OpenFeint.Init"));
	}
}

public class PauseTests
{
	[Fact]
	public void ThePauseButtonSlowsTimeToAStopAndResumeRampsItBack()
	{
		Play.Round();
		var menu = Play.Manager<MainMenu>();
		Play.Click(30, 30);
		Assert.True(menu.paused);
		// Time.timeScale eases down, so the test waits up to 200 frames for it to reach 0.
		Assert.True(Play.Until(() => Time.timeScale == 0, 200));
		Play.Click(480, 320);
		Assert.False(menu.paused);
		Assert.True(Play.Until(() => Time.timeScale == 1, 300));
		Host.Key(KeyCode.Pause);
		Host.Frame();
		Assert.True(menu.paused);
	}

	[Fact]
	public void RetryAndEscapeWorkFromThePause()
	{
		Play.Round();
		var gm = Play.Manager<GameManager>();
		Play.Click(30, 30);
		Host.Frames(30);
		Play.Click(750, 590);
		Assert.False(Play.Manager<MainMenu>().paused);
		Assert.True(gm.IsPlaying());
		// Retry from the pause restarts the round, so its timer is back under one second.
		Assert.True(gm.GameTimer < 1);
		Host.Frames(60);
		Play.Click(30, 30);
		Host.Frames(30);
		Play.Click(900, 595);
		Assert.False(gm.IsPlaying());
		Assert.Equal(1, Prefs.GetInt("ThemeMenu"));
	}

	[Fact]
	public void LosingFocusPausesARunButNotATutorial()
	{
		Play.Start();
		Host.Frames(5);
		// During the forced tutorial, losing focus leaves the game unpaused; in a round it pauses.
		Host.Pause(true);
		Host.Frame();
		Assert.False(Play.Manager<MainMenu>().paused);
		Play.Round();
		Host.Pause(true);
		Host.Frame();
		Assert.True(Play.Manager<MainMenu>().paused);
	}
}
