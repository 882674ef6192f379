/*
 * Drives whole rounds through the Play and Host helpers and checks what a finished round leaves in
 * the PlayerPrefs store: play count, best time per difficulty, points and the on-screen messages.
 * Most tests start with Play.Start(returning: true) and then Play.StartRound(). PointsFor builds
 * on that setup: it forces a shot count by reflection and ends the round at once with SetGameOver,
 * so the points can be probed for a chosen time, shot count, difficulty and starting balance. The
 * retry and escape tests click fixed screen positions on the game-over screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class RoundTests
{
	[Fact]
	public void ARoundCountsAndABallStrikingTheCannonEndsItWithTheScoreAndPoints()
	{
		// Unlike a bare Play.Start(), which opens the forced tutorial in TutorialTests, this
		// starts as a returning player.
		Play.Start(returning: true);
		Play.StartRound();
		var gm = Play.Manager<GameManager>();
		Assert.True(gm.IsPlaying());
		Assert.Equal(1, Prefs.GetInt("bubblegumOdysseyPlaycount"));
		Assert.True(Play.Called("Flurry.logEventWithParameters Played Game"));
		// A hundred host frames read as three seconds on the round clock.
		Host.Frames(100);
		Assert.Equal("0:03", gm.TimerText.text);
		// Setting the timer directly makes the round 70 seconds long. The score message renders
		// that as 1 min, 10 sec, and with no shots fired it pays 130 points.
		gm.GameTimer = 70;
		Play.DropBallOnCannon();
		Host.Frames(30);
		Assert.True(gm.IsGameOver());
		Assert.Equal(70, Prefs.GetInt("SystemHighTimebubblegumOdysseyBoard0"));
		Assert.Equal(130, Prefs.GetInt("Points"));
		Assert.Equal("1 min, 10 sec - BEST: 1 min, 10 sec", gm.scoreMessage.text);
		Host.Frames(60);
		// The on-screen points figure is only checked to land within 130 to 132, not on an exact
		// value.
		Assert.InRange(int.Parse(gm.pointsMessages[0].text), 130, 132);
		Assert.True(Play.Called("Etcetera.showAlert You've just earned 130 balls!"));
	}

	[Fact]
	public void ABallFromBelowDoesNotEndTheRound()
	{
		Play.Start(returning: true);
		Play.StartRound();
		Host.Frames(100);
		var ball = Play.DropBallOnCannon();
		// The ball is placed 130 units under the Gun and rises with gravity off, so it reaches the
		// cannon from below and the round must still be playing.
		ball.transform.position = GameObject.Find("Gun").transform.position - new Vector3(0, 130, 0);
		ball.rigidbody.velocity = new Vector3(0, 100, 0);
		ball.rigidbody.useGravity = false;
		Host.Frames(20);
		Assert.True(Play.Manager<GameManager>().IsPlaying());
	}

	static int PointsFor(float seconds, int bullets, int difficulty = 0, int before = 0)
	{
		Play.Start(returning: true);
		Prefs.SetInt("DifficultyMode", difficulty);
		Play.StartRound();
		Prefs.SetInt("Points", before);
		// The round's shots, as if fired (the next test fires them for real).
		typeof(GunScript).GetField("lightBulletsFired", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(GameObject.Find("Gun").GetComponent<GunScript>(), bullets);
		var gm = Play.Manager<GameManager>();
		gm.GameTimer = seconds;
		// SetGameOver credits the round's points to the stored total, so the difference from the
		// starting balance is what this round paid.
		gm.SetGameOver();
		return Prefs.GetInt("Points") - before;
	}

	[Fact]
	public void PointsPayTheTimeTheMinutesSquaredAndABonusForFewBullets()
	{
		// At 130 seconds, 200 shots pay 170, and fewer shots pay more: 220 for 150 shots and 270
		// for none.
		Assert.Equal(50, PointsFor(57, 0));
		Assert.Equal(270, PointsFor(130, 0));
		Assert.Equal(170, PointsFor(130, 200));
		Assert.Equal(220, PointsFor(130, 150));
	}

	[Fact]
	public void TheRoundsOwnShotsDecideTheFewBulletsBand()
	{
		Play.Round();
		Prefs.SetInt("Points", 0);
		Host.Touch(Screen.width / 2f, 600);
		Host.Hold("Fire");
		Host.Frames(190);
		Host.Let("Fire");
		var gm = Play.Manager<GameManager>();
		gm.GameTimer = 70;
		gm.SetGameOver();
		Assert.InRange(Prefs.GetInt("LightBullets"), 60, 89);
		// 70 for the time, 10 for the minute squared, 25 for 60 to 89 shots in a minute; cut to tens.
		Assert.Equal(100, Prefs.GetInt("Points"));
	}

	[Fact]
	public void DifficultyScalesThePointsAndTheTotalIsClamped()
	{
		// The 170 of mode 0 becomes 250 in mode 1 and 340, exactly double, in mode 2.
		Assert.Equal(250, PointsFor(130, 200, 1));
		Assert.Equal(340, PointsFor(130, 200, 2));
		// With 99990 already banked, the total is clamped at 99999, so only 9 of the round's 170
		// points land.
		Assert.Equal(99999 - 99990, PointsFor(130, 200, 0, 99990));
	}

	[Fact]
	public void TheBestTimeIsKeptPerDifficultyAndOnlyRaised()
	{
		Play.Start(returning: true);
		Play.StartRound();
		var gm = Play.Manager<GameManager>();
		// A worse time of 40 leaves the stored 50 in place. The key ends in the difficulty mode,
		// so mode 1 writes Board1.
		Prefs.SetInt("SystemHighTimebubblegumOdysseyBoard0", 50);
		gm.GameTimer = 40;
		gm.SetGameOver();
		Assert.Equal(50, Prefs.GetInt("SystemHighTimebubblegumOdysseyBoard0"));
		Assert.Equal("0 min, 40 sec - BEST: 0 min, 50 sec", gm.scoreMessage.text);
		Prefs.SetInt("DifficultyMode", 1);
		// Reset followed by Play starts a fresh round on the same manager without another
		// StartRound.
		gm.Reset();
		gm.Play();
		gm.GameTimer = 40;
		gm.SetGameOver();
		Assert.Equal(40, Prefs.GetInt("SystemHighTimebubblegumOdysseyBoard1"));
	}

	[Fact]
	public void RetryAndEscapeFromGameOverResetTheRound()
	{
		Play.Start(returning: true);
		Play.StartRound();
		var gm = Play.Manager<GameManager>();
		gm.SetGameOver();
		Host.Frames(40);
		// The retry button counts as a new play and raises the count to 2. The escape button
		// leaves the round altogether and opens the theme menu.
		Play.Click(750, 620);
		Assert.True(gm.IsPlaying());
		Assert.Equal(2, Prefs.GetInt("bubblegumOdysseyPlaycount"));
		gm.SetGameOver();
		Host.Frames(40);
		Play.Click(930, 625);
		Assert.False(gm.IsGameOver() || gm.IsPlaying());
		Assert.Equal(1, Prefs.GetInt("ThemeMenu"));
	}
}
