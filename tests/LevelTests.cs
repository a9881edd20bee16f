// The flight rules: LevelController's waves, periods, boost and sliding; owls; steering; power-ups.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : World
{
	/// <summary>
	/// When radius is 0, no collider is added, so the owl and the pines have none.
	/// </summary>
	static GameObject Prefab(string name, float radius = 0f)
	{
		GameObject p = Host.NewPrefab(name);
		if (radius > 0f) p.AddComponent<SphereCollider>().radius = radius;
		return p;
	}

	static LevelController.Spawnable Spawn(GameObject prefab)
	{
		// Up to 10 copies may be alive at once. They spawn 20 units ahead with a gap of exactly 5,
		// because the minimum and maximum gap are equal.
		LevelController.Spawnable s = new LevelController.Spawnable();
		s.prefab = prefab;
		s.numToSpawnAtOnce = 10;
		s.spawnDistance = 20f;
		s.spawnDistanceDeltaMin = s.spawnDistanceDeltaMax = 5f;
		return s;
	}

	static LevelController.Wave Wave(params int[] ids)
	{
		LevelController.Wave w = new LevelController.Wave();
		w.length = 30f;
		// Each wave is 30 units long. ID -1 marks the owl wave in Slope.
		w.spawnableIDs = ids;
		return w;
	}

	// A slope with two spawnables, waves A / B / owls (looping back to B), a border and an intro object
	static LevelController Slope(Action<LevelController> set = null)
	{
		GameObject player = new GameObject("Player");
		return Make<LevelController>(lc =>
		{
			lc.gameObject.AddComponent<MeshRenderer>().material = new Material();
			lc._playerTransform = player.transform;
			lc._spawnables = new[] { Spawn(Prefab("A", 1f)), Spawn(Prefab("B", 1f)) };
			lc._waveDefinitions = new[] { Wave(0), Wave(1), Wave(-1) };
			lc._waveLoopbackPoint = 1;
			lc._owlPrefab = Prefab("Owl");
			lc._owlSpawnRate = 0.5f;
			LevelController.Border border = new LevelController.Border();
			border.prefab = Prefab("Pines");
			lc._borders = new[] { border };
			GameObject intro = new GameObject("Ramp");
			// The intro object starts 5 units ahead, and the sliding test expects it destroyed by
			// 16 m.
			intro.transform.position = new Vector3(0f, 0f, 5f);
			lc._introObjects = new[] { intro };
			if (null != set) set(lc);
		});
	}

	static void FlyTo(float distance)
	{
		while (Distance() < distance) Host.Frame();
	}

	/// <summary>
	/// Alive counts the entries in a spawnable's tracking list.
	/// </summary>
	static int Alive(LevelController lc, int spawnable) { return lc._spawnables[spawnable].list.Count; }
	static int Owls() { return Host.SceneObjects.Count(g => g.name == "Owl(Clone)"); }

	[Fact]
	public void Waves_SpawnOnlyTheirSpawnablesAndOwls_ThenLoopBack()
	{
		LevelController lc = Slope();
		Host.Advance(1f);
		Assert.Equal(0f, Distance());		// the world starts paused
		Pause(false);
		FlyTo(25f);
		// At 25 m only wave A has spawned anything.
		Assert.True(Alive(lc, 0) > 0 && 0 == Alive(lc, 1));
		FlyTo(55f);
		Assert.True(Alive(lc, 1) > 0);
		Assert.Equal(0, Owls());
		FlyTo(85f);
		// The owls appear only in the third wave, between 60 and 90.
		Assert.True(Owls() > 0);
		FlyTo(105f);		// after the owls' wave: back to wave B, not A
		Assert.True(0 == Alive(lc, 0) && Alive(lc, 1) > 0);
		Assert.Equal(10, Host.SceneObjects.Count(g => g.name == "A(Clone)"));		// pooled, never more than the cap
	}

	[Fact]
	public void Speed_RisesEachPeriod_BoostRampsUpAndBack_PauseStops()
	{
		Screen.sleepTimeout = 5;
		LevelController lc = Slope(l => { l._periodLength = 1f; l._scrollSpeedIncrementPerPeriod = 6f; });
		// The running level sets sleepTimeout to 0, and pausing puts the earlier 5 back.
		Assert.Equal(0, Screen.sleepTimeout);
		Pause(false);
		Func<float> rate = () => { float d = Distance(); Host.Advance(1f); return Distance() - d; };
		// Each one-second period adds 6, so the one-second samples read 12 and then 18.
		Assert.Equal(12f, rate(), 0);
		Assert.Equal(18f, rate(), 0);
		// A very long period stops the speed from rising, so the boost is measured against a
		// steady normal rate.
		lc._periodLength = 1000f;
		float normal = rate();
		Send("Boost", 3f, 1f);
		// Boost 3 for 1 s ramps up and down within the sampled second, so the distance falls
		// between 2.2 and 2.8 times normal.
		Assert.InRange(rate(), normal * 2.2f, normal * 2.8f);		// ramps up to 3x and back down
		Assert.Equal(normal, rate(), 0);
		Pause(true);
		Assert.Equal(0f, rate());
		Assert.Equal(5, Screen.sleepTimeout);
	}

	[Fact]
	public void Sliding_CollidersNearThePlayer_RecycleRemoveHoldAndWrap()
	{
		LevelController lc = Slope();
		Pause(false);
		FlyTo(16f);
		Assert.Null(Go("Ramp"));		// the intro object slid past and was destroyed
		List<GameObject> items = lc._spawnables[0].list.Keys.OrderBy(g => g.transform.position.z).ToList();
		// Sorted by z, next is the copy farthest ahead and held is the nearest one.
		GameObject next = items.Last(), held = items.First();
		Assert.False(next.GetComponent<Collider>().enabled);		// far ahead: not hit yet
		Send("SetLevelObjectScrollSpeed", held, 0f);
		float z = held.transform.position.z;
		while (next.transform.position.z > 9f) Host.Frame();
		// Colliders are switched on only once a copy has come to within 9 units.
		Assert.True(next.GetComponent<Collider>().enabled);
		Send("RemoveLevelObject", next);
		// The removed copy is deactivated and dropped from the spawnable's list.
		Assert.False(next.active || lc._spawnables[0].list.ContainsKey(next));
		FlyTo(29f);
		// With a scroll speed of 0, the held copy has not moved since.
		Assert.Equal(z, held.transform.position.z);
		List<GameObject> borders = Host.SceneObjects.FindAll(g => g.name == "Pines(Clone)");
		Assert.Equal(28, borders.Count);
		Assert.All(borders, b => Assert.InRange(b.transform.position.z, -12.1f, 98.5f));
		// There are 28 pine copies between z -12.1 and 98.5, split 14 to 14 between the two sides.
		Assert.Equal(14, borders.Count(b => b.transform.position.x > 0f));
	}

	[Fact]
	public void Owl_DescendsTracksChargesAndDashes_NotWhilePaused()
	{
		// The player is reported at x 4, so tracking pulls the owl toward positive x.
		Messenger<Vector3>.AddListener(new GameObject("Player"), "GetPlayerPosition", (ref Vector3 p) => p = new Vector3(4f, 0f, 0f));
		List<float> dashes = new List<float>();
		Messenger<GameObject, float>.AddListener(new GameObject("Level"), "OwlDash", (ref GameObject o, ref float speed) => dashes.Add(speed));
		OwlController owl = null;
		Host.Build(() =>
		{
			owl = new GameObject("Owl").AddComponent<OwlController>();
			owl.transform.position = new Vector3(0f, 2f, 30f);
			GameObject wings = new GameObject("Wings");
			wings.transform.parent = owl.transform;
			Host.AddClip(wings.AddComponent<Animation>(), "Charge", 0.7f);
		});
		// The owl placed at y 2 starts at height 40 and then comes down to its set height.
		Assert.Equal(40f, owl.transform.position.y);
		Host.Advance(0.5f);
		Assert.InRange(owl.transform.position.y, 2.5f, 39f);
		Assert.Equal(0f, owl.transform.position.x);		// no tracking while coming down
		Pause(true);
		Vector3 still = owl.transform.position;
		Host.Advance(1f);
		// Nothing moves while the world is paused.
		Assert.Equal(still, owl.transform.position);
		Pause(false);
		Host.Advance(2.2f);
		Assert.Equal(2f, owl.transform.position.y);
		Assert.True(owl.transform.position.x > 2f);
		// Once at height 2, it tracks toward x 4 and plays Charge, a 0.7 s clip.
		Assert.True(owl.GetComponentInChildren<Animation>().IsPlaying("Charge"));
		Assert.Empty(dashes);
		Host.Advance(0.6f);
		// When Charge ends, exactly one dash is sent, at speed 3.
		Assert.Equal(new[] { 3f }, dashes);
	}

	[Fact]
	public void Steering_TiltDeadZoneTouchHoldsOffTiltMouseAndKeysOffDevice()
	{
		PlayerController pc = Make<PlayerController>(p =>
		{
			p.gameObject.AddComponent<CharacterController>();
			GameObject body = new GameObject("Body");
			body.transform.parent = p.transform;
			Animation a = body.AddComponent<Animation>();
			Host.AddClip(a, "idle", 1f);
			Host.AddClip(a, "Lvl Start Run", 0.1f);
		});
		// GoodiesReady starts the controller; one second lets the short start clip finish.
		Send("GoodiesReady");
		Host.Advance(1f);
		Func<float, float> move = seconds => { float x = pc.transform.position.x; Host.Advance(seconds); return pc.transform.position.x - x; };
		Host.SetAcceleration(new Vector3(0f, -0.04f, -1f));
		Assert.Equal(0f, move(0.5f));		// within the dead zone
		Host.SetAcceleration(new Vector3(0f, -0.3f, -1f));
		Assert.True(move(0.5f) > 1f);
		Host.SetTouch(true, new Vector2(0f, 240f));
		Assert.True(move(0.5f) < 0f);
		Host.SetTouch(false, Vector2.zero);
		Host.Advance(2f);
		Assert.Equal(0f, move(0.5f), 2);		// the same tilt stays ignored after the touch
		Host.SetAcceleration(new Vector3(0f, 0.3f, -1f));		// tilted the other way: tilt steers again
		Host.Advance(0.5f);
		Assert.True(move(0.5f) < -1f);
		// With multitouch off, the mouse on the right half and then the Horizontal axis steer
		// instead.
		Host.SetMultiTouch(false);		// no device: mouse and keys
		Host.SetMouse(new Vector3(800f, 240f, 0f), true);
		Assert.True(move(0.5f) > 0f);
		Host.SetMouse(Vector3.zero, false);
		Host.SetAxis("Horizontal", -1f);
		Assert.True(move(1f) < -1f);
	}

	[Fact]
	public void PowerUps_HelmetOnceInvincibilityCountsUnpausedMagnetByOwnedUpgrades()
	{
		GameObject magnet = Prefab("Magnet"), large = Prefab("Large"), gold = Prefab("Gold"), largeGold = Prefab("LargeGold");
		GameObject player = Make<PlayerGoodies>(g =>
		{
			g.gameObject.AddComponent<HelmetPowerupListener>();
			g.gameObject.AddComponent<InvincibilityListener>();
			g.gameObject.AddComponent<HeadStartPowerupListener>();
			MagnetPowerupListener m = g.gameObject.AddComponent<MagnetPowerupListener>();
			m._defaultMagnetPrefab = magnet;
			m._largeMagnetPrefab = large;
			m._goldMagnetPrefab = gold;
			m._largeGoldMagnetPrefab = largeGold;
		}).gameObject;
		// check broadcasts a bool query by reference and returns what the listeners set.
		Func<string, bool> check = message => { bool b = false; Messenger<bool>.Broadcast(player, message, ref b); return b; };
		Assert.False(check("CheckHelmet"));
		Send("ActivateHelmet");
		Assert.True(check("IsHelmetActive"));
		Assert.True(check("CheckHelmetOwl"));
		Assert.False(check("CheckHelmetDynamite"));		// used up
		List<float> boosts = new List<float>();
		// Each boost is recorded as amount * 100 + time, so 305 means amount 3 for 5 s.
		Messenger<float, float>.AddListener(new GameObject("Level"), "Boost", (ref float amount, ref float time) => boosts.Add(amount * 100f + time));
		Send("ActivateHeadStart");
		Assert.Equal(new[] { 305f }, boosts);
		Host.Advance(6f);
		Assert.True(check("IsInvincible"));		// the world is still paused
		Pause(false);
		Host.Advance(5.1f);
		// Invincibility runs out only after about 5 s of unpaused time.
		Assert.False(check("IsInvincible"));
		Send("ActivateMagnet");
		// A second activation adds no second magnet.
		Send("ActivateMagnet");
		Assert.Equal(new[] { "Magnet(Clone)" }, player.transform.Cast<Transform>().Select(t => t.name));
		// The default magnet does not support nut type 2.
		Assert.False(Ask<int, bool>("DoesMagnetSupportNutType", 2, true));
		Send("DeactivateMagnet");
		Send("AddOption", 121, 1);
		Send("AddOption", 122, 1);
		Send("ActivateMagnet");
		Host.Frame();
		// With options 121 and 122 both owned, the large gold magnet prefab is chosen, and it
		// supports type 2.
		Assert.Equal(new[] { "LargeGold(Clone)" }, player.transform.Cast<Transform>().Select(t => t.name));
		Assert.True(Ask<int, bool>("DoesMagnetSupportNutType", 2));
	}

	[Fact]
	public void NutCollector_EachPauseHandsOverOnlyTheNewNuts()
	{
		Make<PlayerGoodies>(g => g.gameObject.AddComponent<NutCollector>());
		Send("GrabbedNut", 1, 3);
		Pause(true);
		// The second pause in a row hands over nothing new, so the total stays 3.
		Pause(true);
		Pause(false);
		Send("GrabbedNut", 2, 5);
		Assert.Equal(3, Nuts());
		Pause(true);
		// The next pause adds only the 5 new nuts: 3 + 5 = 8.
		Assert.Equal(8, Nuts());
		Assert.Equal(8, Ask<int>("GetNutsGrabbed"));
	}
}
