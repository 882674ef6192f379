/*
 * Tests the theme system and its carousel: how themes are gathered and ordered, what selecting one
 * writes and loads, timed progression, colour easing, unlocking with points and best-time display.
 * Selection happens in two stages. SelectTheme sets the pref keys at once, while the theme's
 * gravity, music, background and spawner arrive only after a cross-fade lasting some frames. The
 * carousel tests step slides by holding a button for one frame and then letting 60 frames pass.
 * They tap fixed points to unlock a theme and to play.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class ThemeTests
{
	static string[] Names(ThemeSystem system) =>
		system.Themes.Cast<GameObject>().Select(t => t.GetComponent<ThemeScript>().theme.Name).ToArray();

	[Fact]
	public void ThemesFromTheSceneAndResourcesAreSortedAndHiddenOnesGetNoSlide()
	{
		Play.Start(returning: true);
		var system = Play.Manager<ThemeSystem>();
		// The order is not alphabetical, and the hidden tutorial theme comes last with no carousel
		// slide.
		Assert.Equal(new[] { "etherVision", "bubblegumOdyssey", "lockedTheme", "fullTheme", "tutorial" }, Names(system));
		Assert.Equal(new[] { "etherVision", "bubblegumOdyssey", "lockedTheme", "fullTheme" }, Play.Manager<ThemeUI>().slides.Select(s => s.themeName).ToArray());
	}

	[Fact]
	public void SelectingAThemeSetsItsKeysThenCrossFadesAndLoadsIt()
	{
		Play.Start(returning: true);
		Prefs.SetInt("DifficultyMode", 1);
		Play.Manager<ThemeSystem>().SelectTheme("bubblegumOdyssey");
		Assert.Equal("bubblegumOdyssey", Prefs.GetString("CurrentTheme"));
		// The leaderboard keys come from the theme name: Board is appended for one, and in
		// difficulty mode 1 Hard is appended for the other.
		Assert.Equal("bubblegumOdysseyBoard", Prefs.GetString("LeaderboardGC"));
		Assert.Equal("bubblegumOdysseyHard", Prefs.GetString("LeaderboardOF"));
		Host.Frames(40);
		Assert.Equal(1, Play.Manager<ThemeSystem>().CurrentIndex());
		Assert.Equal(new Vector3(0, -400, 0), Physics.gravity);
		Assert.Equal("bubblegumOdysseyMusic", Play.Manager<AudioSource>().clip.name);
		Assert.Equal("bubblegumOdysseyBackground", Play.Manager<GameManager>().Background.renderer.sharedMaterial.mainTexture.name);
		Assert.Equal("BubblegumSpawner", Play.Manager<GameManager>().currentSpawnSystem.name);
	}

	[Fact]
	public void ProgressionMovesOnWhenATimesLifetimeRunsOut()
	{
		Play.Start(returning: true);
		Prefs.SetInt("Progression", 1);
		var system = Play.Manager<ThemeSystem>();
		// With a lifetime of 1 for every theme, theme 0 is still current after 45 frames and has
		// moved on to 1 after 105.
		foreach (GameObject t in system.Themes) t.GetComponent<ThemeScript>().theme.Lifetime = 1;
		system.SelectTheme(0);
		Host.Frames(45);
		Assert.Equal(0, system.CurrentIndex());
		Host.Frames(60);
		Assert.Equal(1, system.CurrentIndex());
	}

	[Fact]
	public void GuiColoursEaseToTheThemes()
	{
		Play.Start(returning: true);
		var system = Play.Manager<ThemeSystem>();
		system.SelectTheme("lockedTheme");
		Host.Frames(100);
		var menuColor = Play.Manager<MainMenu>().GetColor();
		// After 100 frames the menu's green channel has reached 0.6 to two places, and GameManager
		// holds the same colour.
		Assert.Equal(0.6f, menuColor.g, 2);
		Assert.Equal(menuColor, Play.Manager<GameManager>().GUIColor);
	}

	[Fact]
	public void AllOver15IsSetOnlyWhenEveryThemesBestTimeInOneSlotReaches900()
	{
		Play.Start(returning: true);
		var system = Play.Manager<ThemeSystem>();
		// 900 seconds is 15 minutes. One theme at 899 in slot Board1 is enough to keep AllOver15
		// at 0.
		foreach (var name in Names(system)) Prefs.SetInt("SystemHighTime" + name + "Board1", 900);
		Prefs.SetInt("SystemHighTimetutorialBoard1", 899);
		system.ChangeTheme(1);
		Assert.Equal(0, Prefs.GetInt("AllOver15"));
		Prefs.SetInt("SystemHighTimetutorialBoard1", 900);
		system.ChangeTheme(1);
		Assert.Equal(1, Prefs.GetInt("AllOver15"));
	}
}

public class ThemeCarouselTests
{
	static void Step(string button)
	{
		Host.Hold(button);
		Host.Frame();
		Host.Let(button);
		Host.Frames(60);
	}

	[Fact]
	public void SlidesMoveAndSelectTheCentredThemeAndATapStartsARound()
	{
		Play.Start(returning: true);
		Play.OpenCarousel();
		Assert.Equal("bubblegumOdyssey", Prefs.GetString("CurrentTheme"));
		Assert.True(Play.Drawn("frost"));
		Step("PrevSlide");
		Assert.Equal("etherVision", Prefs.GetString("CurrentTheme"));
		Play.Click(480, 420);
		Host.Frame();
		Assert.True(Play.Manager<GameManager>().IsPlaying());
		Assert.Equal(0, Prefs.GetInt("ThemeMenu"));
	}

	[Fact]
	public void ALockedSlideShowsItsCostAndUnlocksOnlyWithEnoughPoints()
	{
		Play.Start(returning: true);
		Play.OpenCarousel();
		Step("NextSlide");
		Assert.Equal("lockedTheme", Prefs.GetString("CurrentTheme"));
		// The locked slide costs 500. With 499 points neither unlocking nor playing works, and
		// with 700 the unlock spends 500 and leaves 200.
		Assert.Equal("500", Play.Manager<ThemeUI>().costMessages[0].text);
		Prefs.SetInt("Points", 499);
		Play.Click(480, 290);
		Assert.Equal(0, Prefs.GetInt("ThemeUnlockedlockedTheme"));
		Play.Click(480, 420);
		Host.Frame();
		Assert.False(Play.Manager<GameManager>().IsPlaying());
		Prefs.SetInt("Points", 700);
		Play.Click(480, 290);
		Assert.Equal(1, Prefs.GetInt("ThemeUnlockedlockedTheme"));
		Assert.Equal(200, Prefs.GetInt("Points"));
	}

	[Fact]
	public void AFullVersionSlideStaysLockedInTheTrial()
	{
		Play.Start(returning: true);
		Play.OpenCarousel();
		Step("NextSlide");
		Step("NextSlide");
		Assert.Equal("fullTheme", Prefs.GetString("CurrentTheme"));
		Assert.True(Play.Drawn("levelOverlay"));
		// Even 5000 points neither unlock the full-version slide nor get spent.
		Prefs.SetInt("Points", 5000);
		Play.Click(480, 290);
		Play.Click(480, 420);
		Host.Frame();
		Assert.False(Play.Manager<GameManager>().IsPlaying());
		Assert.Equal(5000, Prefs.GetInt("Points"));
	}

	[Fact]
	public void TheBestTimeShowsForTheDifficulty()
	{
		Play.Start(returning: true);
		Play.OpenCarousel();
		Prefs.SetInt("SystemHighTimebubblegumOdysseyBoard2", 135);
		Prefs.SetInt("DifficultyMode", 2);
		Host.Frame();
		// A best of 135 seconds in slot Board2 shows as 2 min, 15 sec once difficulty mode 2 is
		// set.
		Assert.Equal("BEST: 2 min, 15 sec", Play.Manager<ThemeUI>().scoreMessage.text);
	}
}
