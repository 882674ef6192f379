/*
 * Checks fading messages: the watermark's fadeAlpha rising and falling with its TextMesh alpha
 * following it, a MessageDisplay built in code whose preference check caps its alpha, and an
 * options slider that stores TiltSensitivity only for clicks inside it. SmallScriptTests covers
 * the retry button, the tilt toggle and the background fit.
 */
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class MessageTests
{
	[Fact]
	public void AMessageFadesInAndOutAtItsSpeedsAndItsTextFollows()
	{
		Play.Start("extras", returning: true);
		var watermark = GameObject.Find("Watermark").GetComponent<Watermark>().watermark;
		Host.Frames(15);
		Assert.InRange(watermark.fadeAlpha, 0.45f, 0.55f);
		Assert.Equal(watermark.fadeAlpha, Play.Text("TRIAL VERSION").renderer.material.color.a);
		watermark.outSpeed = 2;
		watermark.fadeOut();
		Host.Frames(10);
		Assert.InRange(watermark.fadeAlpha, 0, 0.01f);
		Assert.False(watermark.IsShowing());
	}

	/// <summary>A shown message whose check compares the stored int under "Check" with 2.</summary>
	static float AlphaWith(int stored, bool greaterThan, bool lessThan)
	{
		Prefs.SetInt("Check", stored);
		// An inSpeed of 100 reaches the cap within one frame, so the returned alpha is whichever
		// cap the check chose: 1 when it holds, 0.25 when it fails.
		var message = new MessageDisplay { maxAlpha = 1, inSpeed = 100 };
		message.checkPreference = new MessageDisplay.CheckPreference { check = true, prefString = "Check", prefValue = 2, greaterThan = greaterThan, lessThan = lessThan, maxAlpha = 0.25f };
		message.planeImage = new MessageDisplay.image3D();
		message.fadeIn();
		// Update is called by hand on this MessageDisplay made with new, after a frame has
		// advanced the clock.
		Host.Frame();
		message.Update();
		return message.fadeAlpha;
	}

	[Fact]
	public void APreferenceCheckedMessageShowsOnlyWhileItsCheckHolds()
	{
		Play.Start(returning: true);
		// With neither flag the check is equality, so 2 passes and 3 fails; greaterThan passes 3
		// but not 2, and lessThan passes 1 but not 2, so equality counts for neither comparison.
		Assert.Equal(1, AlphaWith(2, false, false));
		Assert.Equal(0.25f, AlphaWith(3, false, false));
		Assert.Equal(1, AlphaWith(3, true, false));
		Assert.Equal(0.25f, AlphaWith(2, true, false));
		Assert.Equal(1, AlphaWith(1, false, true));
		Assert.Equal(0.25f, AlphaWith(2, false, true));
	}

	[Fact]
	public void ASliderStoresItsPreferenceOnlyWithinItsArea()
	{
		Play.Start(returning: true);
		Host.Frames(30);
		Play.Click(850, 100);
		Host.Frames(30);
		Play.Click(480, 520);
		Assert.Equal(0.2f, Prefs.GetFloat("TiltSensitivity"));
		Play.Click(480, 440);
		// A click at y 520 is outside the slider and leaves 0.2, while one at y 440 stores 45/95,
		// about 0.474.
		Assert.Equal(45f / 95f, Prefs.GetFloat("TiltSensitivity"), 3);
		var tiltChosen = Play.Manager<OptionsMenu>().options[6];
		Assert.True(Play.Drawn("tiltChosen"));
		Prefs.SetInt("TiltMode", 1);
		Host.Frames(2);
		Assert.Equal(0, tiltChosen.fadeAlpha);
		Assert.False(Play.Drawn("tiltChosen"));
	}
}

public class SmallScriptTests
{
	[Fact]
	public void TheRetryButtonReloadsTheGameOnce()
	{
		Play.Start("extras", returning: true);
		Play.Click(125, 30);
		Assert.NotNull(GameObject.Find("GameManager"));
		Assert.Null(GameObject.Find("Retry"));
	}

	[Fact]
	public void TheTiltToggleSavesTheChoiceShowsTheLoadingMarksAndLoadsTheGame()
	{
		Play.Start("extras", returning: true);
		var text = GameObject.Find("TiltToggle").GetComponent<GUIText>();
		Assert.True(Play.Drawn("tiltIcon"));
		Play.Click(50, 25);
		Assert.Equal(1, Prefs.GetInt("TiltMode"));
		Host.Frame();
		Assert.True(Play.Drawn("touchIcon"));
		Play.Click(50, 75);
		Host.Frame();
		Assert.Equal(string.Concat(System.Linq.Enumerable.Repeat("[|]", 51)), text.text);
		Assert.NotNull(GameObject.Find("GameManager"));
	}

	[Fact]
	public void TheBackgroundFitsTheScreenOncePerResize()
	{
		Play.Start(returning: true);
		var foreground = GameObject.Find("Foreground");
		// Made in GameManager.Start, it covers the screen from its first frame.
		Assert.Equal(Screen.width * 2.1f, foreground.transform.localScale.x, 1);
		var resize = foreground.GetComponent<ResizeBackground>();
		// Resize sets 517 by 517, and the next frame fits x to 517 × Screen.width × 2.1 / 512;
		// three more frames leave it unchanged, so the fit runs once per resize.
		resize.Resize();
		Assert.Equal(new Vector3(517, 517, 1), foreground.transform.localScale);
		Host.Frame();
		var fitted = foreground.transform.localScale;
		Assert.Equal(517 * Screen.width * 2.1f / 512, fitted.x, 1);
		Host.Frames(3);
		Assert.Equal(fitted, foreground.transform.localScale);
	}
}
