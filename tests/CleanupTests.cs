/*
 * Spawns the classic spawner's prefabs by hand, scaled to 100 and without gravity, moves them past
 * or within the screen's limits and checks which get disabled, parked or left alone and which
 * losses are stored. ContactKillTests then drops balls and moons on the cannon and checks the
 * game-over state, the KilledBy counters and the cannon's rise and sink.
 */
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class CleanupTests
{
	/// <summary>
	/// The clone is given the prefab's own name, without the (Clone) suffix Instantiate adds, and
	/// gravity is off so it stays where it is put until moved.
	/// </summary>
	static GameObject Spawn(int kind, float x, float y)
	{
		var prefab = GameObject.Find("ClassicSpawner").GetComponent<SpawnSystem>().spawner.objects[kind].spawn.@object;
		var o = (GameObject)Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);
		o.name = prefab.name;
		o.transform.localScale = new Vector3(100, 100, 100);
		o.rigidbody.useGravity = false;
		return o;
	}

	[Fact]
	public void KillVisibleBelowRemovesObjectsPastItsLimitsAndRecordsDeathsInPlay()
	{
		Play.Round();
		var moon = Spawn(1, 0, -2000);
		var ball = Spawn(0, 3000, 0);
		var above = Spawn(0, 0, 1000);
		above.rigidbody.velocity = new Vector3(0, 50, 0);
		Host.Frame();
		Assert.False(moon.activeSelf);
		Assert.False(ball.activeSelf);
		Assert.Equal(1, Prefs.GetInt("MoonDestroyed"));
		Assert.True(above.activeSelf);
		Assert.Equal(0, above.rigidbody.velocity.y);
	}

	[Fact]
	public void TheMoonWarningShowsOnceWhenTheMoonSinksAndAsksForAPause()
	{
		Play.Round();
		// The warning is armed through ShowMoonWarning; at y 300 no alert is shown, and only after
		// the moon is moved down to y 20 does it appear.
		Prefs.SetInt("ShowMoonWarning", 1);
		var moon = Spawn(1, 0, 300);
		Host.Frame();
		Assert.False(Play.Called("Etcetera.showAlert Having difficulty"));
		moon.transform.position = new Vector3(0, 20, 0);
		Host.Frames(3);
		Assert.True(Play.Called("Etcetera.showAlert Having difficulty"));
		Assert.Equal(1, Prefs.GetInt("MoonWarning"));
		Assert.True(Play.Manager<MainMenu>().paused);
	}

	[Fact]
	public void InvisibleAndFlaggedObjectsAreParkedOrHiddenOnlyAfterTheyWereSeen()
	{
		Play.Round();
		var bullet = GameObject.Find("Gun").GetComponent<GunScript>().SpawnBullet();
		bullet.transform.position = new Vector3(0, 0, 0);
		bullet.rigidbody.velocity = new Vector3(0, 3000, 0);
		// The flagged object starts at the origin, so it is on screen for two frames before being
		// moved away; the unseen one starts off screen and stays active because it was never seen.
		var flagged = Spawn(3, 0, 0);
		var unseen = Spawn(3, 0, 2000);
		Host.Frames(2);
		flagged.transform.position = new Vector3(0, 2000, 0);
		Host.Frames(15);
		Assert.True(bullet.rigidbody.IsSleeping());
		// A parked bullet is not disabled but put to sleep at ten screen widths across.
		Assert.Equal(Screen.width * 10, bullet.transform.position.x);
		Assert.False(flagged.activeSelf);
		Assert.True(unseen.activeSelf);
	}

	[Fact]
	public void KillOnContactDisablesOnAnyContactButItsExclusions()
	{
		Play.Round();
		// A ball on the Walls layer beside the slab must leave it active, while a plain ball on
		// the other side disables it.
		var slab = Spawn(4, 0, 0);
		var wall = Spawn(0, 60, 0);
		wall.layer = LayerMask.NameToLayer("Walls");
		Host.Frames(2);
		Assert.True(slab.activeSelf);
		Spawn(0, -60, 0);
		Host.Frames(2);
		Assert.False(slab.activeSelf);
	}
}

public class ContactKillTests
{
	/// <summary>
	/// The dropped ball is renamed, so the KilledBy counter is keyed by the given name, as
	/// KilledByDiver below shows.
	/// </summary>
	static void HitTheCannonWith(string name)
	{
		var ball = Play.DropBallOnCannon();
		ball.name = name;
		Host.Frames(20);
	}

	/// <summary>The classic spawner's moon, spawned as it spawns it.</summary>
	static GameObject SpawnAMoon()
	{
		var spawner = GameObject.Find("ClassicSpawner").GetComponent<SpawnSystem>().spawner;
		spawner.Setup();
		spawner.objects[1].Spawn();
		return GameObject.Find("Moon");
	}

	[Fact]
	public void AMoonThatIsNotPushedAwayLandsOnTheCannonAndTheWarningIsSetAfterTheSecond()
	{
		Play.Round();
		// Two moon kills in a row: ShowMoonWarning is still 0 after the first and becomes 1 after
		// the second, which is why kill - 1 is expected.
		for (int kill = 1; kill <= 2; kill++)
		{
			var moon = SpawnAMoon();
			Assert.True(Play.Until(() => Play.Manager<GameManager>().IsGameOver(), 300));
			Assert.Equal(kill, Prefs.GetInt("KilledByMoon"));
			Assert.Equal(kill - 1, Prefs.GetInt("ShowMoonWarning"));
			// It falls on out of sight after the round; a new round starts.
			Assert.True(Play.Until(() => !moon.activeSelf, 300));
			Play.Manager<GameManager>().Reset();
			Play.Manager<GameManager>().Play();
			Host.Frames(90);
		}
		Assert.Equal(0, Prefs.GetInt("MoonDestroyed"));
	}

	[Fact]
	public void OnceWarnedKillsByNamedObjectsAreCounted()
	{
		Play.Round();
		Prefs.SetInt("MoonWarning", 1);
		HitTheCannonWith("Diver");
		Assert.Equal(1, Prefs.GetInt("KilledByDiver"));
		Assert.Equal(0, Prefs.GetInt("KilledByMoon"));
	}

	[Fact]
	public void TheCannonRisesUntilItCanFireAndSinksAfterAHit()
	{
		Play.Start(returning: true);
		Play.StartRound();
		var gun = GameObject.Find("Gun");
		var contact = gun.GetComponent<ContactKill>();
		Assert.False(contact.canFire);
		Host.Frames(90);
		Assert.True(contact.canFire);
		// After 90 frames the cannon can fire and rests 40 above the bottom at -Screen.height.
		Assert.Equal(-Screen.height + 40, gun.transform.position.y);
		Play.Manager<GameManager>().GetSpawner().PauseSpawns(1000);
		HitTheCannonWith("Ball");
		Assert.True(Play.Manager<GameManager>().IsGameOver());
		Host.Frames(120);
		Assert.False(gun.activeSelf);
		Assert.False(contact.wasHit);
	}
}
