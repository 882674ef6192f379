/*
 * Drives the cannon in rounds from Play.Round, which gives a returning player's round with spawns
 * paused and shut down. Each test feeds touches, tilt, pad touches or held fire buttons, then
 * checks the gun's rotation, its ammo fields, the stored counters and the bullets counted by
 * Play.Awake, which leaves out bullets whose rigidbody sleeps.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class CannonTests
{
	[Fact]
	public void TheCannonAimsAtTheTouchAndFiresLightBulletsThatCostAmmo()
	{
		var gun = Play.Round();
		Host.Touch(900, 300);
		Host.Frames(3);
		// Rotation is read from the quaternion's z, so its sign gives the direction of the turn
		// and 0.1 is a margin rather than an angle.
		Assert.True(gun.transform.rotation.z < -0.1f);
		Host.Hold("Fire");
		Host.Frames(15);
		var bullets = Play.Awake("Bullet(Clone)");
		Assert.InRange(bullets.Length, 4, 6);
		Assert.All(bullets, b => Assert.True(b.rigidbody.velocity.x > 0 && b.rigidbody.velocity.y > 0));
		Host.Let("Fire");
		Host.Frames(60);
		Assert.True(gun.displayAmmo > gun.ammoMax - 0.5f);
		gun.TurnOff();
		Assert.InRange(Prefs.GetInt("ShotsFired"), 4, 6);
		Assert.Equal(Prefs.GetInt("ShotsFired"), Prefs.GetInt("BulletsFired"));
	}

	[Fact]
	public void ShotsPushAFallingBallBackUp()
	{
		Play.Round();
		var ball = Play.Manager<GameManager>().GetSpawner().objects[0].SpawnPrecise(0, 0.8f, 0.5f, 0.5f);
		Host.Touch(Screen.width / 2f, 600);
		Host.Hold("Fire");
		// Play.Until stops after 120 frames, so a ball that never turns upward fails the test
		// instead of hanging it.
		Assert.True(Play.Until(() => ball.rigidbody.velocity.y > 0, 120));
		Host.Frames(30);
		Assert.True(Play.Manager<GameManager>().IsPlaying());
	}

	[Fact]
	public void TiltAimsWithTheSensitivityInversionAndOrientation()
	{
		var gun = Play.Round(tiltMode: 0);
		Host.Tilt(0, -0.5f);
		Host.Frames(30);
		float right = gun.transform.rotation.z;
		Assert.True(right < -0.1f);
		Prefs.SetInt("Inverted", 1);
		gun.Activate();
		Host.Frames(30);
		Assert.True(gun.transform.rotation.z > 0.1f);
		Screen.orientation = ScreenOrientation.LandscapeRight;
		Host.Frames(30);
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		// No frame runs after the switch back to LandscapeLeft, so this reads the aim left by the
		// LandscapeRight frames, in which the inverted turn flips to negative z again.
		Assert.True(gun.transform.rotation.z < -0.1f);
	}

	[Fact]
	public void TheSecondaryPadAimsTheCannon()
	{
		var gun = Play.Round();
		Host.PadTouch(50, 400);
		Host.Frames(3);
		Assert.True(gun.transform.rotation.z > 0.1f);
	}

	[Fact]
	public void HeavyFireGoesThroughTheSecondaryWeaponAtItsCost()
	{
		var gun = Play.Round();
		Host.Hold("Fire2");
		Host.Frames(3);
		Host.Let("Fire2");
		Assert.Equal(3, Play.Awake("HeavyBullet(Clone)").Length);
		Assert.True(gun.displayAmmo < gun.ammoMax - 0.5f);
		Host.Frames(31);
		// The heavy shot is counted under ShotFired, a key apart from the ShotsFired used for
		// light fire.
		Assert.Equal(1, Prefs.GetInt("HeavyFired"));
		Assert.Equal(1, Prefs.GetInt("ShotFired"));
	}

	[Fact]
	public void TheSecondaryPoolHandsOutEveryBullet()
	{
		var secondary = Play.Round().GetComponent<SecondaryFire>();
		// After a hundred distinct bullets the next call must return null, so the pool holds
		// exactly that many.
		var handed = Enumerable.Range(0, 100).Select(_ => secondary.SpawnBullet()).ToList();
		Assert.DoesNotContain(null, handed);
		Assert.Equal(100, handed.Distinct().Count());
		Assert.Null(secondary.SpawnBullet());
	}

	[Fact]
	public void FireRateAndSuperAmmoPaceTheShots()
	{
		var gun = Play.Round();
		// With no ammo cost only the fire rate paces the shots, about ten in thirty frames;
		// clearing before super ammo makes the second count cover only that fire, about half again
		// as many.
		gun.gunParams.LightBulletCost = 0;
		Host.Hold("Fire");
		Host.Frames(30);
		Assert.InRange(Play.Awake("Bullet(Clone)").Length, 9, 11);
		gun.ClearActiveBullets();
		gun.EnableSuperAmmo();
		Host.Frames(30);
		Assert.InRange(Play.Awake("Bullet(Clone)").Length, 14, 16);
	}

	[Fact]
	public void AShotCostsAmmoThatRechargesAndAnEmptyBarIsRecorded()
	{
		var gun = Play.Round();
		gun.gunParams.LightBulletCost = 18;
		Host.Hold("Fire");
		Host.Frames(2);
		Host.Let("Fire");
		Assert.InRange(gun.ammoLerp, 0.6f, 0.8f);
		Host.Frames(30);
		Host.Hold("Fire");
		Host.Frame();
		Assert.Equal(1f, gun.ammoLerp);
		gun.gunParams.LightBulletCost = 100;
		Host.Frames(31);
		Assert.Equal(1, Prefs.GetInt("AmmoEmpty"));
	}

	/// <summary>
	/// Each row gives the BlockCannon mode, whether light fire gets through and the heavy bullets
	/// seen: mode 1 blocks both, 2 lets only light through, 3 only heavy, and 0 both.
	/// </summary>
	[Theory]
	[InlineData(1, 0, 0)]
	[InlineData(2, 1, 0)]
	[InlineData(3, 0, 3)]
	[InlineData(0, 1, 3)]
	public void TheTutorialsBlockCannonModesLetThroughOnlyTheirFire(int mode, int light, int heavy)
	{
		var gun = Play.Round();
		Prefs.SetInt("TutorialOn", 1);
		gun.Activate();
		Prefs.SetInt("TutorialOn", 0);
		Prefs.SetInt("BlockCannon", mode);
		Host.Hold("Fire");
		Host.Frames(2);
		Host.Let("Fire");
		Host.Frames(30);
		Host.Hold("Fire2");
		Host.Frames(2);
		Assert.Equal(light > 0, Play.Awake("Bullet(Clone)").Length > 0);
		Assert.Equal(heavy, Play.Awake("HeavyBullet(Clone)").Length);
	}
}
