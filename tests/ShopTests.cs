/*
 * Exercises the shop, options and credits screens through clicks at fixed screen points and reads
 * their state back from the PlayerPrefs store and the manager components. OpenShop reaches the
 * shop as a returning player through the carousel's returnShop button. OpenOptions stores an
 * Inverted choice of 1 before opening options, so the menu can be seen to reflect it. Credits are
 * opened from inside options.
 */
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class ShopTests
{
	static ShopUI OpenShop()
	{
		Play.Start(returning: true);
		Play.OpenCarousel();
		Assert.True(Play.Drawn("returnShop"));
		Play.Click(100, 600);
		Host.Frames(20);
		return Play.Manager<ShopUI>();
	}

	[Fact]
	public void TheShopOpensFromTheMenuSelectsATappedCannonAndCloses()
	{
		var shop = OpenShop();
		Assert.Equal(1, Prefs.GetInt("ShopMenu"));
		Assert.True(Play.Drawn("shopBackground"));
		Assert.True(Play.Drawn("HeavyCannon"));
		// Tapping a cannon and then the back button closes the shop. The next tap on the carousel
		// starts a round, and the Gun then reports id 1.
		Play.Click(490, 420);
		Play.Click(80, 80);
		Assert.Equal(0, Prefs.GetInt("ShopMenu"));
		Host.Frames(20);
		Assert.False(Play.Drawn("shopBackground"));
		Play.Click(480, 420);
		Host.Frame();
		Assert.Equal(1, GameObject.Find("Gun").GetComponent<GunScript>().id);
	}

	[Fact]
	public void CannonsScrollByTouchAndTheTabsSwitch()
	{
		var shop = OpenShop();
		int before = shop.cannonOffset;
		// Dragging left in 20-pixel steps scrolls the cannons. The drag back to the right runs
		// past the first cannon and must log no errors.
		for (int x = 600; x > 400; x -= 20) { Host.Touch(x, 300); Host.Frame(); }
		Host.Release();
		Host.Frames(30);
		Assert.NotEqual(before, shop.cannonOffset);
		// Back past the first cannon.
		for (int x = 400; x < 800; x += 20) { Host.Touch(x, 300); Host.Frame(); }
		Host.Release();
		Assert.Empty(Host.Errors);
		// The tabs exclude one another: each tap turns its own mode on and the previous mode off.
		Play.Click(680, 570);
		Assert.True(shop.themeMode && !shop.cannonMode);
		Play.Click(740, 570);
		Assert.True(shop.pointMode && !shop.themeMode);
		Play.Click(610, 570);
		Assert.True(shop.cannonMode && !shop.pointMode);
	}

	[Fact]
	public void ThePointsOverlayFadesInWithTheMenus()
	{
		Play.Start(returning: true);
		Prefs.SetInt("Points", 250);
		Host.Frames(30);
		Assert.False(Play.Drawn("\"250\""));
		Play.Click(850, 40);
		Host.Frames(20);
		Assert.True(Play.Drawn("\"250\""));
	}
}

public class OptionsAndCreditsTests
{
	static OptionsMenu OpenOptions()
	{
		Play.Start(returning: true);
		Prefs.SetInt("Inverted", 1);
		Host.Frames(30);
		Play.Click(850, 100);
		Host.Frames(30);
		return Play.Manager<OptionsMenu>();
	}

	[Fact]
	public void OptionsShowTheStoredChoicesTakeRequestsAndClose()
	{
		var options = OpenOptions();
		Assert.Equal(1, options.MenuItems[1].selectedIndex);
		// One option sets TiltMode to 1 and moves Inverted from 1 to 2, keeping 1 in LastInverted.
		// The other option sets TiltMode to 0 and brings Inverted back to 1.
		Play.Click(640, 280);
		Host.Frame();
		Assert.Equal(1, Prefs.GetInt("TiltMode"));
		Assert.Equal(2, Prefs.GetInt("Inverted"));
		Assert.Equal(1, Prefs.GetInt("LastInverted"));
		Play.Click(320, 280);
		Host.Frame();
		Assert.Equal(0, Prefs.GetInt("TiltMode"));
		Assert.Equal(1, Prefs.GetInt("Inverted"));
		Play.Click(320, 360);
		Host.Frame();
		Assert.True(Play.Called("OpenFeint.OpenDashboard"));
		Play.Click(480, 120);
		Host.Frame();
		Assert.Equal(0, Prefs.GetInt("Options"));
	}

	[Fact]
	public void CreditsFadeInMarkASupporterAndClose()
	{
		OpenOptions();
		// Opening credits closes options and marks the player a Supporter.
		Play.Click(640, 360);
		Host.Frame();
		var credits = Play.Manager<CreditSystem>();
		Assert.True(credits.showing);
		Assert.Equal(1, Prefs.GetInt("Supporter"));
		Assert.Equal(0, Prefs.GetInt("Options"));
		Host.Frames(30);
		Assert.True(Play.Text("Made by the studio").renderer.material.color.a > 0.9f);
		Play.Click(480, 120);
		Host.Frames(40);
		Assert.False(credits.showing);
	}
}
