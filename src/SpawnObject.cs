/*
 * Keeps a fixed pool of instances of one template object and places them above the top screen
 * edge, singly, in grid formations or at given coordinates, then sets each one's scale, colour and
 * physics, and adds behaviour components as the spawn, physics and formation settings ask. Setup
 * must run first: it fills the pool and stores the retry budget, pixel ratio and base velocity
 * that every spawn path reads. Spawn, SpawnFormation and SpawnPrecise all take objects from
 * SpawnAnObject, which reactivates an idle pooled instance; Spawn and SpawnFormation first test
 * target spots with TrySpawn. SetDifficulty feeds a factor into counts, speeds and masses, and
 * PreserveObjects, PreShutDown and Shutdown hand off or deactivate pooled objects.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/// <summary>
/// Being serializable lets Unity store and edit the public fields of an instance held in a
/// serialized field, such as in the Inspector.
/// </summary>
[System.Serializable]
public class SpawnObject
{
    public GameObject effect;
    public SpawnSettings spawn;
    public PhysicsSettings physics;
    public FormationSettings formation;
    /// <summary>
    /// Grows by rarity + 1 on each IncrementWeight call and is reset to 0 by Setup.
    /// </summary>
    public int spawnWeight = 0;
    /// <summary>
    /// Added, plus one, to spawnWeight on each IncrementWeight, so a rarity of 0 still adds 1.
    /// </summary>
    public int rarity = 0;

    /// <summary>
    /// The pool, sized to spawn.preallocate by Setup, which must run before any other method here
    /// touches it. An inactive entry is free for SpawnAnObject; a null entry was handed off by
    /// PreserveObjects and is refilled by the next Setup.
    /// </summary>
    private GameObject[] Objects;
    /// <summary>
    /// Set by SetDifficulty and multiplied into the Scale* settings, so 0 leaves counts, speeds and
    /// masses at their base values.
    /// </summary>
    public float difficultyScale;
    /// <summary>
    /// Retry budget from Setup; Spawn and SpawnFormation count down from it for every object they
    /// try to place.
    /// </summary>
    private int spawnTries;
    /// <summary>
    /// Factor from Setup that converts setting units to screen units: it multiplies sizes,
    /// SpawnPrecise coordinates and accelerations.
    /// </summary>
    private float pixelRatio;
    /// <summary>
    /// Launch velocity from Setup; each spawn path scales it by physics.VelocityModifier.
    /// </summary>
    private Vector3 defaultVelocity = Vector3.zero;
    /// <summary>
    /// Raised by one for every object the three spawn paths place.
    /// </summary>
    private int objID = 0;
    /// <summary>
    /// Index just after the slot SpawnAnObject handed out last; it can equal Objects.Length, which
    /// the modulo in the scan wraps to 0.
    /// </summary>
    private int lastSeek = 0;

    /// <summary>
    /// Example: rarity 2 raises spawnWeight by 3 per call, so after four calls from 0 it is 12.
    /// </summary>
    public virtual void IncrementWeight()
    {
        spawnWeight += rarity + 1;
    }

    /// <summary>
    /// Only stored; it changes objects spawned afterwards, not ones already active.
    /// </summary>
    public virtual void SetDifficulty(float difficulty)
    {
        difficultyScale = difficulty;
    }

    /// <summary>
    /// Deactivates pooled objects whose renderer is currently seen by a camera, skipping empty
    /// slots; objects out of view are left as they are.
    /// </summary>
    public virtual void PreShutDown()
    {
        int n = Objects.Length;
        for (int i = 0; i < n; i++)
        {
            if (Objects[i] == null)
                continue;

            if (Objects[i].renderer.isVisible)
                Objects[i].SetActive(false);
        }
    }
    
    /// <summary>
    /// Hands every active pooled object to the caller: each goes into the returned array and its
    /// slot is set to null, so SpawnAnObject and Shutdown no longer touch it. The remaining visible
    /// objects are then hidden by PreShutDown.
    /// </summary>
    public virtual UnityScript.Lang.Array PreserveObjects()
    {
        UnityScript.Lang.Array OList = new UnityScript.Lang.Array();
        int n = Objects.Length;
        for (int i = 0; i < n; i++)
        {
            if (Objects[i].activeSelf)
            {
                OList.Add(Objects[i]);
                Objects[i] = null;
            }
        }
        // Runs after the nulling, so the preserved objects are skipped and stay active.
        PreShutDown();
        return OList;
    }

    /// <summary>
    /// Deactivates every pooled object still in a slot, visible or not; preserved objects are no
    /// longer in a slot and are untouched.
    /// </summary>
    public virtual void Shutdown()
    {
        int n = Objects.Length;
        for (int i = 0; i < n; i++)
        {
            if (Objects[i] != null)
                Objects[i].SetActive(false);
        }
    }
    
    /// <summary>
    /// Returns an idle pooled object after activating it and clearing what its last use left, or
    /// null when every slot is active or empty; with an empty pool the loop does not run and null
    /// is returned.
    /// </summary>
    public virtual GameObject SpawnAnObject()
    {
        int n = Objects.Length;
        for (int i = 0; i < n; i++)
        {
            // Example: with 4 slots and lastSeek 3, the slots are checked in the order 3, 0, 1, 2.
            int pos = (i + lastSeek) % n;
            // The scan starts after the slot handed out last, so the pool is used round-robin.
            if (Objects[pos] == null) continue;
            if (Objects[pos].activeSelf == false)
            {
                // Hinge joints left from the previous use are destroyed before reuse;
                // Object.Destroy removes them at the end of the frame, not at once.
                if (Objects[pos].GetComponent("HingeJoint"))
                {
                    HingeJoint[] joints = Objects[pos].GetComponents<HingeJoint>();
                    foreach (HingeJoint joint in joints)
                        Object.Destroy(joint);
                }
                Objects[pos].SetActive(true);
                // Taking slot 3 of 4 sets lastSeek to 4, and the next scan starts at (0 + 4) % 4 =
                // 0.
                lastSeek = pos + 1;
                // The shared material of the template is put back, which undoes colour changes
                // made on the last use; the last use's own copy is destroyed.
                Object.Destroy(Objects[pos].renderer.material);
                Objects[pos].renderer.material = spawn.@object.renderer.sharedMaterial;
                return Objects[pos];
            }
        }
        return null;
    }
    
    /// <summary>
    /// Places one pooled object at given coordinates without TrySpawn's overlap check and returns
    /// it, or null when the pool has no idle object. The two offsets act here as size factors
    /// rather than random shrink ranges.
    /// </summary>
    public virtual GameObject SpawnPrecise(float x, float y, float ScaleXOffset, float ScaleYOffset)
    {
        // offsetSize is the smaller of the two offsets; with equal offsets either serves.
        float offsetSize = 0;

        if (ScaleXOffset < ScaleYOffset)
            offsetSize = ScaleXOffset;
        else
            offsetSize = ScaleYOffset;

        // Base size is TutorialScale from the stored preferences only when TutorialOn and
        // HideClock are both 1, otherwise spawn.ScaleModifier. Example: ScaleModifier 1, PixelSize
        // 10, pixelRatio 1 and offsets 0.5 and 2 give 1 × 10 × 1 × 0.5 = 5, and the stretch below
        // makes the scale (5, 10, 5).
        float scale = (PlayerPrefs.GetInt("TutorialOn") == 1 && PlayerPrefs.GetInt("HideClock") == 1 ? PlayerPrefs.GetFloat("TutorialScale") : spawn.ScaleModifier) *
                      spawn.PixelSize *
                      pixelRatio *
                      offsetSize;
        var o = SpawnAnObject();
        if (o == null)
            return null;

        o.transform.localScale = new Vector3(scale, scale, scale);
        // Coordinates are in setting units: both are scaled by pixelRatio and y counts up from the
        // top screen edge. Example: x 100, y 20, pixelRatio 2 give (200, Screen.height + 40), with
        // up to 5 extra units of random depth.
        o.transform.position = new Vector3(x*pixelRatio, y*pixelRatio + Screen.height, spawn.zDepth + Random.value*5);
        if (o.rigidbody != null)
            o.rigidbody.MovePosition(o.transform.position); //NEW

        float xScale = 1;
        float yScale = 1;

        // Only the longer axis is stretched; equal offsets leave the shape uniform.
        if (ScaleXOffset < ScaleYOffset)
            yScale = ScaleYOffset;
        else if (ScaleYOffset < ScaleXOffset)
            xScale = ScaleXOffset;

        o.transform.localScale = new Vector3(o.transform.localScale.x * xScale, o.transform.localScale.y * yScale, o.transform.localScale.z);
        o.name = spawn.Name + string.Empty; //same name
        // A spawn.color of (0, 0, 0, 0) means no fixed colour; any other value tints this object's
        // own material copy.
        if (spawn.color != new Color(0, 0, 0, 0))
            o.renderer.material.color = spawn.color;

        // Each channel is drawn independently between its min and max; this replaces any fixed
        // colour set just before, and the three-argument Color has alpha 1.
        if (spawn.colorRand.randomize)
        {
            float rRange = spawn.colorRand.rMax - spawn.colorRand.rMin;
            float gRange = spawn.colorRand.gMax - spawn.colorRand.gMin;
            float bRange = spawn.colorRand.bMax - spawn.colorRand.bMin;

            o.renderer.material.color = new Color(
            spawn.colorRand.rMin + Random.value * rRange,
            spawn.colorRand.gMin + Random.value * gRange,
            spawn.colorRand.bMin + Random.value * bRange);
        }

        // The else belongs to the inner if: when the template has a particle system, an object
        // without the component gets one with about a 0.4 chance, and an object still carrying one
        // from its last use has it removed at once. So with a particle system set, no object keeps
        // it for two uses in a row.
        if (spawn.attachedParticles.particleSystem != null)
            if (o.GetComponent("AttachParticleSystem") == null && Random.value > 0.6f)
                (o.AddComponent("AttachParticleSystem") as AttachParticleSystem).SetParams(
                spawn.attachedParticles.particleSystem,
                spawn.attachedParticles.rotate);
            else if (o.GetComponent("AttachParticleSystem"))
                Object.DestroyImmediate(o.GetComponent("AttachParticleSystem"));

        // Everything in this block needs a rigidbody; an object without one still gets its layer
        // and NoUpward below.
        if (o.rigidbody != null) //FORCES START NOW
        {
            o.rigidbody.drag = physics.friction;
            o.rigidbody.angularDrag = physics.angularFriction;

            // Movement components are added on first need and reconfigured on each reuse; a speed
            // of 0 or less leaves any component already on the object untouched.
            if (spawn.slider.speed > 0)
            {
                if (o.GetComponent("Slider") == null)
                    o.AddComponent("Slider");
                (o.GetComponent("Slider") as Slider).Setup(
                spawn.slider.speed,
                spawn.slider.centerSpeed,
                spawn.slider.xScale,
                spawn.slider.yScale,
                spawn.slider.xRange);
            }
            if (spawn.straightLine.speed > 0)
            {
                if (o.GetComponent("Straightline") == null)
                    o.AddComponent("Straightline");
                (o.GetComponent("Straightline") as Straightline).Setup(
                spawn.straightLine.speed);
            }

            // The Z rotation freeze is only ORed in here, never cleared.
            if (physics.NonRotational)
                o.rigidbody.constraints = o.rigidbody.constraints | RigidbodyConstraints.FreezeRotationZ;

            // KeepRotating is set up when minAngularVelocity is non-zero or windBased is set, and
            // reused if already present.
            if (physics.minAngularVelocity != 0 || physics.windBased)
            {
                KeepRotating rot = o.GetComponent("KeepRotating") as KeepRotating;
                if (rot == null)
                    rot = o.AddComponent("KeepRotating") as KeepRotating;
                rot.SetMinimum(physics.minAngularVelocity, physics.windBased);
            }

            // Fader is configured only for a positive fadeTime.
            if (spawn.fader.fadeTime > 0)
            {
                if (o.GetComponent("Fader") == null)
                    o.AddComponent("Fader");
                (o.GetComponent("Fader") as Fader).SetParameters(
                spawn.fader.heightOffset,
                spawn.fader.range,
                spawn.fader.fadeTime,
                spawn.fader.fadeLimit);
            }

            //FORCED START
            o.rigidbody.velocity = defaultVelocity*physics.VelocityModifier*(1 + difficultyScale*physics.ScaleSpeed);
            // The velocity just set grows with difficulty: defaultVelocity (0, -100, 0),
            // VelocityModifier 1.5, difficultyScale 2 and ScaleSpeed 0.25 give (0, -100, 0) × 1.5
            // × 1.5 = (0, -225, 0). Spin about Z is drawn uniformly within
            // ±AngularVelocityRange/2.
            o.rigidbody.angularVelocity = new Vector3(0f, 0f, (Random.value - 0.5f)*physics.AngularVelocityRange);
            // Mass follows the uniform scale and the template's mass: scale 5, MassModifier 2,
            // difficultyScale 0 and template mass 1 give 10.
            o.rigidbody.mass = scale*physics.MassModifier*(1 + difficultyScale*physics.ScaleMass)*spawn.@object.rigidbody.mass;

            //FORCED CONTINUOUS
            float testMag = physics.AdditionalAcceleration.x*physics.AdditionalAcceleration.x +
                            physics.AdditionalAcceleration.y*physics.AdditionalAcceleration.y;
            // testMag is the squared length of the X and Y parts only, so any non-zero X or Y
            // turns the component on and Z is ignored. When both are 0, an Accelerate left from an
            // earlier use is kept but set to zero rather than removed.
            if (testMag > 0)
            {
                Accelerate accelerate = o.GetComponent("Accelerate") as Accelerate;
                if (accelerate == null)
                    accelerate = o.AddComponent("Accelerate") as Accelerate;
                // Accelerations are scaled by pixelRatio like sizes, so they are in the same
                // screen units.
                accelerate.SetAcceleration(physics.AdditionalAcceleration*pixelRatio);
            }
            else if (o.GetComponent("Accelerate") != null)
                (o.GetComponent("Accelerate") as Accelerate).SetAcceleration(Vector3.zero);

            //Acceleration
            testMag = physics.diveBomb.DiveAcceleration.x*physics.diveBomb.DiveAcceleration.x +
                      physics.diveBomb.DiveAcceleration.y*physics.diveBomb.DiveAcceleration.y;
            // Same squared-length test for the dive acceleration; with none, an existing DiveBomb
            // is zeroed instead of removed.
            if (testMag > 0)
            {
                DiveBomb db = o.GetComponent("DiveBomb") as DiveBomb;
                if (db == null)
                    db = o.AddComponent("DiveBomb") as DiveBomb;
                db.SetColors(physics.diveBomb.NormalColor, physics.diveBomb.ActiveColor);
                db.SetAcceleration(physics.diveBomb.DiveAcceleration*pixelRatio);
                db.SetTrigger(physics.diveBomb.Trigger);
            }
            else if (o.GetComponent("DiveBomb") != null)
                (o.GetComponent("DiveBomb") as DiveBomb).SetAcceleration(Vector2.zero);

            // Clumping is added or reconfigured with the two colours and the breaking torque when
            // enabled.
            if (physics.Clumping.Clumps)
            {
                Clumping clump = o.GetComponent("Clumping") as Clumping;
                if (clump == null)
                    clump = o.AddComponent("Clumping") as Clumping;
                clump.SetClumpingScript(
                    physics.Clumping.NormalColor,
                    physics.Clumping.ActiveColor,
                    physics.Clumping.breakingTorque);
            }
            // Shrinker is removed outright when shrinking is off, unlike the acceleration, dive
            // and bias components, which are only zeroed.
            if (physics.Shrink.Shrinks)
            {
                Shrinker shrink = o.GetComponent("Shrinker") as Shrinker;
                if (shrink == null)
                    shrink = o.AddComponent("Shrinker") as Shrinker;
                shrink.SetParams(
                physics.Shrink.Multiplier,
                physics.Shrink.Trigger);
            }
            else if (o.GetComponent("Shrinker"))
                Object.DestroyImmediate(o.GetComponent("Shrinker"));

            if (physics.MovementBias.x != 0 || physics.MovementBias.y != 0)
            {
                if (o.GetComponent("MovementBias") == null)
                    o.AddComponent("MovementBias");
                (o.GetComponent("MovementBias") as MovementBias).SetBias(physics.MovementBias);
            }
            else if (o.GetComponent("MovementBias") != null)
                (o.GetComponent("MovementBias") as MovementBias).SetBias(Vector2.zero);
        } //ELSE NOTHING

        //COMMOMS
        if (physics.OverrideLayer != null)
            o.layer = LayerMask.NameToLayer(physics.OverrideLayer);

        // This class adds NoUpward but does not remove it, so later uses of the same pooled object
        // keep it unless RemoveScriptFromAll is called with its name.
        if (physics.NonUpward)
            if (o.GetComponent("NoUpward") == null)
                o.AddComponent("NoUpward");

        objID++;
        return o;
    }

	
	/// <summary>
	/// Adds the named component to every currently active pooled object, leaving inactive ones
	/// without it; it does not check for one already present.
	/// </summary>
	public virtual void AddScriptToActive(string _script)
	{
	    int n = Objects.Length;
        for (int i = 0; i < n; i++)
        {
            if (Objects[i].activeSelf == true)
            {
                Objects[i].AddComponent(_script);
            }
        }
	}

    /// <summary>
    /// Destroys the first component of the given name on every pooled object, active or not;
    /// Destroy takes effect at the end of the frame.
    /// </summary>
    public virtual void RemoveScriptFromAll(string _script)
    {
        int n = Objects.Length;
        for (int i = 0; i < n; i++)
        {
            Component temp = Objects[i].GetComponent(_script);
            if (temp)
                GameObject.Destroy (temp);
        }
    }

    /// <summary>
    /// Runs one spawn round: a tutorial check or a random gate decides whether anything spawns,
    /// then it places a difficulty-scaled number of single objects or formations. Each single
    /// object gets a random size and an x position outside the exclusion zone, is checked with
    /// TrySpawn, and is configured with the same settings as in SpawnPrecise; here the offsets
    /// shrink rather than stretch, and acceleration also grows with difficulty.
    /// </summary>
    public virtual void Spawn()
	{
        // In the tutorial the round always proceeds and only records FirstSpawn (0 when
        // SpawnThreshold is exactly 1, else 1). Otherwise SpawnThreshold acts as a chance: the
        // round is skipped when a random value exceeds it, so 0.3 spawns in about 30% of calls and
        // 1 in all.
        if (PlayerPrefs.GetInt("TutorialOn") != 0)
            if (spawn.SpawnThreshold == 1)
                PlayerPrefs.SetInt("FirstSpawn", 0);
            else
                PlayerPrefs.SetInt("FirstSpawn", 1);
        else
            if (spawn.SpawnThreshold < Random.value) return;

        // The count is truncated: SpawnNumber 2, ScaleNumber 0.5 and difficultyScale 3 give 3.5,
        // so 3 iterations. A sum below 1 spawns nothing.
        int spawnAmount = (int)(spawn.SpawnNumber + difficultyScale * spawn.ScaleNumber);

        for (int i = 0; i < spawnAmount; i++)
        {
            // Each iteration with Formation set places a whole formation, so spawnAmount then
            // counts formations, not objects.
            if(spawn.Formation)
                SpawnFormation();
            else
            {
                // Uniform size factor: 1 minus a random fraction of the smaller offset. Offsets
                // 0.4 and 0.8 give a factor between 0.6 and 1.
                float scaleSize = 0;
                if (spawn.ScaleXOffset < spawn.ScaleYOffset)
                    scaleSize = 1 - Random.value*spawn.ScaleXOffset;
                else
                    scaleSize = 1 - Random.value*spawn.ScaleYOffset;
                // The floor keeps an offset above 0.9 from making the factor tiny or negative.
                if (scaleSize < 0.1f) scaleSize = 0.1f;

                // Same base size rule as SpawnPrecise, with the random factor in place of the
                // offset.
                float scale =
                    (PlayerPrefs.GetInt("TutorialOn") == 1 && PlayerPrefs.GetInt("HideClock") == 1 ? PlayerPrefs.GetFloat("TutorialScale") : spawn.ScaleModifier) *
                    spawn.PixelSize * pixelRatio *
                    scaleSize;

                // xPosition lies within ±PositionOffset/2, so 2 × xPosition spans ±PositionOffset.
                int tries = spawnTries;
                float xPosition = (Random.value - 0.5f)*spawn.PositionOffset;
                // Redraws while 2 × xPosition falls in the excluded zone. Two-sided: |2x| <
                // ExclusionOffset is rejected, keeping a band around the centre clear. One-sided
                // with ExclusionOffset ≥ 0: values below it are rejected, so only values at or
                // above it survive; with a negative offset values above it are rejected. Example:
                // PositionOffset 1, ExclusionOffset 0.4, two-sided: 2x lies in [-1, 1] and
                // anything in (-0.4, 0.4) is redrawn.
                while (tries > 0 && (!spawn.OneSided ? Mathf.Abs(xPosition*2.0f) < spawn.ExclusionOffset : spawn.ExclusionOffset >= 0 ? xPosition*2.0f < spawn.ExclusionOffset : xPosition*2.0f > spawn.ExclusionOffset))
                {
                    xPosition = (Random.value - 0.5f)*spawn.PositionOffset;
                    tries--;
                }

                // Using up every try, and also a spawnTries of 0, skips this object but keeps the
                // round going.
                if (tries == 0)
                    continue;

                // x is 2 × xPosition × (Screen.width − scale); y starts above the top edge by the
                // object's scale plus up to YScatter × Screen.height / 2. Example: xPosition 0.25,
                // width 800, scale 40 give x = 2 × 0.25 × 760 = 380.
                Vector3 position = new Vector3(2*(xPosition*(Screen.width - scale)),
                    Screen.height + Random.value*spawn.YScatter*Screen.height/2 + scale,
                    spawn.zDepth + Random.value*5.0f);

                tries = spawnTries;
                // A fresh budget for the overlap check; the radius is half the scale, which
                // TrySpawn widens by 10%. With DestructiveSpawn TrySpawn clears the spot and
                // succeeds at once.
                while (tries > 0 && !(TrySpawn(position, scale*0.5f, spawn.@object, spawn.DestructiveSpawn)))
                {
                    xPosition = (Random.value - 0.5f)*spawn.PositionOffset;
                    // A redrawn x inside the exclusion zone is rejected without moving the
                    // position, so the next attempt tests the same spot again; either way one try
                    // is spent.
                    if (!spawn.OneSided ? Mathf.Abs(xPosition*2.0f) < spawn.ExclusionOffset : spawn.ExclusionOffset >= 0 ? xPosition*2.0f < spawn.ExclusionOffset : xPosition*2.0f > spawn.ExclusionOffset)
                        tries--;
                    else
                    {
                        position = new Vector3(2*(xPosition*(Screen.width - scale)),
                            Screen.height + Random.value*spawn.YScatter*Screen.height/2 + scale,
                            spawn.zDepth + Random.value*5.0f);
                        tries--;
                    }
                }

                if (tries == 0)
                    continue;

                var o = SpawnAnObject();
                // An exhausted pool ends the whole round, not just this object, unlike the
                // per-object skips above.
                if (o == null)
                    return;

                o.transform.position = position;
                if (o.rigidbody != null)
                    o.rigidbody.MovePosition(position); //NEW
                o.transform.localScale = new Vector3(scale, scale, scale);

                // Here the offsets shrink: the axis with the larger offset gets a further factor
                // of 1 minus a random fraction of it. Offsets 0.2 and 0.5 give a uniform factor in
                // [0.8, 1], then Y times a factor in [0.5, 1].
                float xScale = 1;
                float yScale = 1;

                if (spawn.ScaleXOffset < spawn.ScaleYOffset)
                    yScale = 1 - Random.value * spawn.ScaleYOffset;
                else if (spawn.ScaleYOffset < spawn.ScaleXOffset)
                    xScale = 1 - Random.value * spawn.ScaleXOffset;

                o.transform.localScale = new Vector3(o.transform.localScale.x * xScale, o.transform.localScale.y * yScale, o.transform.localScale.z);
                o.name = spawn.Name + string.Empty; //same name
                if (spawn.color != new Color(0, 0, 0, 0))
                    o.renderer.material.color = spawn.color;

                if (spawn.colorRand.randomize)
                {
                    float rRange = spawn.colorRand.rMax - spawn.colorRand.rMin;
                    float gRange = spawn.colorRand.gMax - spawn.colorRand.gMin;
                    float bRange = spawn.colorRand.bMax - spawn.colorRand.bMin;

                    o.renderer.material.color = new Color(
                        spawn.colorRand.rMin + Random.value * rRange,
                        spawn.colorRand.gMin + Random.value * gRange,
                        spawn.colorRand.bMin + Random.value * bRange);
                }

                // Same particle rule as in SpawnPrecise: an object carrying the component from its
                // last use loses it.
                if(spawn.attachedParticles.particleSystem != null)
                    if (o.GetComponent("AttachParticleSystem") == null && Random.value > 0.6f)
                        (o.AddComponent("AttachParticleSystem") as AttachParticleSystem).SetParams(
                            spawn.attachedParticles.particleSystem,
                            spawn.attachedParticles.rotate);
                    else if(o.GetComponent("AttachParticleSystem"))
                        Object.DestroyImmediate(o.GetComponent("AttachParticleSystem"));

                if (o.rigidbody != null) //FORCES START NOW
                {
                    o.rigidbody.drag = physics.friction;
                    o.rigidbody.angularDrag = physics.angularFriction;

                    if (spawn.slider.speed > 0)
                    {
                        if (o.GetComponent("Slider") == null)
                            o.AddComponent("Slider");
                        (o.GetComponent("Slider") as Slider).Setup(
                            spawn.slider.speed,
                            spawn.slider.centerSpeed,
                            spawn.slider.xScale,
                            spawn.slider.yScale,
                            spawn.slider.xRange);
                    }
                    if (spawn.straightLine.speed > 0)
                    {
                        if (o.GetComponent("Straightline") == null)
                            o.AddComponent("Straightline");
                        (o.GetComponent("Straightline") as Straightline).Setup(
                            spawn.straightLine.speed);
                    }

                    if (physics.NonRotational)
                        o.rigidbody.constraints = o.rigidbody.constraints | RigidbodyConstraints.FreezeRotationZ;

                    if (spawn.fader.fadeTime > 0)
                    {
                        if (o.GetComponent("Fader") == null)
                            o.AddComponent("Fader");
                        (o.GetComponent("Fader") as Fader).SetParameters(
                            spawn.fader.heightOffset,
                            spawn.fader.range,
                            spawn.fader.fadeTime,
                            spawn.fader.fadeLimit);
                    }

                    if (physics.Clumping.Clumps)
                    {
                        if (o.GetComponent("Clumping") == null)
                            o.AddComponent("Clumping");
                        (o.GetComponent("Clumping") as Clumping).SetClumpingScript(
                            physics.Clumping.NormalColor,
                            physics.Clumping.ActiveColor,
                            physics.Clumping.breakingTorque);
                    }
                    if (physics.Shrink.Shrinks)
                    {
                        Shrinker shrink = o.GetComponent("Shrinker") as Shrinker;
                        if (shrink == null)
                            shrink = o.AddComponent("Shrinker") as Shrinker;
                        shrink.SetParams(
                        physics.Shrink.Multiplier,
                        physics.Shrink.Trigger);
                    }
                    else if (o.GetComponent("Shrinker"))
                        Object.DestroyImmediate(o.GetComponent("Shrinker"));

                    if (physics.minAngularVelocity != 0 || physics.windBased)
                    {
                        if (o.GetComponent("KeepRotating") == null)
                            o.AddComponent("KeepRotating");
                        (o.GetComponent("KeepRotating") as KeepRotating).SetMinimum(physics.minAngularVelocity, physics.windBased);
                    }

                    //FORCED START
                    o.rigidbody.velocity = defaultVelocity * physics.VelocityModifier * (1 + difficultyScale * physics.ScaleSpeed);
                    o.rigidbody.angularVelocity = new Vector3(0f, 0f, (Random.value - 0.5f) * physics.AngularVelocityRange);
                    // Mass uses the uniform scale, before the per-axis shrink: scale 40,
                    // MassModifier 0.1, difficultyScale 2, ScaleMass 0.5 and template mass 1 give
                    // 40 × 0.1 × 2 × 1 = 8.
                    o.rigidbody.mass = scale * physics.MassModifier * (1 + difficultyScale * physics.ScaleMass) * spawn.@object.rigidbody.mass;
                    //FORCED CONTINUOUS
                    float testMag = physics.AdditionalAcceleration.x * physics.AdditionalAcceleration.x +
                                    physics.AdditionalAcceleration.y * physics.AdditionalAcceleration.y;
                    // Unlike SpawnPrecise and SpawnFormation, this path also scales the extra
                    // acceleration by 1 + difficultyScale × ScaleSpeed, the same factor as the
                    // launch velocity.
                    if (testMag > 0)
                    {
                        if (o.GetComponent("Accelerate") == null)
                            o.AddComponent("Accelerate");
                        (o.GetComponent("Accelerate") as Accelerate).SetAcceleration(physics.AdditionalAcceleration * pixelRatio * (1 + difficultyScale * physics.ScaleSpeed));
                    }
                    else if (o.GetComponent("Accelerate") != null)
                        (o.GetComponent("Accelerate") as Accelerate).SetAcceleration(Vector3.zero);

                    //Acceleration
                    if (physics.MovementBias.x != 0 || physics.MovementBias.y != 0)
                    {
                        if (o.GetComponent("MovementBias") == null)
                            o.AddComponent("MovementBias");
                        (o.GetComponent("MovementBias") as MovementBias).SetBias(physics.MovementBias);
                    }
                    else if (o.GetComponent("MovementBias") != null)
                        (o.GetComponent("MovementBias") as MovementBias).SetBias(Vector2.zero);

                    testMag = physics.diveBomb.DiveAcceleration.x * physics.diveBomb.DiveAcceleration.x +
                              physics.diveBomb.DiveAcceleration.y * physics.diveBomb.DiveAcceleration.y;
                    if (testMag > 0)
                    {
                        if (o.GetComponent("DiveBomb") == null)
                            o.AddComponent("DiveBomb");
                        (o.GetComponent("DiveBomb") as DiveBomb).SetColors(physics.diveBomb.NormalColor, physics.diveBomb.ActiveColor);
                        (o.GetComponent("DiveBomb") as DiveBomb).SetAcceleration(physics.diveBomb.DiveAcceleration * pixelRatio);
                        (o.GetComponent("DiveBomb") as DiveBomb).SetTrigger(physics.diveBomb.Trigger);
                    }
                    else if (o.GetComponent("DiveBomb") != null)
                        (o.GetComponent("DiveBomb") as DiveBomb).SetAcceleration(Vector2.zero);
                } //ELSE NOTHING

                //COMMOMS
                if (physics.OverrideLayer != null)
                    o.layer = LayerMask.NameToLayer(physics.OverrideLayer);
                    
                if (physics.NonUpward)
                    if(o.GetComponent("NoUpward") == null)
                        o.AddComponent("NoUpward");
                        
                objID++;
            }


        }
	}

    /// <summary>
    /// Places a grid of objects in two passes over the same rows and columns. The first pass runs
    /// TrySpawn on every cell, which with DestructiveSpawn deactivates whatever overlaps it; its
    /// result is not kept. The second pass takes pooled objects and puts them in the cells without
    /// overlap checks. Clump mode packs objects side by side from a random start; otherwise cells
    /// spread across the screen width.
    /// </summary>
    public virtual void SpawnFormation()
    {
        // Rows and columns are floats and the loops run while the index is below them, so the
        // count is rounded up: 2.3 rows give rows 0, 1 and 2.
        float rows = formation.Rows + Random.value * formation.RandomRows + difficultyScale * formation.ScaleRows;
        float cols = formation.Columns + Random.value * formation.RandomColumns + difficultyScale * formation.ScaleColumns;

        // One size factor for the whole formation.
        float scaleSize = 1 - Random.value * formation.FormationScaleOffset;

        // Row pitch in screen units: PositionOffset 0.5, width 800 and 4 columns give 0.5 × 800 ×
        // 2 / 4 = 200. It also caps the object size and sets the overlap radius outside Clump
        // mode.
        float pixel = spawn.PositionOffset * Screen.width * 2 / cols;

        Vector3 start = new Vector3();
        // Clump formations shift right by a random amount up to 0.625 × Screen.width; other
        // formations do not shift.
        if (formation.Clump)
            start = new Vector3(Screen.width * 0.125f * Random.value * 5, 0, 0);

        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < cols; x++)
            {
                // The check positions are the placement pass's positions.
                Vector3 position = new Vector3(2 * ((x - cols * 0.5f) * spawn.PositionOffset * ((Screen.width / cols) * 0.8f)),
                    Screen.height + pixel * (y + 1) + spawn.YScatter*Screen.height,
                    spawn.zDepth);
                float scale = 0;

                if (formation.Clump)
                {
                    scale =
                    (PlayerPrefs.GetInt("TutorialOn") == 1 && PlayerPrefs.GetInt("HideClock") == 1 ? PlayerPrefs.GetFloat("TutorialScale") : spawn.ScaleModifier) *
                            spawn.PixelSize * pixelRatio *
                            scaleSize;
                    // Capped at the row pitch, as in the placement pass.
                    if (scale > pixel)
                        scale = pixel;
                    // Clumped cells are spaced 1.1 × scale apart in x and 1.5 × scale in y, offset
                    // by start.x; with 4 columns, scale 50 and start.x 0, x runs from −110 to 55.
                    position = new Vector3((x - cols * 0.5f) * scale * 1.1f + start.x,
                    Screen.height + scale * 1.5f * (y + 1),
                    spawn.zDepth);
                }

                // Only TrySpawn's side effect matters here: the return value decides how often it
                // is repeated but is not passed on to the placement pass.
                int tries = spawnTries;
                if(formation.Clump)
                    while (tries > 0 && !TrySpawn(position, scale*0.5f, spawn.@object, spawn.DestructiveSpawn))
                    {
                        tries--;
                    }
                else
                    while (tries > 0 && !TrySpawn(position, pixel * 0.5f, spawn.@object, spawn.DestructiveSpawn))
                    {
                        tries--;
                    }
            }
            
        }

        // Placement pass: the size factor, cap and positions match the first pass, except that
        // non-clumped objects also get up to 5 units of random depth.
        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < cols; x++)
            {
                float scale =
                    (PlayerPrefs.GetInt("TutorialOn") == 1 && PlayerPrefs.GetInt("HideClock") == 1 ? PlayerPrefs.GetFloat("TutorialScale") : spawn.ScaleModifier) *
                    spawn.PixelSize * pixelRatio * scaleSize;

                if (scale > pixel)
                    scale = pixel;

                Vector3 position = Vector3.zero;
                    // Non-clumped x is 2 × (x − cols/2) × PositionOffset × (Screen.width / cols ×
                    // 0.8). With 4 columns, PositionOffset 0.5 and width 800 the columns sit at
                    // −320, −160, 0 and 160.
                    if(formation.Clump)
                        position = new Vector3((x - cols*0.5f)*scale*1.1f + start.x,
                            Screen.height + scale*1.5f*(y + 1),
                            spawn.zDepth);
                    else
                        position = new Vector3(2 * ((x - cols*0.5f)*spawn.PositionOffset*((Screen.width/cols)*0.8f)),
                            Screen.height + pixel*(y + 1) + spawn.YScatter*Screen.height,
                            spawn.zDepth + Random.value*5.0f);

                // Per-object factor from the smaller offset; unlike Spawn it is not floored at
                // 0.1.
                float sizeScale = 1;

                if (spawn.ScaleXOffset < spawn.ScaleYOffset)
                    sizeScale = 1 - Random.value*spawn.ScaleXOffset;
                else
                    sizeScale = 1 - Random.value * spawn.ScaleYOffset;

                
                scale *= sizeScale;

                var o = SpawnAnObject();
                // A full pool skips this cell but keeps trying the rest, unlike Spawn, which
                // stops.
                if (o == null)
                    continue;

                o.transform.position = position;
                if (o.rigidbody != null)
                    o.rigidbody.MovePosition(position); //NEW
                o.transform.localScale = new Vector3(scale, scale, scale);

                if (spawn.color != new Color(0, 0, 0, 0))
                    o.renderer.material.color = spawn.color;

                if (spawn.colorRand.randomize == true)
                {
                    float rRange = spawn.colorRand.rMax - spawn.colorRand.rMin;
                    float gRange = spawn.colorRand.gMax - spawn.colorRand.gMin;
                    float bRange = spawn.colorRand.bMax - spawn.colorRand.bMin;

                    o.renderer.material.color = new Color(
                        spawn.colorRand.rMin + Random.value*rRange,
                        spawn.colorRand.gMin + Random.value*gRange,
                        spawn.colorRand.bMin + Random.value*bRange);
                }

                if (spawn.attachedParticles.particleSystem != null)
                    if (o.GetComponent("AttachParticleSystem") == null && Random.value > 0.6f)
                        (o.AddComponent("AttachParticleSystem") as AttachParticleSystem).SetParams(
                            spawn.attachedParticles.particleSystem,
                            spawn.attachedParticles.rotate);
                    else if (o.GetComponent("AttachParticleSystem"))
                        Object.DestroyImmediate(o.GetComponent("AttachParticleSystem"));

                // Same shrink of the axis with the larger offset as in Spawn, applied after the
                // colour.
                float xscale = 1;
                float yscale = 1;
                if (spawn.ScaleXOffset < spawn.ScaleYOffset)
                    yscale = 1 - Random.value * spawn.ScaleYOffset;
                else if (spawn.ScaleYOffset < spawn.ScaleXOffset)
                    xscale = 1 - Random.value * spawn.ScaleXOffset;
                o.transform.localScale = new Vector3(o.transform.localScale.x * xscale, o.transform.localScale.y * yscale, o.transform.localScale.z); //FIX SIZE

                o.name = spawn.Name + string.Empty; //same name
                float testMag;
                // Rigidbody setup for formations: velocity and mass are not scaled by difficulty
                // here.
                if (o.rigidbody != null) //FORCES START NOW
                {
                    o.rigidbody.drag = physics.friction;
                    o.rigidbody.angularDrag = physics.angularFriction;

                    if (spawn.slider.speed > 0)
                    {
                        if (o.GetComponent("Slider") == null)
                            o.AddComponent("Slider");
                        (o.GetComponent("Slider") as Slider).Setup(
                            spawn.slider.speed,
                            spawn.slider.centerSpeed,
                            spawn.slider.xScale,
                            spawn.slider.yScale,
                            spawn.slider.xRange);
                    }
                    if (spawn.straightLine.speed > 0)
                    {
                        if (o.GetComponent("Straightline") == null)
                            o.AddComponent("Straightline");
                        (o.GetComponent("Straightline") as Straightline).Setup(
                            spawn.straightLine.speed);
                    }

                    if (physics.NonRotational)
                        o.rigidbody.constraints = o.rigidbody.constraints | RigidbodyConstraints.FreezeRotationZ;

                    if (physics.minAngularVelocity != 0 || physics.windBased)
                    {
                        if (o.GetComponent("KeepRotating") == null)
                            o.AddComponent("KeepRotating");
                        (o.GetComponent("KeepRotating") as KeepRotating).SetMinimum(physics.minAngularVelocity, physics.windBased);
                    }

                    //FORCED START
                    o.rigidbody.velocity = defaultVelocity * physics.VelocityModifier;
                    // The velocity above ignores difficultyScale, unlike Spawn and SpawnPrecise.
                    // Spin is drawn within ±AngularVelocityRange/2.
                    o.rigidbody.angularVelocity = new Vector3(0f, 0f, (Random.value - 0.5f) * physics.AngularVelocityRange);
                    // Mass uses the scale after sizeScale but before the per-axis shrink.
                    o.rigidbody.mass = scale * physics.MassModifier * spawn.@object.rigidbody.mass;

                    //FORCED CONTINUOUS
                    testMag = physics.AdditionalAcceleration.x * physics.AdditionalAcceleration.x +
                                      physics.AdditionalAcceleration.y * physics.AdditionalAcceleration.y;
                    if (testMag > 0)
                    {
                        if (o.GetComponent("Accelerate") == null)
                            o.AddComponent("Accelerate");
                        (o.GetComponent("Accelerate") as Accelerate).SetAcceleration(physics.AdditionalAcceleration * pixelRatio);
                    }

                    if (spawn.fader.fadeTime > 0)
                    {
                        if (o.GetComponent("Fader") == null)
                            o.AddComponent("Fader");
                        (o.GetComponent("Fader") as Fader).SetParameters(
                            spawn.fader.heightOffset,
                            spawn.fader.range,
                            spawn.fader.fadeTime,
                            spawn.fader.fadeLimit);
                    }
                }



                // DiveBomb, Clumping and Shrinker are configured outside the rigidbody check here,
                // so they are applied even to objects without a rigidbody.
                testMag = physics.diveBomb.DiveAcceleration.x * physics.diveBomb.DiveAcceleration.x +
                          physics.diveBomb.DiveAcceleration.y * physics.diveBomb.DiveAcceleration.y;
                if (testMag > 0)
                {
                    if (o.GetComponent("DiveBomb") == null)
                        o.AddComponent("DiveBomb");
                    (o.GetComponent("DiveBomb") as DiveBomb).SetColors(physics.diveBomb.NormalColor, physics.diveBomb.ActiveColor);
                    (o.GetComponent("DiveBomb") as DiveBomb).SetAcceleration(physics.diveBomb.DiveAcceleration * pixelRatio);
                    (o.GetComponent("DiveBomb") as DiveBomb).SetTrigger(physics.diveBomb.Trigger);
                }
                else if (o.GetComponent("DiveBomb") != null)
                    (o.GetComponent("DiveBomb") as DiveBomb).SetAcceleration(Vector2.zero);

                if (physics.Clumping.Clumps)
                {
                    Clumping clump = o.GetComponent("Clumping") as Clumping;
                    if (clump == null)
                        clump = o.AddComponent("Clumping") as Clumping;
                    clump.SetClumpingScript(
                        physics.Clumping.NormalColor,
                        physics.Clumping.ActiveColor,
                        physics.Clumping.breakingTorque);
                }
                if (physics.Shrink.Shrinks)
                {
                    Shrinker shrink = o.GetComponent("Shrinker") as Shrinker;
                    if (shrink == null)
                        shrink = o.AddComponent("Shrinker") as Shrinker;
                    shrink.SetParams(
                    physics.Shrink.Multiplier,
                    physics.Shrink.Trigger);
                }
                else if (o.GetComponent("Shrinker"))
                    Object.DestroyImmediate(o.GetComponent("Shrinker"));

                //COMMOMS
                if (physics.OverrideLayer != null)
                    o.layer = LayerMask.NameToLayer(physics.OverrideLayer);

                if (physics.NonUpward)
                    if (o.GetComponent("NoUpward") == null)
                        o.AddComponent("NoUpward");

                objID++;
            }
        }
    }

    /// <summary>
    /// Reports whether a sphere of 1.1 × scale around position is free of colliders on layers that
    /// collide with this spawn's layer. With destroy set, each such collider's object is
    /// deactivated instead and the result is always true; without it, the first one found gives
    /// false. No overlaps give true.
    /// </summary>
    public virtual bool TrySpawn(Vector3 position, float scale, GameObject self, bool destroy)
    {
        // Mask −1 includes every layer; filtering happens below. Example: scale 20 gives a radius
        // of 22.
        Collider[] Spheres = Physics.OverlapSphere(position, scale * 1.1f, -1);
        int p = Spheres.Length;
        for (int i = 0; i < p; i++)
        {
            // The layer compared is the override layer when one is named, otherwise the template's
            // own layer; pairs set to ignore each other in the physics settings never block a
            // spawn.
            if (Physics.GetIgnoreLayerCollision((physics.OverrideLayer == null ? self.layer : LayerMask.NameToLayer(physics.OverrideLayer)), Spheres[i].gameObject.layer))
                continue;

            // A deactivated object held in a pool of this class becomes free for that pool's
            // SpawnAnObject.
            if (destroy)
                Spheres[i].gameObject.SetActive(false);
            else
                return false;
        }
        return true;
    }

	/// <summary>
	/// Prepares the pool and the values every spawn path reads; it must run before any other
	/// method, since those read Objects. It keeps existing instances when the size matches, refills
	/// null slots left by PreserveObjects, and leaves every instance inactive.
	/// </summary>
	public virtual void Setup (int _spawnTries, float _pixelRatio, Vector3 _defaultVelocity)
	{
        spawnTries = _spawnTries;
        pixelRatio = _pixelRatio;
        defaultVelocity = _defaultVelocity;

        // A fresh Setup restarts the weight from 0.
        spawnWeight = 0;

        if (Objects == null)
        {
            Objects = new GameObject[spawn.preallocate];
        }

        // A new size replaces the whole array with empty slots, so every slot is instantiated
        // again below.
        if (Objects.Length != spawn.preallocate)
        {
            Objects = new GameObject[spawn.preallocate];
        }

	    int n = Objects.Length;
        for (int i = 0; i < n; i++)
        {
            // New instances are created at the origin; they are placed only when a spawn path
            // takes them.
            if(Objects[i] == null)
                Objects[i] = Object.Instantiate(spawn.@object, new Vector3(0,0,0), Quaternion.identity) as GameObject;
            // Every instance, new or kept, is deactivated, which makes the whole pool free for
            // SpawnAnObject.
            Objects[i].SetActive(false);
        }
	}
}
