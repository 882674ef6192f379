/*
 * Checks that the logo quad is scaled to 512 by 256 times 0.9 times 0.25 and that one frame
 * replaces Loader with GameManager.
 */
using UnityEngine;
using Xunit;

public class LoadGameTests
{
	[Fact]
	public void TheLogoTakesItsProportionsAndTheGameLoads()
	{
		Play.Start("loading");
		var quad = GameObject.Find("LogoQuad");
		Assert.Equal(new Vector3(512, 256, 1) * 0.9f * 0.25f, quad.transform.localScale);
		Assert.Equal("logo", quad.renderer.material.mainTexture.name);
		Assert.NotNull(GameObject.Find("Loader"));
		Host.Frame();
		Assert.NotNull(GameObject.Find("GameManager"));
		Assert.Null(GameObject.Find("Loader"));
	}
}
