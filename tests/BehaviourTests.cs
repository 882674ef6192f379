/*
 * Each test clones the first ball prefab of the ClassicSpawner object through Body, gives the
 * clone one behaviour script, runs frames through Host and checks the resulting velocities,
 * scales, colours, activity or physics settings. Body turns gravity off, so motion comes only from
 * the scripts, from velocities the tests set and from contacts. EmitterLookup serves the particle
 * test by finding an emitter among an object's children.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

public class BehaviourTests
{
	/// <summary>A ball of the classic spawner, placed on screen without gravity.</summary>
	static GameObject Body(float x, float y, float size = 100, string name = "Probe")
	{
		var prefab = GameObject.Find("ClassicSpawner").GetComponent<SpawnSystem>().spawner.objects[0].spawn.@object;
		var o = (GameObject)Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);
		o.name = name;
		o.transform.localScale = new Vector3(size, size, size);
		o.rigidbody.useGravity = false;
		return o;
	}

	/// <summary>
	/// xUnit builds a new instance for every test, so each test starts its own returning session.
	/// </summary>
	public BehaviourTests() => Play.Start(returning: true);

	[Fact]
	public void AccelerateNoUpwardAndMovementBiasShapeTheMotion()
	{
		// At 30 frames a second, 60 frames are two seconds, so an upward acceleration of 100 gives
		// a y speed near 200; NoUpward must strip only the sinker's upward 50.
		var rocket = Body(-500, 0);
		rocket.AddComponent<Accelerate>().SetAcceleration(new Vector2(0, 100));
		var sinker = Body(0, 0);
		sinker.rigidbody.velocity = new Vector3(10, 50, 5);
		sinker.AddComponent<NoUpward>();
		var biased = Body(500, 0);
		biased.AddComponent<MovementBias>().SetBias(new Vector2(30, 0));
		biased.rigidbody.velocity = new Vector3(100, 0, 0);
		// An obstacle 60 to the right of and 95 below the biased ball gives the glancing contact.
		Body(560, -95);
		Host.Frames(60);
		Assert.InRange(rocket.rigidbody.velocity.y, 195, 205);
		Assert.Equal(new Vector3(10, 0, 5), sinker.rigidbody.velocity);
		// The glancing contact leaves about 95; the bias takes some 11 more off as they part.
		Assert.InRange(biased.rigidbody.velocity.x, 80, 88);
	}

	[Fact]
	public void ADiveBomberDivesWhenStruckByItsTrigger()
	{
		var diver = Body(0, 0);
		var dive = diver.AddComponent<DiveBomb>();
		dive.SetColors(Color.white, new Color(1, 0, 0));
		dive.SetAcceleration(new Vector2(0, -300));
		var bullet = Body(0, -200, 50);
		bullet.layer = LayerMask.NameToLayer("Bullets");
		dive.SetTrigger(bullet);
		// A second body sits beside the diver and is not set as its trigger.
		var other = Body(-90, 0, 50);
		Host.Frames(2);
		Assert.Null(diver.GetComponent<Accelerate>());
		// At 600 a second the bullet crosses its 200 gap in a third of a second, about 10 frames,
		// well inside the 40 that follow.
		bullet.rigidbody.velocity = new Vector3(0, 600, 0);
		Host.Frames(40);
		Assert.Equal(new Vector3(0, -300, 0), diver.GetComponent<Accelerate>().Acceleration);
		Assert.Equal(new Color(1, 0, 0), diver.renderer.material.color);
	}

	[Fact]
	public void AFaderAppearsAtItsHeightAndBecomesSolidOnceFadedIn()
	{
		var fader = Body(0, 0).AddComponent<Fader>();
		fader.SetParameters(0.5f, 0, 0.5f, 0.5f);
		// With the screen 640 high, a height of 0.5 places it at y 320 at once, before any frame
		// runs.
		Assert.Equal(0.5f * Screen.height, fader.transform.position.y, 1);
		Assert.False(fader.collider.enabled);
		Host.Frames(10);
		Assert.True(fader.collider.enabled);
		Assert.True(fader.rigidbody.IsSleeping());
		// At 30 frames a second the fade lands on exactly 1 in its 15th frame.
		Host.Frames(6);
		Assert.Equal(1, fader.renderer.material.color.a);
		Assert.False(fader.rigidbody.IsSleeping());
		// With no fade time it is solid and awake from its second frame.
		fader.SetParameters(0.5f, 0, 0, 0.5f);
		Host.Frames(3);
		Assert.True(fader.collider.enabled);
		Assert.False(fader.rigidbody.IsSleeping());
	}

	[Fact]
	public void ASliderFallsSteadilyPinnedToItsEdge()
	{
		var slider = Body(300, 0).AddComponent<Slider>();
		slider.Setup(60, 0, 0.2f, 20, 0);
		Host.Frames(30);
		// The right edge, centre x plus half the 100 scale, sits on the 960 screen width, so x is
		// 910.
		Assert.Equal(Screen.width, slider.transform.position.x + slider.transform.localScale.x / 2, 0);
		Assert.Equal(-60, slider.rigidbody.velocity.y);
		// Thirty frames are one second, so falling at 60 takes it to about -60.
		Assert.InRange(slider.transform.position.y, -62, -55);
	}

	[Fact]
	public void AStraightLinerKeepsItsSpeedAndTurnsAwayFromAContact()
	{
		var liner = Body(0, 200).AddComponent<Straightline>();
		liner.Setup(120);
		Host.Frames(3);
		Assert.Equal(120, liner.rigidbody.velocity.magnitude, 1);
		Assert.True(liner.rigidbody.velocity.x < 0);
		// An obstacle to the left of the liner's path means that after the contact its x speed
		// turns positive at the same 120.
		Body(-150, 120, 100);
		Host.Frames(40);
		Assert.True(liner.rigidbody.velocity.x > 0);
		Assert.Equal(120, liner.rigidbody.velocity.magnitude, 1);
	}

	[Fact]
	public void KeepRotatingKeepsASpinOfAtLeastItsMinimum()
	{
		var spinner = Body(0, 0).AddComponent<KeepRotating>();
		spinner.SetMinimum(-2, false);
		Host.Frames(120);
		Assert.InRange(Mathf.Abs(spinner.rigidbody.angularVelocity.z), 1.9f, 2.1f);
	}

	[Fact]
	public void ClumpingBodiesJoinWithAHinge()
	{
		var a = Body(0, 0);
		a.AddComponent<Clumping>();
		var b = Body(150, 0);
		b.AddComponent<Clumping>();
		b.rigidbody.velocity = new Vector3(-300, 0, 0);
		Host.Frames(10);
		Assert.Same(b.rigidbody, a.GetComponent<HingeJoint>().connectedBody);
		Assert.Equal(90, a.GetComponent<HingeJoint>().limits.max);
	}

	[Fact]
	public void ShrinkersOfOneNameMergeTheLargerGrowingTheSmallerVanishing()
	{
		var large = Body(0, 0, 120, "Blob").AddComponent<Shrinker>();
		var small = Body(200, 0, 60, "Blob").AddComponent<Shrinker>();
		small.rigidbody.velocity = new Vector3(-400, 0, 0);
		Host.Frames(30);
		Assert.Equal(132, large.transform.localScale.x, 0);
		Assert.False(small.gameObject.activeSelf);
		// Of two equal ones, one grows and the other vanishes.
		var twins = new[] { Body(0, -400, 100, "Twin"), Body(200, -400, 100, "Twin") };
		foreach (var twin in twins) twin.AddComponent<Shrinker>();
		twins[1].rigidbody.velocity = new Vector3(-400, 0, 0);
		Host.Frames(30);
		Assert.Equal(1, twins.Count(t => t.activeSelf && t.transform.localScale.x > 100));
		Assert.Equal(1, twins.Count(t => !t.activeSelf));
	}

	[Fact]
	public void FrozenBodiesHoldStillUntilStruck()
	{
		var frozen = Body(0, 0).AddComponent<Frozen>();
		Host.Frames(5);
		frozen.rigidbody.velocity = new Vector3(0, -50, 0);
		Host.Frames(5);
		// Five frames after a 50 downward push, the unstruck body is at rest again.
		Assert.Equal(Vector3.zero, frozen.rigidbody.velocity);
		var hammer = Body(0, 200, 100);
		// The hammer, 200 above and moving down at 900, strikes within the 10 frames; after that,
		// a push on the frozen body survives a frame.
		hammer.rigidbody.velocity = new Vector3(0, -900, 0);
		Host.Frames(10);
		frozen.rigidbody.velocity = new Vector3(0, -50, 0);
		Host.Frame();
		Assert.NotEqual(Vector3.zero, frozen.rigidbody.velocity);
	}

	[Fact]
	public void AVortexPullsBodiesInAndSwallowsThoseAtItsCentre()
	{
		Body(0, 0, 10).AddComponent<Vortex>();
		var near = Body(400, 0, 20);
		// One body 400 out is drawn toward the vortex; one 5 from its centre is swallowed, that
		// is, made inactive, within 60 frames.
		var centre = Body(5, 0, 20);
		Host.Frames(3);
		Assert.True(near.rigidbody.velocity.x < 0);
		Host.Frames(60);
		Assert.False(centre.activeSelf);
	}

	[Fact]
	public void SwitchToUpwardSendsABallUpOnceABulletHitsIt()
	{
		var riser = Body(0, 0).AddComponent<SwitchToUpward>();
		var bullet = Body(0, -200, 40);
		bullet.layer = LayerMask.NameToLayer("Bullets");
		riser.Bullet = bullet;
		riser.rigidbody.velocity = new Vector3(0, -10, 0);
		// At 900 the bullet crosses its 200 gap in under a quarter second, about 7 frames, before
		// the check at 10; the riser's -10 must then turn upward.
		bullet.rigidbody.velocity = new Vector3(0, 900, 0);
		Host.Frames(10);
		Assert.True(riser.WasHit);
		Assert.True(riser.rigidbody.velocity.y > 10);
		Assert.Equal(1, riser.renderer.material.color.g);
	}

	[Fact]
	public void AnAttachedParticleSystemFollowsAndScalesWithItsOwner()
	{
		var owner = Body(100, 100, 10);
		owner.rigidbody.velocity = new Vector3(0, -60, 0);
		var system = GameObject.Find("ClassicSpawner").GetComponent<SpawnSystem>().spawner.objects[5].spawn.attachedParticles.particleSystem;
		owner.AddComponent<AttachParticleSystem>().SetParams(system, false);
		Host.Frames(10);
		var sparks = GameObject.Find("Sparks(Clone)");
		Assert.Equal(owner.transform.position, sparks.transform.position);
		// The emitter's minSize follows the owner's scale: 1 at a scale of 10, and 2 one frame
		// after the scale doubles to 20.
		Assert.Equal(1f, sparks.GetComponentInChildrenEmitter().minSize, 3);
		owner.transform.localScale *= 2;
		Host.Frame();
		Assert.Equal(2f, sparks.GetComponentInChildrenEmitter().minSize, 3);
	}

	[Fact]
	public void PulsesAndFalseShieldsAnimateTheirMaterial()
	{
		var pulse = Body(0, 0).AddComponent<BPMPulse>();
		pulse.r = true;
		pulse.smooth = true;
		var shield = Body(300, 0).AddComponent<FalseShield>();
		shield.scale = 2;
		shield.rot = 90;
		// Red is sampled on each of 10 frames: more than 5 distinct values show that it moves, and
		// all must stay between 0.8 and 1.3.
		var reds = Enumerable.Range(0, 10).Select(_ => { Host.Frame(); return pulse.renderer.sharedMaterial.color.r; }).ToList();
		Assert.True(reds.Distinct().Count() > 5);
		Assert.All(reds, r => Assert.InRange(r, 0.8f, 1.3f));
		// A shield scale of 2 doubles Body's 100 to 200.
		Assert.Equal(200, shield.transform.localScale.x);
		Assert.InRange(shield.renderer.material.color.a, 0.7f, 1);
		Assert.NotEqual(0, shield.transform.rotation.z);
	}

	[Fact]
	public void IgnoreLayerCollisionStopsContactsBetweenTheLayers()
	{
		var a = Body(0, 0);
		a.layer = LayerMask.NameToLayer("Balls");
		a.AddComponent<IgnoreLayerCollision>().Ignore = new[] { GameObject.Find("LeftWall") };
		Host.Frame();
		// Only LeftWall is supplied, so an ignored pair of Balls and Walls means the script read
		// that wall's layer.
		Assert.True(Physics.GetIgnoreLayerCollision(a.layer, LayerMask.NameToLayer("Walls")));
	}
}

static class EmitterLookup
{
	/// <summary>
	/// Only direct children are searched, since enumerating a Transform yields its children; First
	/// throws InvalidOperationException when no child holds a ParticleEmitter.
	/// </summary>
	public static ParticleEmitter GetComponentInChildrenEmitter(this GameObject o) =>
		o.transform.Cast<Transform>().Select(t => t.GetComponent<ParticleEmitter>()).First(e => e != null);
}
