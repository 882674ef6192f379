/*
 * Walks the forced first-launch tutorial through its steps, failures and exits, and times a single
 * tutorial message. ForcedTutorial starts without returning: true and checks the prefs a first
 * launch sets. It then chooses touch controls and presses Go, which works only after a choice.
 * Each test then drives the tutorial ball and the fail menus with clicks at fixed screen points.
 * Finishing, or exiting from the fail menu, turns TutorialOn off and brings back the etherVision
 * theme.
 */
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class TutorialTests
{
	/// <summary>A first launch: the forced tutorial, with touch controls chosen.</summary>
	static TutorialManager ForcedTutorial()
	{
		Play.Start();
		Assert.Equal(1, Prefs.GetInt("TutorialOn"));
		Assert.Equal("tutorial", Prefs.GetString("CurrentTheme"));
		Assert.Equal(2, Prefs.GetInt("TiltMode"));
		// Ten seconds over the choice: the tutorial ball waits at the top, and nothing fails.
		Host.Frames(300);
		Assert.False(Play.Manager<GameManager>().IsGameOver());
		var tutorial = Play.Manager<TutorialManager>();
		// Go does nothing until a control is chosen.
		Play.Click(480, 480);
		Assert.False(tutorial.tiltTouchChosen);
		Play.Click(640, 320);
		Host.Frames(30);
		Play.Click(480, 480);
		Assert.True(Play.Until(() => tutorial.currMessage.text != "Tilt is recommended", 5));
		return tutorial;
	}

	[Fact]
	public void TheTutorialStepsOnAsTheBallIsHitThenSurvivesAndReturnsToThePreviousTheme()
	{
		var tutorial = ForcedTutorial();
		Assert.True(tutorial.tiltTouchChosen);
		Assert.Equal(0, Prefs.GetInt("ForceTutorial"));
		Assert.Equal("Touch: shoot the ball", tutorial.currMessage.text);
		// The ball comes down and holds above the cannon; the step waits for a shot.
		var ball = GameObject.Find("TutorialBall").GetComponent<TutorialBall>();
		Host.Frames(150);
		Assert.Equal(ball.endPosition, ball.transform.position);
		// While the ball holds over the cannon, BlockCannon reads 2, and the step message stays
		// until a shot lands.
		Assert.Equal(2, Prefs.GetInt("BlockCannon"));
		Assert.Equal("Touch: shoot the ball", tutorial.currMessage.text);
		Host.Touch(480, 600);
		Host.Hold("Fire");
		Assert.True(Play.Until(() => tutorial.currMessage.text == "Well done!", 200));
		Host.Let("Fire");
		Assert.True(Play.Until(() => tutorial.currMessage.launchSurvival, 200));
		Host.Frames(2);
		Assert.Equal("ClassicSpawner", Play.Manager<GameManager>().currentSpawnSystem.name);
		Assert.Equal(0, Prefs.GetInt("HideClock"));
		Assert.Equal(0, Prefs.GetInt("BlockCannon"));
		// Pausing spawns for 1000 keeps the survival stage from failing. The timer is pushed to
		// 34.9, so the stage ends within ten frames.
		Play.Manager<GameManager>().GetSpawner().PauseSpawns(1000);
		tutorial.survivalTimer = 34.9f;
		Host.Frames(10);
		Assert.Equal(0, Prefs.GetInt("TutorialOn"));
		Assert.Equal("etherVision", Prefs.GetString("CurrentTheme"));
	}

	[Fact]
	public void ATutorialLeftFromThePauseMenuLeavesNoBallHeldOnTheMainMenu()
	{
		ForcedTutorial();
		var ball = GameObject.Find("TutorialBall");
		Host.Frames(120);
		Assert.Equal(ball.GetComponent<TutorialBall>().endPosition, ball.transform.position);
		// Here the pause button is at (38, 38). Escaping from the pause must also send the held
		// tutorial ball below the screen.
		Play.Click(38, 38);
		Host.Frames(60);
		Play.Click(920, 595);
		Host.Frames(300);
		Assert.Equal(0, Prefs.GetInt("TutorialOn"));
		Assert.True(Play.Drawn("play"));
		Assert.True(ball.transform.position.y < -Screen.height, ball.transform.position.ToString());
	}

	[Fact]
	public void AFailedTutorialOffersContinueRestartAndExit()
	{
		var tutorial = ForcedTutorial();
		// A tutorial ball that was hit falls like any ball.
		var ball = Play.DropBallOnCannon();
		ball.GetComponent<TutorialBall>().wasHit = true;
		// The first failure shows failMessages[1] and sets HasFailed. Continue at (280, 320) then
		// resumes play and sets Tutorial to 1 from the 3 stored here.
		Assert.True(Play.Until(() => tutorial.failMessages[1].fadeAlpha >= 0.7f, 120));
		Assert.Equal(1, Prefs.GetInt("HasFailed"));
		ball.SetActive(false);
		Prefs.SetInt("Tutorial", 3);
		Play.Click(280, 320);
		Host.Frame();
		Assert.Equal(1, Prefs.GetInt("Tutorial"));
		Assert.True(Play.Manager<GameManager>().IsPlaying());
		Play.Manager<GameManager>().SetGameOver();
		// A later failure shows failMessages[3]. Restart brings back the control choice with
		// TutorialSelect 1 and Tutorial 0.
		Assert.True(Play.Until(() => tutorial.failMessages[3].fadeAlpha >= 0.7f, 120));
		// Restart: the controls menu again, and a step starts after Touch and Go.
		Play.Click(680, 320);
		Host.Frame();
		Assert.Equal(1, Prefs.GetInt("TutorialSelect"));
		Assert.Equal(0, Prefs.GetInt("Tutorial"));
		Assert.True(Play.Manager<GameManager>().IsPlaying());
		Host.Frames(30);
		Assert.True(Play.Until(() => !Play.Drawn("failed"), 90));
		Play.Click(640, 320);
		Host.Frames(30);
		Play.Click(480, 480);
		Assert.True(Play.Until(() => tutorial.currMessage.text == "Touch: shoot the ball", 5));
		Play.Manager<GameManager>().SetGameOver();
		// After the restart, a failure shows failMessages[2], and its exit at (480, 320) ends the
		// tutorial.
		Assert.True(Play.Until(() => tutorial.failMessages[2].fadeAlpha >= 0.7f, 120));
		Play.Click(480, 320);
		Host.Frame();
		Assert.Equal(0, Prefs.GetInt("TutorialOn"));
		Assert.False(Play.Manager<GameManager>().IsGameOver());
		Assert.Equal("etherVision", Prefs.GetString("CurrentTheme"));
	}

	[Fact]
	public void ATimedMessageShowsForTheSecondsAskedThenFades()
	{
		Play.Start(returning: true);
		var message = Play.Manager<TutorialManager>().tiltMessages[2];
		message.DrawForSeconds(1);
		// Update is called by hand after each frame. A one-second message still shows after 20
		// frames and has faded after 95.
		for (int i = 0; i < 20; i++) { Host.Frame(); message.Update(); }
		Assert.True(message.IsShowing());
		for (int i = 0; i < 75; i++) { Host.Frame(); message.Update(); }
		Assert.False(message.IsShowing());
	}
}
