/*
 * Checks the launch path: the defaults written on a fresh data folder, the bonus granted once, the
 * count carried over from the engine's own store, and the reset flag on Launch.
 */
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class LaunchTests
{
	[Fact]
	public void FirstLaunchWritesDefaultsGrantsTheBonusOnceAndCountsTheLaunch()
	{
		string data = Play.NewDataFolder();
		Play.Start(data: data);
		Assert.Equal(1, Prefs.GetInt("Launches"));
		Assert.Equal(0.5f, Prefs.GetFloat("Volume"));
		Assert.Equal(1, Prefs.GetInt("ForceTutorial"));
		Assert.Equal(0.2f, Prefs.GetFloat("TiltSensitivity"));
		Assert.Equal(2, Prefs.GetInt("Inverted"));
		Assert.Equal(1, Prefs.GetInt("TrialVersion"));
		Assert.Equal(100, Prefs.GetInt("World9Level"));
		Assert.Equal(0, Prefs.GetInt("ThemeMenu"));
		Assert.Equal(1500, Prefs.GetInt("AmazonBonusBalls"));
		// The bonus is zeroed and flushed before the second start on the same folder, so a second
		// grant would show 1500 again.
		Prefs.SetInt("AmazonBonusBalls", 0);
		Prefs.Flush();

		Play.Start(data: data);
		Assert.Equal(2, Prefs.GetInt("Launches"));
		Assert.Equal(0, Prefs.GetInt("AmazonBonusBalls"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ALaunchCountInTheEnginesStoreIsCarriedOverWithoutDefaults()
	{
		// Started by hand rather than through Play.Start so Launches 4 can be put in
		// UnityEngine.PlayerPrefs first; the count goes to 5 and no first-launch defaults are
		// written.
		Host.Reset();
		UnityEngine.PlayerPrefs.SetInt("Launches", 4);
		Host.SetDataFolder(Play.NewDataFolder());
		GameScene.Register();
		Host.LoadScene("game");
		Assert.Equal(5, Prefs.GetInt("Launches"));
		Assert.Equal(0, Prefs.GetInt("ForceTutorial"));
		Assert.Equal(0f, Prefs.GetFloat("Volume"));
	}

	[Fact]
	public void ResetClearsTheStoreAndRelocksThemes()
	{
		Play.Start(returning: true);
		Prefs.SetInt("ThemeUnlockedlockedTheme", 1);
		Prefs.SetInt("Points", 900);
		var launch = Play.Manager<Launch>();
		launch.reset = true;
		launch.Awake();
		launch.Start();
		Assert.Equal(0, Prefs.GetInt("ThemeUnlockedlockedTheme"));
		Assert.Equal(0, Prefs.GetInt("Points"));
		Assert.Equal(1, Prefs.GetInt("ForceTutorial"));
	}
}
