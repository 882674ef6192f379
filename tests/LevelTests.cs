/*
 * Plays the level-select screen: a returning player opens the levels scene, taps level buttons at
 * fixed screen points, and WaitForCompletion runs up to 600 frames until the spawner's sequence
 * completes. The tests then check the stored world progress and Points, the banners and score line
 * drawn, the dimmed buttons and the carousel.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class LevelTests
{
	static LevelSelectScreen Levels()
	{
		Play.Start("levels", returning: true);
		Host.Frames(30);
		return Play.Manager<LevelSelectScreen>();
	}

	static void WaitForCompletion(LevelSelectScreen levels)
	{
		for (int i = 0; i < 600 && !levels.IsLevelComplete(); i++) Host.Frame();
		Assert.True(levels.IsLevelComplete());
	}

	[Fact]
	public void ALevelPlaysItsSequenceAndCompletingItSavesProgressAndShowsTheBanner()
	{
		var levels = Levels();
		Assert.Equal(2, levels.ActiveWorlds.length);
		Assert.True(Play.Drawn("World0Banner"));
		Prefs.SetInt("Points", 0);
		// The button at (312, 230) starts World0's first level; (384, 230), used below, is the one
		// after it.
		Play.Click(312, 230);
		var gm = Play.Manager<GameManager>();
		Assert.True(gm.IsPlaying());
		Assert.Equal("World0Level0", gm.currentSpawnSystem.name);
		Host.Frames(2);
		// Two frames in, the level's first ball must exist at x -400 above y 640.
		Assert.Contains(Host.Objects, o => o.name == "Ball" && o.transform.position.x == -400 && o.transform.position.y > 640);
		WaitForCompletion(levels);
		Assert.Equal(1, Prefs.GetInt("World0Level"));
		Host.Frames(70);
		Assert.True(Play.Drawn("completeLabel"));
		Assert.True(Play.Drawn("number1"));
		// The banner and the points get the level's score: ten a second, less the shots.
		Assert.InRange(levels.score, 30, 80);
		Assert.Equal(levels.score, Prefs.GetInt("Points"));
		// The score line is drawn with its quotes, and zero shots and hits since this test never
		// fires.
		Assert.Contains(Host.Draws, d => d.content == "\"Fired : 0 Hit : 0 Score: " + levels.score + "\"");
		Host.Frames(100);
		Play.Click(480, 320);
		Host.Frames(90);
		Assert.Equal(1, levels.CurrWorld.currLevelIndex);
		Assert.False(levels.IsLevelComplete());
		// The next level's time starts from zero.
		WaitForCompletion(levels);
		Host.Frames(70);
		Assert.InRange(levels.score, 30, 80);
	}

	[Fact]
	public void ButtonsPastTheProgressAreDimmedAndIgnored()
	{
		var levels = Levels();
		// With World0Level at 0 only the first button is open; the row is picked from the
		// on-screen draws by x between 0 and 960, and the second must be fainter.
		Prefs.SetInt("World0Level", 0);
		Host.Frame();
		var buttons = Host.Draws.Where(d => d.kind == "button" && d.content == "levelButton" && d.rect.x > 0 && d.rect.x < 960).ToList();
		Assert.True(buttons[1].alpha < buttons[0].alpha);
		Play.Click(384, 230);
		Assert.False(Play.Manager<GameManager>().IsPlaying());
		Play.Click(312, 230);
		Assert.True(Play.Manager<GameManager>().IsPlaying());
	}

	[Fact]
	public void ALockedLevelOfTheNextWorldIsIgnoredWhileItSlidesIn()
	{
		Levels();
		Prefs.SetInt("World1Level", 0);
		// A touch dragged from x 600 to 500 and released swipes to the next world; twenty frames
		// let it slide in.
		Host.Touch(600, 300); Host.Frame(); Host.Touch(500, 300); Host.Frame(); Host.Release();
		Host.Frames(20);
		var locked = Host.Draws.First(d => d.content == "levelButton" && d.alpha < 1 && d.rect.x > 0);
		// The click lands 5 left of the locked button's centre; the game must stay on
		// ClassicSpawner instead of loading the level.
		Play.Click(locked.rect.x + locked.rect.width / 2 - 5, locked.rect.y + locked.rect.height / 2);
		Assert.Equal("ClassicSpawner", Play.Manager<GameManager>().currentSpawnSystem.name);
	}

	[Fact]
	public void ShieldHitsAndShotsCountAgainstTheLevelScore()
	{
		var levels = Levels();
		Play.Click(312, 230);
		GameObject.Find("Gun").GetComponent<ShieldScript>().SendHit();
		Host.Hold("Fire");
		Host.Frames(2);
		Host.Let("Fire");
		WaitForCompletion(levels);
		Host.Frames(70);
		Assert.Contains(Host.Draws, d => d.content.StartsWith("\"Fired : 1 Hit : 1 Score: "));
	}

	[Fact]
	public void AFailedLevelShowsTheFailedBannerAndRetryReloadsIt()
	{
		var levels = Levels();
		Play.Click(384, 230);
		var gm = Play.Manager<GameManager>();
		gm.SetGameOver();
		Host.Frames(30);
		Assert.True(Play.Drawn("failedLabel"));
		// The tap at (900, 610) is retry, which must restart the failed level at index 1.
		Play.Click(900, 610);
		Assert.True(gm.IsPlaying());
		Assert.Equal(1, levels.CurrWorld.currLevelIndex);
	}

	[Fact]
	public void TappingAnotherThemeInTheCarouselChangesWorld()
	{
		var levels = Levels();
		Play.Click(30, 610);
		Host.Frames(30);
		Assert.Equal(1, Prefs.GetInt("ThemeMenu"));
		Host.Hold("PrevSlide");
		Host.Frame();
		Host.Let("PrevSlide");
		Host.Frames(60);
		Play.Click(480, 420);
		Assert.Equal(0, levels.CurrWorld.themeIndex);
		Host.Hold("NextSlide");
		Host.Frames(2);
		Assert.Equal(0, Prefs.GetInt("ThemeMenu"));
	}

	[Fact]
	public void ATimedSequenceWaitsForTaggedObjectsBeforeItEnds()
	{
		var levels = Levels();
		Play.Click(312, 230);
		var spawner = Play.Manager<GameManager>().GetSpawner();
		Host.Frames(20);
		Assert.Equal(1, spawner.dSize);
		Assert.Equal(1, spawner.currSequenceIndex);
		// The tagged ball left of -300 is held still so it neither leaves nor falls; while it
		// stays active SequenceOver is false for 120 frames, and disabling it ends the sequence
		// within two frames.
		var tagged = Host.Objects.First(o => o.name == "Ball" && o.transform.position.x < -300);
		tagged.rigidbody.useGravity = false;
		tagged.rigidbody.velocity = Vector3.zero;
		// No more balls, so none ends the round while the sequence waits.
		spawner.PauseSpawns(1000);
		Host.Frames(120);
		Assert.False(spawner.SequenceOver());
		tagged.SetActive(false);
		Host.Frames(2);
		Assert.True(spawner.SequenceOver());
	}
}
