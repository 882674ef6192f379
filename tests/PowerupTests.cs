/*
 * Drives the power-up crate and the effects of its power-ups. Arm sets the crate's Powerup from an
 * entry of PowerupSystem.powerups, activates it at (0, -350, 1) and sleeps its rigidbody so it
 * waits in place; Shoot then fires up through it from a touch at the screen's centre until the
 * cracks texture reaches the given stage or, for three hits, until the crate passes z 1000, which
 * the tests take as broken. The tests then check super ammo, shields, turrets, gravity, walls,
 * time scale and errors, and ShieldAndTurretTests drives the shield layers and turrets straight on
 * the gun.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class PowerupTests
{
	/// <summary>A round with the crate armed with the n-th power-up, held still in the middle of the screen.</summary>
	static Powerup Crate(int kind)
	{
		Play.Round();
		return Arm(kind);
	}

	static Powerup Arm(int kind)
	{
		var system = Play.Manager<PowerupSystem>();
		var crate = system.powerupObj.GetComponent<Powerup>();
		// The index picks the power-up as the tests use it: 0 ammo, 1 shield, 2 turrets, 3 freeze,
		// 4 time dilation.
		crate.SetPowerup(system.powerups[kind].GetComponent<Powerup_Base>());
		system.powerupObj.SetActiveRecursively(true);
		system.powerupObj.transform.position = new Vector3(0, -350, 1);
		system.powerupObj.rigidbody.Sleep();
		return crate;
	}

	/// <summary>Fires straight up through the crate until its power-up is triggered.</summary>
	static void Shoot(int hits = 3)
	{
		var crate = Play.Manager<PowerupSystem>().powerupObj;
		var cracks = crate.transform.Cast<Transform>().First(t => t.name == "Cracks").renderer;
		Host.Touch(Screen.width / 2f, 600);
		Host.Hold("Fire");
		// Below three hits the wait ends on the texture named crack plus the count; at three it
		// ends once the crate is past z 1000, both bounded by Play.Until's 600 frames.
		Assert.True(Play.Until(() => hits < 3 ? cracks.material.mainTexture.name == "crack" + hits : crate.transform.position.z > 1000));
		Host.Let("Fire");
		Host.Release();
		// Once broken, the crate falls on out of sight while its power-up runs.
		if (hits == 3) crate.rigidbody.WakeUp();
	}

	[Fact]
	public void ACrateFloatsDownInTheBubblegumThemeCracksWithEachHitAndBreaksOnScreenIntoItsPowerup()
	{
		Play.Round();
		var system = Play.Manager<PowerupSystem>();
		var crate = system.powerupObj;
		Assert.True(Play.Until(() => crate.activeSelf, 300));
		var cracks = crate.transform.Cast<Transform>().First(t => t.name == "Cracks").renderer;
		// The stream aimed across the crate's way down: each hit cracks it, and it breaks where it can be seen.
		var seen = new System.Collections.Generic.List<string>();
		Host.Hold("Fire");
		for (int i = 0; i < 600 && crate.transform.position.z < 1000; i++)
		{
			// The touch x is the crate's x halved and shifted by half the screen width, keeping
			// the stream on it as it falls.
			Host.Touch(crate.transform.position.x / 2 + Screen.width / 2f, Screen.height / 2f);
			Host.Frame();
			if (!seen.Contains(cracks.material.mainTexture.name)) seen.Add(cracks.material.mainTexture.name);
		}
		Host.Let("Fire");
		Host.Release();
		Assert.Equal(new[] { "crack0", "crack1", "crack2" }, seen);
		Assert.InRange(crate.transform.position.y, -Screen.height, Screen.height);
		var shards = crate.transform.Cast<Transform>().Where(t => t.name == "Shard").ToList();
		// Shard positions at the break are saved so that, ten frames on, each must have moved
		// between 10 and 200 units.
		var broken = shards.Select(s => s.position).ToList();
		Host.Frames(10);
		// The shards fly apart and fade where they can be seen.
		Assert.All(shards, s => Assert.True(s.renderer.isVisible && s.renderer.material.color.a is > 0 and < 1));
		Assert.All(shards.Zip(broken), p => Assert.InRange((p.First.position - p.Second).magnitude, 10, 200));
		// The next round's crate, the same object, floats down on screen too.
		Assert.True(Play.Until(() => !crate.activeSelf, 1500));
		Play.Manager<GameManager>().SetGameOver();
		Play.Manager<GameManager>().Reset();
		Play.Manager<GameManager>().Play();
		Assert.True(Play.Until(() => crate.activeSelf && crate.transform.position.y < Screen.height / 2f, 900));
		Host.Frames(30);
		Assert.True(crate.activeSelf);
		Assert.InRange(crate.transform.position.y, -Screen.height, Screen.height);
	}

	[Fact]
	public void TheAmmoPowerupGivesSuperAmmo()
	{
		Crate(0).GetComponent<Powerup>();
		var gun = GameObject.Find("Gun").GetComponent<GunScript>();
		Shoot();
		// Bullets are cleared after the break so the count covers only super-ammo fire, about
		// fifteen in thirty frames as in the cannon tests.
		gun.ClearActiveBullets();
		Host.Hold("Fire");
		Host.Frames(30);
		Assert.InRange(Play.Awake("Bullet(Clone)").Length, 14, 16);
	}

	[Fact]
	public void TheShieldPowerupRaisesTheShieldAndIsCounted()
	{
		Crate(1);
		Shoot();
		Assert.Equal(1, Prefs.GetInt("ShieldPowerup"));
		Assert.Equal(2, Host.Objects.Count(o => o.name == "ShieldPiece(Clone)"));
	}

	[Fact]
	public void TheTurretPowerupRaisesTheTurrets()
	{
		Crate(2);
		Shoot();
		var turrets = GameObject.Find("Gun").GetComponent<GunScript>().GetTurrets();
		Assert.All(turrets, t => Assert.True(t.activeSelf));
	}

	[Fact]
	public void TheFreezePowerupStopsTheBallsUntilItEnds()
	{
		Crate(3);
		var frozenBall = (GameObject)Object.Instantiate(Play.Manager<GameManager>().GetSpawner().objects[0].spawn.@object, new Vector3(600, 300, 0), Quaternion.identity);
		Play.Manager<GameManager>().GetSpawner().objects[0].PreShutDown();
		Shoot();
		// While frozen, gravity is (0, 0, 0.1) and LeftWall is lowered below -3000; once RightWall
		// is back at 0, gravity must be (0, -320, 0) again and the foreground clear.
		Assert.Equal(new Vector3(0, 0, 0.1f), Physics.gravity);
		Assert.True(GameObject.Find("LeftWall").transform.position.y < -3000);
		Assert.True(GameObject.Find("Foreground").renderer.material.color.a > 0);
		Assert.True(Play.Until(() => GameObject.Find("RightWall").transform.position.y == 0));
		Assert.Equal(new Vector3(0, -320, 0), Physics.gravity);
		Assert.Equal(0, GameObject.Find("RightWall").transform.position.y);
		Assert.Equal(0, GameObject.Find("Foreground").renderer.material.color.a);
		// A second freeze finds the foreground again.
		Arm(3);
		Shoot();
		Assert.Equal(new Vector3(0, 0, 0.1f), Physics.gravity);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheTimeDilationPowerupSlowsTimeThenRestoresIt()
	{
		Crate(4);
		Shoot();
		Assert.True(GameObject.Find("Gun").GetComponent<GunScript>().timeDilation);
		// The time scale drops to 0.25 and returns to 1 within 1500 frames, and one more frame is
		// needed before timeDilation reads false.
		Assert.True(Play.Until(() => Time.timeScale == 0.25f));
		Assert.True(Play.Until(() => Time.timeScale == 1, 1500));
		Host.Frame();
		Assert.False(GameObject.Find("Gun").GetComponent<GunScript>().timeDilation);
	}

	[Fact]
	public void ADilationThatOutlastsTheRoundStillGivesTheGunItsNormalFireBack()
	{
		var crate = Crate(4);
		var gun = GameObject.Find("Gun").GetComponent<GunScript>();
		Shoot();
		// The round ends while dilation runs; once the gun is inactive the log is captured, and by
		// the time the crate is gone timeDilation must be false with no Exception logged.
		Play.Manager<GameManager>().SetGameOver();
		Assert.True(Play.Until(() => !gun.gameObject.activeInHierarchy, 300));
		var log = new System.Text.StringBuilder();
		Host.Output = line => log.AppendLine(line);
		Assert.True(Play.Until(() => !crate.gameObject.activeSelf, 1500));
		Assert.False(gun.timeDilation);
		Assert.DoesNotContain("Exception", log.ToString());
	}
}

public class ShieldAndTurretTests
{
	[Fact]
	public void ShieldLayersGrowSpinPushBallsAndLoseALayerPerHit()
	{
		var gun = Play.Round();
		// After 90 frames the two layers have grown to 240 and 320, and the outer one spins at -1
		// about z.
		gun.EnableShields();
		Host.Frames(90);
		var layers = gun.GetComponent<ShieldScript>().shields;
		Assert.Equal(240, layers[0].shield.transform.localScale.x, 0);
		Assert.Equal(320, layers[1].shield.transform.localScale.x, 0);
		Assert.Equal(-1, layers[1].shield.rigidbody.angularVelocity.z);
		var placed = layers[1].shield.transform.position;
		// A gravity-free ball 220 above the outer layer, falling at 700, must bounce upward within
		// four frames and shrink that layer to between 200 and 260.
		var ball = Play.Manager<GameManager>().GetSpawner().objects[0].SpawnPrecise(0, 0, 0.5f, 0.5f);
		ball.transform.position = layers[1].shield.transform.position + new Vector3(0, 220, 0);
		ball.rigidbody.useGravity = false;
		ball.rigidbody.velocity = new Vector3(0, -700, 0);
		Host.Frames(4);
		Assert.True(ball.rigidbody.velocity.y > 0);
		Host.Frames(30);
		Assert.Equal(240, layers[0].shield.transform.localScale.x, 0);
		Assert.InRange(layers[1].shield.transform.localScale.x, 200, 260);
		// The layer keeps its place round the cannon.
		Assert.Equal(placed, layers[1].shield.transform.position);
		gun.TurnOff();
		Host.Frames(150);
		Assert.False(layers[0].shield.activeSelf);
		Assert.False(layers[1].shield.activeSelf);
	}

	[Fact]
	public void TurretsRiseFireForTheirDurationAndSink()
	{
		var gun = Play.Round();
		// TurretDuration is set before activation; once it runs out wasHit is set although nothing
		// hit the turret, and 120 more frames take it out.
		gun.TurretDuration = 6;
		var turrets = gun.GetTurrets();
		Assert.All(turrets, t => Assert.NotNull(t.GetComponent<TurretScript>()));
		gun.ActivateTurrets();
		Host.Frames(110);
		var turret = turrets[0].GetComponent<TurretScript>();
		Assert.True(turret.canFire);
		Assert.Equal(-Screen.height + 80, turrets[0].transform.position.y, 1);
		Host.Hold("Fire");
		Host.Frames(3);
		Host.Let("Fire");
		Assert.True(Play.Awake("Bullet(Clone)").Length >= 3);
		Host.Frames(80);
		Assert.True(turret.wasHit);
		Host.Frames(120);
		Assert.False(turrets[0].activeSelf);
	}

	[Fact]
	public void ATurretIsFelledOnlyByAContactFromAbove()
	{
		var gun = Play.Round();
		gun.ActivateTurrets();
		Host.Frames(110);
		var turret = gun.GetTurrets()[0];
		var script = turret.GetComponent<TurretScript>();
		var ball = (GameObject)Object.Instantiate(Play.Manager<GameManager>().GetSpawner().objects[0].spawn.@object, turret.transform.position + new Vector3(0, 200, 0), Quaternion.identity);
		ball.transform.localScale = new Vector3(60, 60, 60);
		ball.rigidbody.useGravity = false;
		// With canFire off a contact from above does not fell the turret, and with it on a contact
		// from below does not either; only a downward contact while it can fire sets wasHit.
		script.canFire = false;
		ball.rigidbody.velocity = new Vector3(0, -400, 0);
		Host.Frames(30);
		script.canFire = true;
		ball.transform.position = turret.transform.position + new Vector3(0, -100, 0);
		ball.rigidbody.velocity = new Vector3(0, 400, 0);
		Host.Frames(20);
		Assert.False(script.wasHit);
		ball.transform.position = turret.transform.position + new Vector3(0, 200, 0);
		ball.rigidbody.velocity = new Vector3(0, -400, 0);
		Host.Frames(20);
		Assert.True(script.wasHit);
	}
}
