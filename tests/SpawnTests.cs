/*
 * Tests the classic spawner taken from the ClassicSpawner object, calling its objects' spawn
 * methods and UpdateSpawner directly so each rule can be checked without running a round. Classic
 * calls Setup before returning the spawner, since Setup reads prefs such as DifficultyMode,
 * Infinite and TutorialOn. Tests that change those prefs call Setup again. Spawned returns the
 * newest scene object whose name matches the spawn settings. Tests set timers, buckets and chances
 * by hand so that each update takes one chosen branch.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class SpawnTests
{
	static Spawner Classic()
	{
		Play.Start(returning: true);
		var spawner = GameObject.Find("ClassicSpawner").GetComponent<SpawnSystem>().spawner;
		spawner.Setup();
		return spawner;
	}

	static GameObject Spawned(SpawnObject kind)
	{
		kind.Spawn();
		return Host.Objects.Last(o => o.name == kind.spawn.Name);
	}

	[Fact]
	public void EachSpawnedObjectGetsTheBehavioursItsSettingsAskFor()
	{
		var spawner = Classic();
		var o = spawner.objects;
		Assert.Equal(new Vector2(0.5f, 0), Spawned(o[1]).GetComponent<MovementBias>().bias);
		var diver = Spawned(o[2]);
		// Its extra acceleration, (0, -20), is scaled to the screen as the gravity is.
		Assert.Equal(new Vector3(0, -20 * GameManager.pixelRatio(), 0), diver.GetComponent<Accelerate>().Acceleration);
		Assert.NotNull(diver.GetComponent<DiveBomb>());
		Assert.NotNull(diver.GetComponent<Clumping>());
		var fader = Spawned(o[3]);
		Assert.NotNull(fader.GetComponent<Fader>());
		Assert.NotNull(fader.GetComponent<Shrinker>());
		Assert.NotNull(Spawned(o[4]).GetComponent<Slider>());
		Assert.NotNull(Spawned(o[5]).GetComponent<Straightline>());
		Assert.True(Spawned(o[6]).GetComponent<KeepRotating>().windBased);
		Assert.NotNull(Spawned(o[7]).GetComponent<SwitchToUpward>());
		Host.Frame();
		// The Riser's ignore leaves the other balls' contacts on.
		Assert.False(Physics.GetIgnoreLayerCollision(0, 0));
		// With Formation off, object 0 spawns a single ball above the top of the screen, carrying
		// NoUpward and a minimum rotation of 1.
		o[0].spawn.Formation = false;
		var ball = Spawned(o[0]);
		Assert.NotNull(ball.GetComponent<NoUpward>());
		Assert.Equal(1, ball.GetComponent<KeepRotating>().minRotation);
		Assert.True(ball.transform.position.y > Screen.height);
	}

	[Fact]
	public void APoolHandsOutItsObjectsRoundRobinAndRunsDry()
	{
		var fader = Classic().objects[3];
		// The first object goes back by being deactivated, yet the next call hands out a different
		// one. By the fifth call the pool returns null.
		var first = fader.SpawnAnObject();
		first.SetActive(false);
		var second = fader.SpawnAnObject();
		Assert.NotSame(first, second);
		fader.SpawnAnObject();
		fader.SpawnAnObject();
		Assert.Null(fader.SpawnAnObject());
	}

	[Fact]
	public void AFormationSpawnsItsRowsAndColumnsAndDifficultyAddsObjects()
	{
		var ball = Classic().objects[0];
		// Object 0's default formation makes three balls. Without a formation, ScaleNumber 1 and
		// difficulty 1.5 add two more, five in all.
		ball.Spawn();
		Assert.Equal(3, Host.Objects.Count(o => o.name == "Ball"));
		ball.spawn.Formation = false;
		ball.spawn.ScaleNumber = 1;
		ball.SetDifficulty(1.5f);
		ball.Spawn();
		Assert.Equal(5, Host.Objects.Count(o => o.name == "Ball"));
	}

	[Fact]
	public void ADestructiveFormationClearsThePlacesItFills()
	{
		var ball = Classic().objects[0];
		// Clumped and destructive, two formations drawn from the same seed leave three balls, not
		// six.
		ball.formation.Clump = true;
		ball.spawn.DestructiveSpawn = true;
		// The same draws place the second formation where the first stands.
		for (int i = 0; i < 2; i++) { Random.seed = 1; ball.Spawn(); }
		Assert.Equal(3, Host.Objects.Count(o => o.name == "Ball"));
	}

	[Fact]
	public void APreciseSpawnStretchesTheAxisOfTheLargerOffset()
	{
		var ball = Classic().objects[0];
		// A scale of 1 by 0.5 and one of 0.5 by 1 give mirrored local scales: the x of one equals
		// the y of the other.
		var wide = ball.SpawnPrecise(0, 0, 1, 0.5f).transform.localScale;
		var tall = ball.SpawnPrecise(0, 0, 0.5f, 1).transform.localScale;
		Assert.Equal(tall.y, wide.x);
		Assert.Equal(tall.x, wide.y);
	}

	[Fact]
	public void DifficultyStartsHigherPerModeInInfiniteAndAtZeroInTheTutorial()
	{
		var spawner = Classic();
		// A fresh classic spawner starts at difficulty 1, and Infinite in mode 2 starts at 11. The
		// tutorial then forces 0 even with those prefs still set.
		Assert.Equal(1, spawner.difficulty);
		Prefs.SetInt("Infinite", 1);
		Prefs.SetInt("DifficultyMode", 2);
		spawner.Setup();
		Assert.Equal(11, spawner.difficulty);
		Prefs.SetInt("TutorialOn", 1);
		spawner.Setup();
		Assert.Equal(0, spawner.difficulty);
	}

	/// <summary>Runs the random spawner and counts which object each change picks.</summary>
	static int[] Picks(Spawner spawner, int updates)
	{
		var picks = new int[spawner.objects.Length];
		// currSpawn is compared with the last value, so a pick that repeats the current object is
		// not counted.
		int last = spawner.currSpawn;
		for (int i = 0; i < updates; i++)
		{
			spawner.UpdateSpawner();
			if (spawner.currSpawn != last) picks[last = spawner.currSpawn]++;
		}
		return picks;
	}

	[Fact]
	public void TheNextObjectIsAWeightedChoiceAmongThoseWhoseStartTimeHasCome()
	{
		var spawner = Classic();
		foreach (var o in spawner.objects) { o.spawn.ChangeTime = 0.1f; o.spawn.preDelay = o.spawn.postDelay = 0; o.spawn.postSpawn.chance = 0; }
		// Object 7's start time is pushed to 1000 and it must never be picked in 3000 updates. The
		// others must all come up, object 0 more often than object 6.
		spawner.objects[7].spawn.SpawnStartTime = 1000;
		spawner.SpawnRate = 1000;
		spawner.Setup();
		var picks = Picks(spawner, 3000);
		Assert.Equal(0, picks[7]);
		Assert.True(picks[0] > picks[6], string.Join(",", picks));
		Assert.All(picks.Take(7), p => Assert.True(p > 0));
	}

	[Fact]
	public void APostSpawnFollowsItsObjectAndAPreDelayPausesBeforeTheChange()
	{
		var spawner = Classic();
		spawner.currSpawn = 1;
		// With a post-spawn chance of 1, object 1 hands over to object 0 within two updates.
		spawner.objects[1].spawn.postSpawn.chance = 1;
		spawner.SpawnTimer = 0;
		spawner.UpdateSpawner();
		spawner.UpdateSpawner();
		Assert.Equal(0, spawner.currSpawn);
		spawner.objects[0].spawn.postSpawn = new PostSpawn { @object = 1, chance = 1 };
		spawner.SpawnTimer = 0;
		spawner.UpdateSpawner();
		spawner.SpawnTimer = 0;
		spawner.UpdateSpawner();
		Assert.Equal(1, spawner.currSpawn);
		// The change to object 1 waits out a pre-delay, which leaves SpawnTimer between 0.9 and 1.
		Assert.InRange(spawner.SpawnTimer, 0.9f, 1);
	}

	[Fact]
	public void APartnerMaySpawnInsteadAndACyclingObjectPausesSpawns()
	{
		var spawner = Classic();
		spawner.objects[0].spawn.SpawnThreshold = 0;
		// With a threshold of 0 and an empty bucket, the update spawns a Moon, object 0's partner,
		// in its place.
		spawner.SpawnTimer = 10;
		spawner.SpawnBucket = 0;
		spawner.UpdateSpawner();
		Assert.Contains(Host.Objects, o => o.name == "Moon");
		spawner.objects[4].spawn.CycleSpawn = true;
		spawner.currSpawn = 4;
		spawner.SpawnBucket = 0;
		spawner.UpdateSpawner();
		// A cycling object pauses spawning, which sets SpawnTimer to about 5.
		Assert.Equal(5, spawner.SpawnTimer, 1);
	}

	[Fact]
	public void RandomWindBlowsWithinItsLimits()
	{
		var spawner = Classic();
		Play.Manager<GameManager>().SetSpawner(GameObject.Find("ClassicSpawner"));
		Play.Manager<GameManager>().LoadSpawner();
		for (int i = 0; i < 20; i++)
		{
			GameObject.Find("Wind").GetComponent<RandomWind>().Do();
			// Each call draws a sideways gravity of 5 to 20 in either direction, while the
			// downward part stays at -100 scaled by pixelRatio.
			Assert.InRange(Mathf.Abs(Physics.gravity.x), 5, 20);
			Assert.Equal(-100 * GameManager.pixelRatio(), Physics.gravity.y);
		}
	}
}
