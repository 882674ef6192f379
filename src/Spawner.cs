/*
 * Decides when each of its spawn objects appears, and which one, either by playing sequences in
 * order or by a weighted random choice. It also sets scene gravity and the gun's parameters. Setup
 * must run first: it sets ready, totals the spawn priorities, configures each object and picks the
 * mode, and UpdateSpawner does nothing until then. Each frame UpdateSpawner runs either
 * SequencedUpdate, which steps through sequences and their precision spawns, or RandomUpdate,
 * which times spawns with a refilling bucket and switches the current object through SelectSpawn.
 * Both paths share the paused flag and currDelay or SpawnTimer, and difficulty grows with play
 * time.
 */
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// One scripted spawn: which object index to use, its position and scale, the wait before the next
/// entry, and whether it joins the tagged list that must empty before the spawner reports being
/// over.
/// </summary>
[System.Serializable]
public class PrecisionSpawn{
	public int spawnMode;
	public float x;
	public float y;
	public float xScale;
	public float yScale;
	public float delay;
	public bool tagged;
}

[System.Serializable]
public class SpawnSequence {
	public float time;
	public int spawnMode;
	public bool random;
	public int[] limitRandom;
	public bool precise;
	public float difficulty;
	public PrecisionSpawn[] precisionSpawns;
	public bool changeGravity = false;
	public Vector3 gravity;
	public bool wait;
	
	//Dynamic Variables
	public Vector3 lastGravity;
	
}

[System.Serializable]
public class Spawner {
	public GunParameters gunParameters;
	public SpawnObject[] objects;
	
	//spawn priority:
	public int spawnWeight;
	public int lastRand;

	public float SpawnRate = 1;
	public float ChangeScale = 1;
	public int StartSpawn;
	public int SpawnTries = 6;
	public Vector3 DefaultVelocity = new Vector3(0,0,0);
	public float StartingDifficulty;
	public SpawnSequence[] sequences;
	public int seed;
	
	public bool ready = false;
	
	
	//For Spawn Priority
	private int spawnPriorityTotals;
	
	private bool paused;
	private bool waiting;
	private float gameTime;
	public int currSpawn = 0;
	/// <summary>
	/// Countdown for switching objects, loaded in turn with ChangeTime, postDelay, preDelay or a
	/// pause length, depending on the phase that is running.
	/// </summary>
	public float SpawnTimer;
	/// <summary>
	/// Seconds left until the next spawn in RandomUpdate; it is refilled after each spawn.
	/// </summary>
	public float SpawnBucket;
	private float pixelRatio;
	
	//Sequenced variables
	private bool sequenced;
	/// <summary>
	/// Objects spawned by tagged precision spawns; SequencedUpdate drops destroyed or inactive
	/// ones, and the spawner is not reported over until this list is empty.
	/// </summary>
	private Array taggedObjects;
	public bool sequenceOver;
	private SpawnSequence currSequence;
	public int currSequenceIndex;
	public float sequenceTimer;
	public float currDelay;
	private int currPrecisionIndex;
	private PrecisionSpawn currPrecisionSpawn;
	
	////Dynamic Variables
	public float difficulty;
	public int DebugTime;
	public int dSize;
	public Vector3 Gravity = Vector3.zero;
	public int numObjects;
	
	//Presets for save function
	public virtual void PrepareShutdown() {
		foreach (SpawnObject obj in objects)
			obj.PreShutDown();
	}
	
	//Preserve objects for the bullet level
	public virtual Array PreserveObjects() {
		// Concatenates the preserved list of every spawn object into one array.
		Array preserved = new Array();
		foreach (SpawnObject obj in objects)
			preserved = preserved.Concat(obj.PreserveObjects());
		return preserved;
	}
	
	//Hides the Objects so next scene doesn't freeze.
	public virtual void Shutdown() {
		foreach (SpawnObject obj in objects)
			obj.Shutdown();
	}
	
	public virtual void Setup() {
		ready = true;
		// Gravity and velocities are multiplied by GameManager's pixel ratio before use.
		pixelRatio = GameManager.pixelRatio();
		Physics.gravity = Gravity * pixelRatio;
		GameObject gun = GameObject.Find("Gun");
		if (gun)
			(gun.GetComponent("GunScript") as GunScript).SetParameters(gunParameters);
		sequenceOver = false;
		spawnWeight = 0;
		int numObjects = objects.Length;
		int i;
		spawnPriorityTotals = 0;
		for (i = 0; i < numObjects; ++i) {
			// The sum of all priorities sets the range for SelectSpawn's weighted draw; for
			// example, priorities 2, 3 and 5 give 10.
			spawnPriorityTotals = (int)(spawnPriorityTotals + objects[i].spawn.SpawnPriority);
			// Each object gets the default velocity scaled by half the pixel ratio.
			objects[i].Setup(SpawnTries, pixelRatio, DefaultVelocity * (pixelRatio * .5f));
		}
		
		difficulty = StartingDifficulty;
		// The tutorial forces difficulty 0; otherwise infinite mode adds 5 per DifficultyMode
		// step, so mode 2 adds 10.
		if (PreviewLabs.PlayerPrefs.GetInt("TutorialOn") != 0)
			difficulty = 0;
		else if (PreviewLabs.PlayerPrefs.GetInt("Infinite") != 0)
			difficulty += 5 * PreviewLabs.PlayerPrefs.GetInt("DifficultyMode");
		
		currSpawn = StartSpawn;
		// A non-empty sequences array selects sequenced mode; seeding Random makes its random
		// choices repeat for the same seed.
		if (sequences != null && sequences.Length > 0) {
			Random.seed = seed;
			taggedObjects = new Array();
			sequenced = true;
			sequenceOver = false;
			currSequenceIndex = 0;
			currSequence = sequences[currSequenceIndex];
			sequenceTimer = currSequence.time;
			if (currSequence.changeGravity) {
				currSequence.lastGravity = Physics.gravity;
				Physics.gravity = currSequence.gravity * pixelRatio;
			}
			
			if (currSequence.precisionSpawns.Length > 0) {
				currPrecisionIndex = 0;
				currPrecisionSpawn = currSequence.precisionSpawns[currPrecisionIndex];
			}
			
		}
		else {
			paused = false;
			// Only random mode primes the timers here; gameTime starts at DebugTime, which shifts
			// which objects have already passed their SpawnStartTime.
			SpawnTimer = objects[currSpawn].spawn.ChangeTime * ChangeScale;
			SpawnBucket = SpawnRate;	//Start with full bucket
			gameTime = 0;
			gameTime += DebugTime;
		}
	}
	
	public virtual void UpdateSpawner() {
		if (!ready)
			return;
		// Sequences play only when the stored Level value is 1; in every other case the random
		// path runs, even when sequences are set.
		if (sequenced && PreviewLabs.PlayerPrefs.GetInt("Level") == 1)
			SequencedUpdate();
		else
			RandomUpdate();
		
		// Difficulty grows by about 0.016 per second, so one minute adds roughly 0.96.
		difficulty += Time.deltaTime * .016f;
	}
	
	public virtual void AddScriptToActive(string _script) {
		int numObjects = objects.Length;
		int i;
		for (i = 0; i < numObjects; ++i)
			objects[i].AddScriptToActive(_script);
	}
	
	/// <summary>
	/// When the timer runs out, RandomUpdate calls SelectSpawn while paused, and that call picks a
	/// new object.
	/// </summary>
	public virtual void PauseSpawns(float _time) {
		paused = true;
		SpawnTimer = _time;
	}
	
	public virtual void RemoveScriptFromAll(string _script) {
		int numObjects = objects.Length;
		int i;
		for (i = 0; i < numObjects; ++i) {
			objects[i].RemoveScriptFromAll(_script);
		}
	}
	
	//The function is called when a sequence is active, and is used in update
	public virtual void SequencedUpdate() {
		
		//Remove objects from tagged list once they are gone or inactive
		if (taggedObjects.length > 0) {
			// Stepping i back after RemoveAt keeps the next item, which has shifted into slot i,
			// from being skipped.
			for (int i = 0; i < taggedObjects.length; ++i) {
				if ((taggedObjects[i] as GameObject) == null || !(taggedObjects[i] as GameObject).active) {
					taggedObjects.RemoveAt(i);
					i--;
				}
			}
		}
		
		dSize = taggedObjects.length;
		if (sequenceOver)
			return;
		
		// currDelay is the gap before the next precision spawn, or before the next fixed spawn.
		currDelay -= Time.deltaTime;
		
		if (currSequence.precisionSpawns.Length > 0) {
			if (currDelay <= 0) {
				GameObject spawned = objects[currPrecisionSpawn.spawnMode].SpawnPrecise(	currPrecisionSpawn.x, currPrecisionSpawn.y, 
																			currPrecisionSpawn.xScale, currPrecisionSpawn.yScale);
				if (currPrecisionSpawn.tagged)
					taggedObjects.Add(spawned);
				// Each entry's delay is the wait after it, so the first entry fires as soon as the
				// delay already pending runs out.
				currDelay = currPrecisionSpawn.delay;
				currPrecisionIndex++;
				// After the last entry the sequence advances at once, without checking
				// sequenceTimer.
				if (currPrecisionIndex >= currSequence.precisionSpawns.Length)
					IterateSequence();
				else
					currPrecisionSpawn = currSequence.precisionSpawns[currPrecisionIndex];
			}
		} else {
			sequenceTimer -= Time.deltaTime;
			if (sequenceTimer <= 0) {
				// An expired sequence holds until every tagged object is gone.
				if (taggedObjects.length > 0)
					return;
				IterateSequence();
			} else if (currSequence.random) {
				RandomUpdate();
			} else if (currDelay <= 0 && !paused){
				currDelay = SpawnRate;
				objects[currSequence.spawnMode].SetDifficulty(currSequence.difficulty);
				objects[currSequence.spawnMode].Spawn();
				if (objects[currSequence.spawnMode].spawn.CycleSpawn)
					paused = true;
			}
		}
		
	}
	
	public virtual void IterateSequence() {
		currSequenceIndex++;
		if (currSequenceIndex >= sequences.Length)
			sequenceOver = true;
		else {
			currSequence = sequences[currSequenceIndex];
			sequenceTimer = currSequence.time;
			if (currSequence.precisionSpawns.Length > 0) {
				currPrecisionIndex = 0;
				currPrecisionSpawn = currSequence.precisionSpawns[currPrecisionIndex];
			}
			// Random rotation in the new stage starts from the first index in limitRandom.
			if (currSequence.limitRandom.Length > 0)
				currSpawn = currSequence.limitRandom[0];
			if (currSequence.changeGravity) {
				// The gravity in effect is recorded before the stage's own gravity replaces it.
				currSequence.lastGravity = Physics.gravity;
				Physics.gravity = currSequence.gravity * pixelRatio;
			}
			if (!currSequence.wait)
				paused = false;
		}
	}
	
	public virtual bool SequenceOver() { return (sequenceOver && taggedObjects.length == 0); }
	public virtual bool Done() { return (sequenceOver && taggedObjects.length == 0); }
	
	//The main spawning function...
	public virtual void RandomUpdate() {
		// SpawnBucket paces single spawns, while SpawnTimer paces switching to another object.
		SpawnBucket -= Time.deltaTime;
		SpawnTimer -= Time.deltaTime;
		if (SpawnBucket <= 0 && !paused) {
			// The bucket refills to SpawnRate, or to 3 seconds when the TutorialOn value equals 1.
			SpawnBucket = (PreviewLabs.PlayerPrefs.GetInt("TutorialOn") != 1 ? SpawnRate : 3);
			
			bool cycle = false;
			if (objects[currSpawn].spawn.partners.Length > 0) {
				
				int arrayLength = objects[currSpawn].spawn.partners.Length;	

				// Picks one partner: with 3 partners and Random.value 0.9, RoundToInt(3.7) is 4,
				// and 4 % 3 gives position 1.
				int index = objects[currSpawn].spawn.partners[(Mathf.RoundToInt(Random.value * arrayLength + 1) % arrayLength)];
				
				// The partner replaces the current object half the time, or always when
				// SpawnThreshold is 0, and cycle then skips the normal spawn.
				if (Random.value >= .5f || objects[currSpawn].spawn.SpawnThreshold == 0) {
					objects[index].SetDifficulty(difficulty);
					objects[index].Spawn();
					cycle = true;
				}
			}
			
			if (!cycle) {
				objects[currSpawn].SetDifficulty(difficulty);
				objects[currSpawn].Spawn();
				// A CycleSpawn object spawns once and then pauses for 5 seconds, after which
				// SelectSpawn goes straight to a new choice.
				if (objects[currSpawn].spawn.CycleSpawn)
					CycleSpawn();
			}
		}
		
		if (SpawnTimer <= 0) {
			// Here the preDelay has ended, so the object's ChangeTime period begins (scaled by 1.3
			// when TutorialOn equals 1) and spawning resumes.
			if (waiting) {
				SpawnTimer = objects[currSpawn].spawn.ChangeTime * (PreviewLabs.PlayerPrefs.GetInt("TutorialOn") != 1 ? ChangeScale : 1.3f);
				paused = false;
				waiting = false;
			}
			else
				SelectSpawn();
		}
	}
	
	/// <summary>
	/// Works over two timer expiries: the first pauses for the current object's postDelay, and the
	/// next picks a new object and starts its preDelay or ChangeTime.
	/// </summary>
	private void SelectSpawn() {
		if (!paused) {
			paused = true;
			SpawnTimer = objects[currSpawn].spawn.postDelay * ChangeScale;
		}
		else {
			paused = false;
			int randIndex = 0;
			
			// postSpawn names a follow-up object index that is taken with probability chance.
			if (objects[currSpawn].spawn.postSpawn.chance > Random.value) {
				currSpawn = objects[currSpawn].spawn.postSpawn.@object;
			} else {
				int preValue = currSpawn;
				int tries = 0;
				randIndex = Mathf.RoundToInt(Random.value * spawnPriorityTotals);
				
				// Up to 10 draws try to land on an object other than the current one; if none
				// does, the current one stays.
				while (preValue == currSpawn && tries < 10) {
					tries++;
					randIndex = Mathf.RoundToInt(Random.value * spawnPriorityTotals);
					
					// Checks for the smallest weight, works with each other func to even out spawn rates.
					numObjects = objects.Length;
					int i;
					for (i = 0; i < numObjects; ++i) {
						// Walks the priorities as a cumulative range. With priorities 2, 3, 5 and
						// a draw of 4, object 0 fails and leaves 2, then object 1 matches (3 > 2)
						// if it has started and its weight is below the global spawnWeight. A
						// started object whose weight lags can also win at random about 70% of the
						// time.
						if ((objects[i].spawn.SpawnPriority > randIndex
							&& gameTime >= objects[i].spawn.SpawnStartTime
							&& objects[i].spawnWeight < spawnWeight)
							|| (objects[i].spawnWeight < spawnWeight
							&& Random.value > .3f
							&& gameTime > objects[i].spawn.SpawnStartTime)) {
							// Objects whose start time is less than 15 seconds past gameTime, or
							// already reached, get their weight caught up to the global count.
							if (objects[i].spawn.SpawnStartTime - gameTime < 15f)
								objects[i].spawnWeight = spawnWeight;
							spawnWeight--;
							currSpawn = i; //break the outer loop.
							break;
						}
						randIndex = (int)(randIndex - objects[i].spawn.SpawnPriority);
					}
				}
				// Only objects whose weight lags behind this global count can be chosen through
				// the loop.
				spawnWeight++;
			}
			
			lastRand = randIndex;
			objects[currSpawn].IncrementWeight();
			
			if (objects[currSpawn].effect != null)
				(objects[currSpawn].effect.GetComponent("Effect") as Effect).Do();
			
			// A positive preDelay adds a paused wait marked by waiting, and RandomUpdate starts
			// ChangeTime when it ends.
			if (objects[currSpawn].spawn.preDelay > 0) {
				waiting = true;
				paused = true;
				SpawnTimer = objects[currSpawn].spawn.preDelay * ChangeScale;
			}
			else
				SpawnTimer = objects[currSpawn].spawn.ChangeTime * ChangeScale;
		}
	}
	
	private void CycleSpawn() {
		paused = true;
		SpawnTimer = 5;
	}
	
	public virtual void SetTime(float time) {
		// gameTime is compared with each object's SpawnStartTime in SelectSpawn.
		gameTime = time;
	}
	
	public virtual void RestoreGravity() {
		// Returns scene gravity to this spawner's base value, replacing any gravity a sequence
		// set.
		Physics.gravity = Gravity * pixelRatio;
	}
}
