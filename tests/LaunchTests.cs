using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class LaunchTests
{
	[Fact]
	public void FirstLaunchWritesDefaultsAndCountsTheLaunch()
	{
		Play.Start();
		Assert.Equal(1, Prefs.GetInt("Launches"));
		Assert.Equal(0.5f, Prefs.GetFloat("Volume"));
		Assert.Equal(0.2f, Prefs.GetFloat("TiltSensitivity"));
		Assert.Equal(2, Prefs.GetInt("Inverted"));
		Assert.Equal(1, Prefs.GetInt("TrialVersion"));
		Assert.Equal(100, Prefs.GetInt("World9Level"));
		Assert.Equal(1500, Prefs.GetInt("AmazonBonusBalls"));
		Assert.Empty(Host.Errors);
	}
}
