// The start's scenes: the host settings a device and the engine would give, and the three scenes the
// scripts load by name, built from the game's own components with the field values a scene file holds.
// There is no game logic here; art is left out (renderers carry blank materials).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// The scene Program loads at launch and again on reload; BuildLevel makes it.
	/// </summary>
	public const string Level = "Level";
	public const string UI = "Main-UI";		// GameManager.m_UIScene
	/// <summary>
	/// Also the name of the shop scene's root object, and the scene name its MakeSingleton is
	/// given.
	/// </summary>
	public const string Shop = "Shop-UI";		// GameManager.m_UIGoodiesScene

	/// <summary>Where the install conversion is posted: a server on this machine (none listens by default).</summary>
	public static string ConversionUrl = "http://localhost:8399/a/conversion?hid={0}&app={1}&event=Purchase&date={2}";

	/// <summary>
	/// Start values of every static field, filled on the first Setup and written back on each later
	/// one. The dictionary holds references, so a collection restored from it is the same instance
	/// each time.
	/// </summary>
	static Dictionary<FieldInfo, object> s_StartStatics;

	// ---------------------------------------------------------------- host settings

	/// <summary>A fresh launch of the app on the device: world, services, statics, settings, saved prefs.</summary>
	public static void Setup(string prefsFile)
	{
		// The resets come first so every setting below lands on a fresh world. The achievement
		// declarations at the end come after PluginHost.Reset, so this call's reset cannot clear
		// them.
		Host.Reset();
		PluginHost.Reset();
		RestartStatics();

		// Listed in order, with blank strings for unnamed entries. Trigger and the loop below look
		// layers up by these exact names, so a spelling change must be made in all three places.
		Host.SetLayers("Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
			"Player", "Magnet", "Nuts", "Obstacles", "NearMiss", "GodRays");
		// The magnet the player carries only reaches for nuts
		foreach (string other in new[] { "Default", "Player", "Obstacles", "NearMiss", "GodRays" })
		{
			// Must follow SetLayers, since NameToLayer resolves the names set there. Each call
			// turns off collisions between Magnet and one named layer.
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Magnet"), LayerMask.NameToLayer(other));
		}
		// The pixel range that Program's touch command refers to.
		Host.SetScreen(800, 480);
		Host.SetMultiTouch(true);				// a device: tilt and touch steer
		Host.SetDeviceOrientation(DeviceOrientation.LandscapeLeft);
		Host.SetSeed(2012);
		// Game scripts format text with this culture, while Program parses and prints with the
		// invariant one regardless.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");	// the device's locale
		// Set anew on every Setup, so a relaunch reads the same file the previous run used.
		Host.PrefsFile = prefsFile;

		// The achievements the online services know (OpenFeint ids and Game Center ids)
		OpenFeintFacade.DeclareAchievements(1001, 1002);
		// The numeric ids declared just above are the openFeintID values given to the Nut Hoarder
		// and Marathon achievements in TasksPrefab, so the two must stay in step.
		GameCenterBinding.DeclareAchievements("100", "101");
	}

	// A new process starts with the game's static fields as they were at start.
	static void RestartStatics()
	{
		// On the first call, every static is recorded before anything is touched; later calls only
		// restore. The types come from the assembly that holds GameManager.
		bool first = null == s_StartStatics;
		if (first) s_StartStatics = new Dictionary<FieldInfo, object>();
		foreach (Type type in typeof(GameManager).Assembly.GetTypes())
		{
			// Static fields of open generic types cannot be read or written through reflection, so
			// those types are skipped.
			if (type.ContainsGenericParameters) continue;
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Constants have no storage to set.
				if (f.IsLiteral) continue;
				if (first) s_StartStatics[f] = f.GetValue(null);
				// A field missing from the snapshot is restored to null.
				object start = s_StartStatics.TryGetValue(f, out start) ? start : null;
				// Readonly statics keep their object. For a readonly collection, the Clear call
				// below is what resets it.
				if (!f.IsInitOnly) f.SetValue(null, start);
				// Any start value whose type has a public parameterless Clear is emptied, on the
				// first call too. So a static list or dictionary starts every launch empty.
				if (null != start) start.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(start, null);
			}
		}
	}

	/// <summary>
	/// Hands the Host each scene name together with the method that builds it.
	/// </summary>
	public static void RegisterAll()
	{
		Host.RegisterLevel(Level, BuildLevel);
		Host.RegisterLevel(UI, BuildUI);
		Host.RegisterLevel(Shop, BuildShop);
	}

	// ---------------------------------------------------------------- small builders

	static GameObject Obj(string name, Transform parent, params Type[] comps)
	{
		// Components are added in the given order, after the object is parented.
		GameObject go = new GameObject(name);
		if (null != parent) go.transform.parent = parent;
		foreach (Type t in comps) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Sets the world position and returns the same object, so calls can nest.
	/// </summary>
	static GameObject At(GameObject go, float x, float y, float z)
	{
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// A material that carries only a name. Program's show prints these names, which is how the
	/// player's skin is told apart.
	/// </summary>
	static Material Mat(string name) { Material m = new Material(); m.name = name; return m; }

	// A blank placeholder for the missing art
	static GameObject Model(string name, Transform parent, string material)
	{
		GameObject go = Obj(name, parent);
		Add<MeshRenderer>(go).material = Mat(material);
		return go;
	}

	/// <summary>
	/// The layer is set before the collider is added. As a trigger, the sphere reports overlaps
	/// without blocking movement.
	/// </summary>
	static SphereCollider Trigger(GameObject go, string layer, float radius)
	{
		go.layer = LayerMask.NameToLayer(layer);
		SphereCollider c = Add<SphereCollider>(go);
		c.isTrigger = true;
		c.radius = radius;
		return c;
	}

	/// <summary>
	/// Takes clip names and lengths in alternation, ints or floats alike through Convert.ToSingle:
	/// ("Fly", 1f, "Charge", 0.7f) adds two clips. An odd count reads past the end and throws.
	/// </summary>
	static Animation Clips(GameObject go, params object[] nameLength)
	{
		Animation a = Add<Animation>(go);
		for (int i = 0; i < nameLength.Length; i += 2)
		{
			Host.AddClip(a, (string)nameLength[i], Convert.ToSingle(nameLength[i + 1]));
		}
		return a;
	}

	/// <summary>
	/// Each effect is a prefab of its own. The lifetime is only stored here; BasicEffect is what
	/// uses it.
	/// </summary>
	static BasicEffect Fx(string name, float lifetime)
	{
		GameObject go = Host.NewPrefab(name);
		BasicEffect fx = Add<BasicEffect>(go);
		fx.m_Lifetime = lifetime;
		return fx;
	}

	/// <summary>
	/// A renderer is added beside the text, so Program's visibility test checks isVisible on each
	/// text.
	/// </summary>
	static SpriteText Text(string name, Transform parent, string text)
	{
		GameObject go = Obj(name, parent);
		Add<MeshRenderer>(go);
		SpriteText t = Add<SpriteText>(go);
		t.Text = text;
		return t;
	}

	/// <summary>
	/// The label lives on a child named Caption, which Program's show folds into this button's line
	/// instead of listing it separately. A null label leaves no caption.
	/// </summary>
	static UIButton Button(string name, Transform parent, MonoBehaviour script, string method, string label)
	{
		GameObject go = Obj(name, parent);
		Add<MeshRenderer>(go);
		UIButton b = Add<UIButton>(go);
		b.scriptWithMethodToInvoke = script;
		b.methodToInvoke = method;
		if (null != label) Text("Caption", go.transform, label);
		return b;
	}

	/// <summary>
	/// The handler T is added on the button's own object and replaces the null target that the base
	/// builder set.
	/// </summary>
	static UIButton Button<T>(string name, Transform parent, string method, string label) where T : MonoBehaviour
	{
		UIButton b = Button(name, parent, null, method, label);
		b.scriptWithMethodToInvoke = Add<T>(b.gameObject);
		return b;
	}

	static UIPanel Panel(string name, Transform parent)
	{
		return Add<UIPanel>(Obj(name, parent));
	}

	// Saved off screen in the scene (a panel not brought in yet)
	static void Dismissed(params UIPanel[] panels)
	{
		// DismissImmediate takes each panel out of view at once, and Program.Shown then hides
		// everything beneath it.
		foreach (UIPanel p in panels) p.DismissImmediate();
	}

	/// <summary>
	/// Two buttons share Escape: the goal OK button with priority 1 and the shop back button with
	/// priority 2.
	/// </summary>
	static ButtonHotkeyListener Hotkey(UIButton button, int priority)
	{
		ButtonHotkeyListener h = Add<ButtonHotkeyListener>(button.gameObject);
		h.m_HotKey = KeyCode.Escape;
		h.m_PriorityIndex = priority;
		return h;
	}

	// ---------------------------------------------------------------- the level

	static void BuildLevel()
	{
		// Effects
		BasicEffect fxPickUp = Fx("FX-Nut-Pickup", 0.5f), fxFire = Fx("FX-Fire-Trail", 0f), fxFlame = Fx("FX-Flame", 0f);
		// Effect prefabs are shared: the whoosh serves every near-miss trigger and the owl's
		// charge, and the pickup effect serves all four kinds of nut.
		BasicEffect fxDizzy = Fx("FX-Dizzy", 0f), fxSplinters = Fx("FX-Splinters", 1f), fxWhoosh = Fx("FX-Whoosh", 0.5f);
		BasicEffect fxBoom = Fx("FX-Explosion", 1f), fxFeathers = Fx("FX-Feathers", 1f), fxCrash = Fx("FX-Crash", 0f);	// stays on the player
		BasicEffect fxMagnet = Fx("FX-Magnet-On", 1f), fxHelmet = Fx("FX-Helmet-On", 1f), fxHoot = Fx("FX-Owl-Hoot", 1f);

		// Spawnable prefabs
		GameObject nut = NutPrefab<NutCollider>("Nut", 1, 1, fxPickUp);
		// A gold nut has type 2 and value 5. The Gold Digger tracker's m_Type is also 2.
		GameObject goldNut = NutPrefab<NutCollider>("Gold-Nut", 2, 5, fxPickUp);
		GameObject hotNut = NutPrefab<HotNutCollider>("Hot-Nut", 3, 1, fxPickUp);
		// The hot nut gets two effects: m_EffectOnTarget on its collider, and a flame handed to a
		// PlayBasicEffect on the nut itself.
		hotNut.GetComponent<HotNutCollider>().m_EffectOnTarget = fxFire;
		Add<PlayBasicEffect>(hotNut).m_EffectToPlay = fxFlame;
		GameObject badNut = NutPrefab<BadNutCollider>("Bad-Nut", 4, 1, fxPickUp);
		badNut.GetComponent<BadNutCollider>().m_EffectOnTarget = fxDizzy;

		// A tree is two triggers: the trunk on Obstacles with radius 1.2, and a child on NearMiss
		// with radius 3.5. A pass between 1.2 and 3.5 from the centre meets only the outer one.
		GameObject tree = Host.NewPrefab("Tree");
		GameObject trunk = Model("Trunk", tree.transform, "Bark");
		Trigger(trunk, "Obstacles", 1.2f);
		Add<TreeCollider>(trunk).m_EffectBreakThrough = fxSplinters;
		// Three bark materials for RandomMaterial to choose from.
		RandomMaterial barks = Add<RandomMaterial>(trunk);
		barks._materials = new[] { Mat("Bark-Pine"), Mat("Bark-Birch"), Mat("Bark-Oak") };
		GameObject treeNear = Obj("Near-Miss", tree.transform);
		Trigger(treeNear, "NearMiss", 3.5f);
		Add<TreeProximityCollider>(treeNear).m_EffectNearMiss = fxWhoosh;
		// The prefab's pointer refers to the prefab itself.
		Add<PrefabPointer>(tree).m_Prefab = tree;

		// Built like the tree, with radii 1.0 and 3.0. The Sticks model is the object the collider
		// is given to hide on a hit.
		GameObject dynamite = Host.NewPrefab("Dynamite");
		Trigger(dynamite, "Obstacles", 1.0f);
		DynamiteCollider dc = Add<DynamiteCollider>(dynamite);
		dc.m_EffectBreakThrough = fxBoom;
		dc.m_ObjToHideOnCollide = Model("Sticks", dynamite.transform, "Dynamite");
		GameObject dynNear = Obj("Near-Miss", dynamite.transform);
		Trigger(dynNear, "NearMiss", 3.0f);
		Add<DynamiteProximityCollider>(dynNear).m_EffectNearMiss = fxWhoosh;

		GameObject godRay = Host.NewPrefab("God-Ray");
		Add<MeshRenderer>(godRay).material = Mat("Light-Shaft");
		Trigger(godRay, "GodRays", 2.0f);
		Add<GodRayCollider>(godRay);
		// The light shaft's texture scrolls at 0.5 along v and not at all along u.
		Add<ScrollingUV>(godRay)._Velocity = new Vector2(0f, 0.5f);

		GameObject owl = Host.NewPrefab("Owl");
		OwlController oc = Add<OwlController>(owl);
		oc._owlEffectOnSpawn = fxHoot;
		oc._owlEffectOnCharge = fxWhoosh;
		// The owl gets Fly and Charge clips. The wings get a separate Flap clip for the component
		// added next to it.
		Clips(owl, "Fly", 1f, "Charge", 0.7f);
		GameObject wings = Model("Wings", owl.transform, "Feathers");
		Clips(wings, "Flap", 0.5f);
		Add<IxdadorPlayAnimation>(wings);
		GameObject owlBody = Obj("Body", owl.transform);
		// The owl's body and its near-miss sphere are children, as on the tree, with radii 1.0 and
		// 3.5.
		Trigger(owlBody, "Obstacles", 1.0f);
		Add<OwlCollider>(owlBody).m_EffectBreakThrough = fxFeathers;
		GameObject owlNear = Obj("Near-Miss", owl.transform);
		Trigger(owlNear, "NearMiss", 3.5f);
		Add<OwlProximityCollider>(owlNear).m_EffectNearMiss = fxWhoosh;

		GameObject border = Host.NewPrefab("Border-Pines");
		Add<MeshRenderer>(border).material = Mat("Pines");
		// Placed one unit below the origin, at the same height as the start ramp.
		border.transform.position = new Vector3(0f, -1f, 0f);

		// Magnets the player carries (children of the player, on the Magnet layer)
		GameObject magnet = MagnetPrefab("Magnet", 6f), largeMagnet = MagnetPrefab("Magnet-Large", 12f);
		// Magnets are bare trigger spheres on the Magnet layer, radius 6 or 12. Setup leaves that
		// layer meeting the Nuts layer.
		GameObject goldMagnet = MagnetPrefab("Magnet-Gold", 6f), largeGoldMagnet = MagnetPrefab("Magnet-Large-Gold", 12f);

		// Services and settings
		Add<StartupSettingsManager>(Obj("StartupSettings", null)).m_FlurryAPIKey = "FLURRY-KEY";
		OpenFeintInterface of = Add<OpenFeintInterface>(Obj("OpenFeint", null));
		of._AppName = "Downhill";
		Add<GameCenterInterface>(Obj("GameCenter", null));
		Add<PlatformExtraInfo>(Obj("PlatformInfo", null)).m_BundleID = "com.example.downhill";
		JumptapManager jt = Add<JumptapManager>(Obj("Jumptap", null));
		jt.m_ApplicationID = "com.example.downhill";
		// The format string is read here, when the level is built, so a change to ConversionUrl
		// must come before the level loads.
		jt.m_URL = ConversionUrl;
		RateThisApp rate = Add<RateThisApp>(Obj("RateThisApp", null));
		rate.m_AutoPopupOnLaunchCounter = true;
		// The rate prompt pops up on its own after three counted launches.
		rate.m_LaunchesBeforePopup = 3;
		rate.m_AndroidURI = "market://details?id=com.example.downhill";
		Add<VersionNumber>(Obj("Version", null)).versionString = "1.2.0";
		GameObject mixer = Obj("AudioMixer", null, typeof(AudioMixer));
		// The game-over mix is a child of the mixer object and is handed to GameModeFlight below.
		AudioMix gameOverMix = Add<AudioMix>(Obj("Mix-GameOver", mixer.transform));

		// Ads: a medium rectangle banner shown as the interstitial after a run
		MobclixManager ads = Add<MobclixManager>(Obj("Mobclix", null));
		ads.m_AdType = MobclixManager.AdTypes.BANNER_300x250;
		ads.m_DefaultInterstitialDuration = 3f;
		// The banner frame is a panel under the ad manager. It holds a text and a close button
		// that calls OnHideBanner on the manager, and it is dismissed at the end of BuildLevel.
		UIPanel adFrame = Panel("Ad-Banner-Frame", ads.transform);
		Text("Ad-Text", adFrame.transform, "[ advertisement 300x250 ]");
		Button("Ad-Close-Button", adFrame.transform, ads, "OnHideBanner", "X");
		ads.m_PanelForBannerFrame = adFrame;

		// Game rules
		GameObject game = Obj("GameManager", null);
		// GameManager is given the UI scene's name, the same name RegisterAll pairs with BuildUI.
		Add<GameManager>(game).m_UIScene = UI;
		Add<GameModeFlight>(game).m_GameOverAudioMix = gameOverMix;
		Add<PlayerGoodies>(game);
		// Each rank is a name, a required score, a nut reward and an option reward. Reward options
		// 111 and 205 equal the magnet item's option id and the second outfit's option id.
		Add<PlayerRankListener>(game)._ranks = new[] {
			Rank("Sapling", 1, 250, 0), Rank("Branch Hopper", 1, 100, 205), Rank("Canopy Glider", 2, 200, 111),
			Rank("Sky Acorn", 3, 500, 121), Rank("Nut Legend", 5, 1000, 122) };
		Add<TaskSystem>(Obj("Tasks", null)).m_TasksPrefab = TasksPrefab();

		// The player
		At(Obj("PlayerSpawn", null), 0f, 0f, 0f);
		// Program's show finds the player by this exact name.
		GameObject player = At(Obj("Player", null), 0f, 0f, 0f);
		player.layer = LayerMask.NameToLayer("Player");
		Add<CharacterController>(player).radius = 0.8f;
		Add<PlayerController>(player);
		PlayerHitListener hit = Add<PlayerHitListener>(player);
		// These strings must match clip names given to the body model below.
		hit.m_DynamiteCrashAnimation = "Dynamite Crash";
		hit.m_OwlCrashAnimation = "Owl Crash";
		hit.m_EffectTreeCollide = fxCrash;
		hit.m_EffectDynamiteCollide = fxBoom;
		hit.m_EffectOwlCollide = fxFeathers;
		Add<NutCollector>(player);
		MagnetPowerupListener mpl = Add<MagnetPowerupListener>(player);
		mpl._defaultMagnetPrefab = magnet;
		mpl._largeMagnetPrefab = largeMagnet;
		mpl._goldMagnetPrefab = goldMagnet;
		mpl._largeGoldMagnetPrefab = largeGoldMagnet;
		mpl._magnetUseEffect = fxMagnet;
		Add<InvincibilityListener>(player);
		Add<HelmetPowerupListener>(player)._helmetUseEffect = fxHelmet;
		Add<HeadStartPowerupListener>(player);
		Add<ObjectEffectListener>(player);
		PlayerSkinDefinitions skins = Add<PlayerSkinDefinitions>(player);
		// Options 0 and 204 share the classic material, so show prints the same skin name for
		// both. Options 204 and 205 are the ones on the outfits store page.
		skins.skins = new[] { Skin("Squirrel-Classic", 0), Skin("Squirrel-Classic", 204), Skin("Squirrel-Flying-Ace", 205) };
		Add<PlayerSkinSelector>(player)._skinDefinitions = skins;
		GameObject body = Model("Squirrel", player.transform, "Squirrel-Classic");
		Animation anim = Clips(body, "idle", 1f, "Lvl Start Run", 2.5f, "Bank Left", 1f, "Bank Right", 1f,
			"Chomp 1", 0.3f, "Chomp 2", 0.3f, "Chomp 3", 0.3f, "Tree Crash", 1.5f, "Dynamite Crash", 1.2f, "Owl Crash", 1.2f);
		// Only idle loops; the other clips keep the default wrap mode.
		anim["idle"].wrapMode = WrapMode.Loop;
		GameObject cam = At(Obj("Main Camera", null, typeof(Camera)), 0f, 3f, -8f);
		// The camera sits at (0, 3, -8), behind and above the player at the origin.
		Add<CameraController>(cam)._playerObject = player;

		// The slope: ground, waves of spawnables, borders, intro objects
		GameObject ground = Obj("Level", null);
		Material snow = Mat("Snow");
		// The snow texture repeats 20 times along v.
		snow.SetTextureScale("_MainTex", new Vector2(1f, 20f));
		Add<MeshRenderer>(ground).material = snow;
		LevelController lc = Add<LevelController>(ground);
		lc._playerTransform = player.transform;
		lc._owlPrefab = owl;
		lc._owlSpawnRate = 12f;
		// The waves and the tweaks below name spawnables by position: 0 nuts, 1 gold, 2 hot, 3
		// bad, 4 trees, 5 dynamite, 6 god rays. Reordering this array changes what they point at.
		lc._spawnables = new[] {
			Spawn("Nuts", nut, 12, 4f, 8f, 1.5f, true),
			Spawn("Gold Nuts", goldNut, 2, 50f, 80f, 6f, false),
			Spawn("Hot Nuts", hotNut, 1, 70f, 110f, 6f, false),
			Spawn("Bad Nuts", badNut, 2, 50f, 80f, 6f, false),
			Spawn("Trees", tree, 10, 8f, 16f, 16f, false),
			Spawn("Dynamite", dynamite, 2, 60f, 100f, 12f, false),
			Spawn("God Rays", godRay, 1, 80f, 120f, 6f, false) };
		// Index 4, the trees, gets a random Y rotation range of 360.
		lc._spawnables[4].randomYRotation = 360f;
		// Index 5, the dynamite, gets gravity, a height offset of 4 to 8 and an x speed of -2 to
		// 2.
		lc._spawnables[5].useGravity = true;
		lc._spawnables[5].spawnHeightOffsetMin = 4f;
		lc._spawnables[5].spawnHeightOffsetMax = 8f;
		lc._spawnables[5].randomXSpeedMin = -2f;
		lc._spawnables[5].randomXSpeedMax = 2f;
		// Warm-Up spawns indices 0 and 4, nuts and trees. Woods adds gold, hot and bad nuts and
		// god rays. Wild adds dynamite as well.
		lc._waveDefinitions = new[] {
			Wave("Warm-Up", 120f, 0, 4), Wave("Woods", 240f, 0, 1, 2, 3, 4, 6), Wave("Wild", 300f, 0, 1, 2, 3, 4, 5, 6, -1) };
		// 1 is the position of Woods in the wave array.
		lc._waveLoopbackPoint = 1;
		LevelController.Border pines = new LevelController.Border();
		pines.prefab = border;
		pines.rotateWithGround = true;
		lc._borders = new[] { pines };
		// The intro ramp and sign are root objects, placed on the next two lines.
		lc._introObjects = new[] { Model("Start-Ramp", null, "Wood"), Model("Start-Sign", null, "Sign") };
		At(lc._introObjects[0], 0f, -1f, 2f);
		At(lc._introObjects[1], -5f, 0f, 10f);
		// The ad frame is dismissed only after its children exist.
		Dismissed(adFrame);
	}

	static GameObject NutPrefab<T>(string name, int type, int value, BasicEffect pickUp) where T : NutCollider
	{
		// Every nut is a 0.6 trigger on the Nuts layer, the layer the magnets still meet. Type and
		// value are set on whichever collider subclass T is.
		GameObject go = Host.NewPrefab(name);
		Add<MeshRenderer>(go).material = Mat(name);
		Trigger(go, "Nuts", 0.6f);
		T nut = Add<T>(go);
		nut.m_Type = type;
		nut.m_Value = value;
		nut.m_EffectPickUp = pickUp;
		Add<RandomRotation>(go)._WhichAxis = RandomRotation.Axis.Y;
		return go;
	}

	static GameObject MagnetPrefab(string name, float radius)
	{
		GameObject go = Host.NewPrefab(name);
		Trigger(go, "Magnet", radius);
		return go;
	}

	/// <summary>
	/// Every spawnable shares a spawn distance of 100 and spawns at player height; only plain nuts
	/// spawn in a path. Example: trees spawn 10 at once, with deltas of 8 to 16 and a width of 16.
	/// </summary>
	static LevelController.Spawnable Spawn(string name, GameObject prefab, int count, float deltaMin, float deltaMax, float width, bool path)
	{
		LevelController.Spawnable s = new LevelController.Spawnable();
		s.Name = name;
		s.prefab = prefab;
		s.numToSpawnAtOnce = count;
		s.spawnDistance = 100f;
		s.spawnDistanceDeltaMin = deltaMin;
		s.spawnDistanceDeltaMax = deltaMax;
		s.spawnWidth = width;
		s.spawnAtPlayerHeight = true;
		s.SpawnInAPath = path;
		return s;
	}

	/// <summary>
	/// The ids are positions in the spawnable array.
	/// </summary>
	static LevelController.Wave Wave(string name, float length, params int[] ids)
	{
		LevelController.Wave w = new LevelController.Wave();
		w.Name = name;
		w.length = length;
		w.spawnableIDs = ids;
		return w;
	}

	public static PlayerRankListener.SRank Rank(string name, int score, int nuts, int option)
	{
		PlayerRankListener.SRank r = new PlayerRankListener.SRank();
		r.name = name;
		r.requiredScore = score;
		r.rewardNuts = nuts;
		r.rewardOptionID = option;
		return r;
	}

	/// <summary>
	/// Each skin gets its own material instance, even when two skins share a name.
	/// </summary>
	static PlayerSkinDefinitions.Skin Skin(string material, int option)
	{
		PlayerSkinDefinitions.Skin s = new PlayerSkinDefinitions.Skin();
		s.material = Mat(material);
		s.optionID = option;
		return s;
	}

	// The shared task prefab: the task list and one tracker per goal, achievement and trick
	static GameObject TasksPrefab()
	{
		// All trackers sit on one prefab beside TaskListener. A tracker is tied to its entry only
		// by the id in m_Task.
		GameObject prefab = Host.NewPrefab("Tasks-Prefab");
		GameObject nutIcon = Host.NewPrefab("Icon-Nut"), treeIcon = Host.NewPrefab("Icon-Tree");
		GameObject owlIcon = Host.NewPrefab("Icon-Owl"), shopIcon = Host.NewPrefab("Icon-Shop");
		TaskListener tl = Add<TaskListener>(prefab);
		List<TaskListener.STask> goals = new List<TaskListener.STask>();
		List<TaskListener.STask> achievements = new List<TaskListener.STask>();

		// Every entry made here gets score 1 and is appended to goals, so the array order follows
		// the order of the calls below.
		TaskListener.STask Goal(int id, string title, string description, GameObject icon, bool persist)
		{
			TaskListener.STask t = new TaskListener.STask();
			t.id = id;
			t.name = title;
			t.description = description;
			t.iconPrefab = icon;
			t.persist = persist;
			t.score = 1;
			goals.Add(t);
			return t;
		}
		// Adds a tracker to the same prefab. Several trackers of one type can sit there side by
		// side, told apart by m_Task: TaskNutsCollected serves ids 2, 5 and 100.
		T Track<T>(int id) where T : Task
		{
			T t = Add<T>(prefab);
			t.m_Task = id;
			return t;
		}

		// Goals 1 to 22 take their places in the goals array in this order.
		Goal(1, "Timber!", "Crash into a tree", treeIcon, false);
		Track<TaskCollidedWithTree>(1).m_TreesToHit = 1;
		Goal(2, "Nut Muncher", "Grab 10 nuts in one flight", nutIcon, false);
		TaskNutsCollected munch = Track<TaskNutsCollected>(2);
		munch.m_Required = 10;
		munch.m_Type = 0;
		Goal(3, "Geared Up", "Buy an upgrade in the shop", shopIcon, false);
		Track<TaskPurchasedUpgrade>(3);
		Goal(4, "Long Haul", "Fly 500m in total", null, true);
		Track<TaskDistanceTraveled>(4).m_DistanceToTravel = 500f;
		Goal(5, "Gold Digger", "Grab 3 gold nuts", nutIcon, true);
		TaskNutsCollected gold = Track<TaskNutsCollected>(5);
		gold.m_Required = 3;
		gold.m_Type = 2;
		Goal(6, "Close Shave", "Brush past 5 trees", treeIcon, false);
		Track<TaskTreesBrushed>(6).m_Required = 5;
		Goal(7, "New Look", "Buy an outfit", shopIcon, false);
		Track<TaskBoughtNewOutfit>(7);
		Goal(8, "Window Shopper", "Visit the store 3 times", shopIcon, true);
		Track<TaskOpenandCloseStore>(8).m_TimesToOpen = 3;
		Goal(9, "Magnetic", "Use a magnet", nutIcon, false);
		Track<TaskUseMagnet>(9);
		Goal(10, "Hard Head", "Use a helmet", null, false);
		Track<TaskUseHelmet>(10);
		Goal(11, "Quick Start", "Use a head start", null, false);
		Track<TaskUseHeadStart>(11);
		Goal(12, "Sunbather", "Fly through 3 god rays", null, true);
		Track<TaskGodRaysTouched>(12).m_Required = 3;
		Goal(13, "Owl Dodger", "Brush past 2 owls", owlIcon, false);
		Track<TaskOwlsBrushed>(13).m_Required = 2;
		Goal(14, "Owl Bowler", "Break through an owl", owlIcon, false);
		Track<TaskOwlsDestroyed>(14).m_Required = 1;
		Goal(15, "Fuse Dodger", "Brush past 2 dynamite", null, false);
		Track<TaskDynamiteBrushed>(15).m_Required = 2;
		Goal(16, "Big Spender", "Spend 500 nuts", shopIcon, true);
		Track<TaskSpendNuts>(16).m_NutsToSpend = 500;
		Goal(17, "Regular", "Play 5 games", null, true);
		Track<TaskGamesPlayed>(17).m_GamesToPlay = 5;
		Goal(18, "Diet", "Fly 300m without a nut", null, false);
		Track<TaskDistanceWithoutNuts>(18).m_DistanceToTravel = 300f;
		Goal(19, "Nuts and Miles", "Grab 20 nuts and fly 1,000m", nutIcon, false);
		TaskDistanceAndNuts dn = Track<TaskDistanceAndNuts>(19);
		dn.m_NutsRequired = 20;
		dn.m_DistanceToTravel = 1000f;
		Goal(20, "Speed Eater", "Grab 5 nuts, each within 2 seconds", nutIcon, false);
		TaskNutsCollectedWithTimeLimit fast = Track<TaskNutsCollectedWithTimeLimit>(20);
		fast.m_Required = 5;
		fast.m_TimeLimitForEach = 2f;
		Goal(21, "Kaboom", "Hit dynamite", null, false);
		Track<TaskCollidedWithDynamite>(21).m_DynamiteToHit = 1;
		Goal(22, "Owl Food", "Hit an owl", owlIcon, false);
		Track<TaskCollidedWithOwl>(22).m_OwlsToHit = 1;

		// The two achievements go through Goal for its defaults and are taken out of goals further
		// down, leaving only ids 1 to 22 there.
		TaskListener.STask hoarder = Goal(100, "Nut Hoarder", "Grab 100 nuts", nutIcon, true);
		hoarder.openFeintID = 1001;
		TaskNutsCollected hoard = Track<TaskNutsCollected>(100);
		hoard.m_Required = 100;
		hoard.m_Type = 0;
		TaskListener.STask marathon = Goal(101, "Marathon", "Fly 5,000m in total", null, true);
		marathon.openFeintID = 1002;
		marathon.reportPeriodic = true;
		Track<TaskDistanceTraveled>(101).m_DistanceToTravel = 5000f;
		achievements.Add(hoarder);
		achievements.Add(marathon);
		goals.Remove(hoarder);
		goals.Remove(marathon);

		// The trick is built directly, not through Goal, so it never enters goals and keeps its
		// score of 25.
		TaskListener.STask combo = new TaskListener.STask();
		combo.id = 200;
		combo.name = "Triple Chomp";
		combo.score = 25;
		// Its tracker wants three nuts, each within 1 second. This is the same tracker type goal
		// 20 uses with 5 and 2.
		TaskNutsCollectedWithTimeLimit chomp = Track<TaskNutsCollectedWithTimeLimit>(200);
		chomp.m_Required = 3;
		chomp.m_TimeLimitForEach = 1f;

		// The lists become arrays only here, after all the moves are done.
		tl.m_Tasks = goals.ToArray();
		tl.m_Achievements = achievements.ToArray();
		tl.m_Tricks = new[] { combo };
		return prefab;
	}

	// ---------------------------------------------------------------- the UI scene

	static void BuildUI()
	{
		// Panels parented to this manager are the run's screens; the NOW banner and the overlay
		// sit outside it.
		UIPanelManager pm = Add<UIPanelManager>(Obj("Panel-Manager", null));

		UIPanel intro = Panel("Intro-Panel", pm.transform);
		Text("Intro-Title", intro.transform, "Get ready to fly!");
		Text("Intro-Hint", intro.transform, "Tilt or touch to steer");

		// The in-run HUD
		UIPanel hud = Panel("Game-UI-Panel", pm.transform);
		// The HUD nut count carries both the coin listener and the shop hint, with its own effect
		// of lifetime 2.
		GameObject nutCount = Text("Nut-Count", hud.transform, "0").gameObject;
		Add<CoinListener>(nutCount);
		GoodieHintListener hint = Add<GoodieHintListener>(nutCount);
		hint.m_UseGoodiesHintEffect = Fx("FX-Shop-Hint", 2f);
		DistanceListener dist = Add<DistanceListener>(Text("Distance", hud.transform, "0m").gameObject);
		// The distance is updated every frame, here and on the end-of-round panel.
		dist._UpdateEveryFrame = true;
		GameObject goals = Obj("Goals", hud.transform);
		Add<TaskUpdateListener>(goals).TaskUpdateEffect = Fx("FX-Goal-Tick", 0.5f);
		// Three goal lines, indices 1 to 3, appear both here and on the end-of-round panel.
		for (int i = 1; i <= 3; ++i) GoalLine("Goal-" + i, goals.transform, i);
		GameObject items = Obj("Item-List", hud.transform);
		ItemButtonListListener list = Add<ItemButtonListListener>(items);
		// Item option ids 110, 112 and 111 are the first three options of the upgrades store page.
		list._buttonPrefabs = new[] {
			ItemButton<ItemButtonHeadStart>("Item-HeadStart", 110, "Head Start"),
			ItemButton<ItemButtonHelmet>("Item-Helmet", 112, "Helmet"),
			ItemButton<ItemButtonMagnet>("Item-Magnet", 111, "Magnet") };
		list._tapToUseText = Text("Tap-To-Use", hud.transform, "Tap an item to use it!");

		// Goal complete, shown after a run for each finished goal
		UIPanel goalPanel = Panel("Goal-Complete-Panel", pm.transform);
		GoalCompleteListener gcl = Add<GoalCompleteListener>(goalPanel.gameObject);
		Text("Goal-Header", goalPanel.transform, "Goal Complete!");
		// Title, description, rank and reward texts start empty and are handed to the listener.
		gcl._Title = Text("Goal-Title", goalPanel.transform, "");
		gcl._Description = Text("Goal-Description", goalPanel.transform, "");
		gcl._Rank = Text("Goal-Rank", goalPanel.transform, "");
		gcl._Reward = Text("Goal-Reward", goalPanel.transform, "");
		Clips(gcl._Reward.gameObject, "Reward-Pop", 0.5f);
		gcl._IconHolderTransform = Obj("Goal-Icon-Holder", goalPanel.transform).transform;
		Obj("Level-Medal-Holder", goalPanel.transform);
		GameObject bar = Host.NewPrefab("Rank-Progress-Bar");
		Text("progress-text", bar.transform, "");
		// The progress bar is a prefab holding a progress-text child and a UIProgressBar.
		gcl._ProgressBarPrefabs = new[] { Add<UIProgressBar>(bar) };
		BasicEffect fxGoal = Fx("FX-Goal-Complete", 1f);
		// The goal-complete effect is shared with the NOW banner below.
		gcl._EffectGoalComplete = fxGoal;
		gcl._EffectLevelUpTitle = Fx("FX-Rank-Up", 1f);
		gcl._EffectLevelUpProgressBar = Fx("FX-Bar-Flash", 1f);
		// OK calls OnButton on a GoalCompleteButtonListener added to the button itself.
		Hotkey(Button<GoalCompleteButtonListener>("Goal-OK-Button", goalPanel.transform, "OnButton", "OK"), 1);

		// End of round
		UIPanel round = Panel("End-of-Round-Panel", pm.transform);
		Text("Round-Title", round.transform, "Nice flight!");
		Add<DistanceListener>(Text("Round-Distance", round.transform, "0m").gameObject)._UpdateEveryFrame = true;
		Add<CoinListener>(Text("Round-Nuts", round.transform, "0").gameObject);
		Add<CurrentRankListener>(Text("Round-Next-Rank", round.transform, "").gameObject);
		for (int i = 1; i <= 3; ++i) GoalLine("Next-Goal-" + i, round.transform, i);
		Button<GoodiesLoader>("Shop-Button", round.transform, "OnPress", "Shop");

		// The mid-run goal banner (outside the panel manager)
		UIPanel now = Panel("Goal-Complete-NOW-Panel", null);
		GoalCompleteNOWListener gnow = Add<GoalCompleteNOWListener>(now.gameObject);
		gnow._Title = Text("NOW-Title", now.transform, "");
		gnow._Description = Text("NOW-Description", now.transform, "");
		gnow._IconHolderTransform = Obj("NOW-Icon-Holder", now.transform).transform;
		gnow._EffectOnBringIn = fxGoal;

		// A desktop-only hint the Android build drops
		Text("Keyboard-Hint", null, "Arrow keys steer").gameObject.AddComponent<PlatformExcluder>().m_ExcludeFromPlatforms =
			new[] { PlatformExcluder.Platforms.UNITY_ANDROID, PlatformExcluder.Platforms.UNITY_IPHONE };

		// Always on screen; its top bar hides under an ad
		GameObject overlay = Obj("HUD-Overlay", null);
		Add<CurrentRankListener>(Text("Rank-Label", overlay.transform, "").gameObject);
		GameObject topBar = Text("Top-Bar", overlay.transform, "~ ~ ~").gameObject;
		// HideOnInterstitialAd sits on the overlay and lists only the top bar, leaving the rank
		// label on screen.
		Add<HideOnInterstitialAd>(overlay).m_ObjectsToHide = new[] { topBar };

		Dismissed(now);
	}

	static void GoalLine(string name, Transform parent, int index)
	{
		// Each line names its children after itself, for example Goal-1-Title and Goal-1-Percent,
		// so where and show can tell the three lines apart.
		GameObject line = Obj(name, parent);
		GoalListener gl = Add<GoalListener>(line);
		gl._GoalIndex = index;
		gl._Title = Text(name + "-Title", line.transform, "");
		gl._Percent = Text(name + "-Percent", line.transform, "");
		gl._IconHolderTransform = Obj(name + "-Icon", line.transform).transform;
		gl._DisplayNonPersistantPercent = true;
	}

	static GameObject ItemButton<T>(string name, int option, string label) where T : ItemButtonBase
	{
		// The button calls OnUse on the item script on the same prefab. Caption holds the label
		// and Count starts at 0.
		GameObject prefab = Host.NewPrefab(name);
		Add<MeshRenderer>(prefab);
		T item = Add<T>(prefab);
		item._optionID = option;
		UIButton b = Add<UIButton>(prefab);
		b.scriptWithMethodToInvoke = item;
		b.methodToInvoke = "OnUse";
		Text("Caption", prefab.transform, label);
		Text("Count", prefab.transform, "0");
		return prefab;
	}

	// ---------------------------------------------------------------- the shop scene

	static void BuildShop()
	{
		// The root bears the scene's own name, which its MakeSingleton is given as well.
		GameObject root = Obj(Shop, null);
		Add<MakeSingleton>(root)._SceneName = Shop;
		LinkGoodies link = Add<LinkGoodies>(root);

		// The goodies root: linked into the main panel manager once the scenes are loaded
		UIPanel goodies = Panel("Goodies-Select-Panel", root.transform);
		GoodiesManager gm = Add<GoodiesManager>(goodies.gameObject);
		// LinkGoodies holds the manager that sits on the goodies panel.
		link.m_GoodiesObject = gm;
		Text("Shop-Title", goodies.transform, "Goodies");
		Add<CoinListener>(Text("Shop-Nuts", goodies.transform, "0").gameObject);

		GameObject store = Obj("Store-Panel-Manager", goodies.transform);
		UIPanelManager spm = Add<UIPanelManager>(store);
		// One entry prefab is shared by all three item pages.
		GameObject entry = StoreEntryPrefab();
		// Options 110 to 112 match the HUD item buttons, and 121 and 122 are rank rewards as well.
		// On the next line, 204 and 205 match the skins.
		UIPanel upgrades = StorePage("Panel-Upgrades", store.transform, entry, 110, 111, 112, 121, 122);
		UIPanel outfits = StorePage("Panel-Outfits", store.transform, entry, 204, 205);
		UIPanel moreNuts = StorePage("Panel-MoreNuts", store.transform, entry, 301, 302);
		UIPanel stats = Panel("Panel-Stats", store.transform);
		GameObject statRow = Host.NewPrefab("Stat-Row");
		Text("Item-Title", statRow.transform, "");
		Text("Item-Description", statRow.transform, "");
		GameObject statList = Obj("Stats-List", stats.transform);
		// The stats list is a UIScrollList, so Program's show groups each row beneath it as a list
		// entry.
		Add<StoreStatsListGenerator>(Add<UIScrollList>(statList).gameObject)._listEntryPrefab = statRow;
		UIPanel prompt = Panel("Panel-Coin-Prompt", store.transform);
		Text("Prompt-Text", prompt.transform, "You need more nuts!");
		// The prompt listener sits on the store manager object, and both prompt buttons target it.
		CoinPromptListener cpl = Add<CoinPromptListener>(store);
		Button("Prompt-Get-Nuts-Button", prompt.transform, cpl, "OnGotoCoinsPanel", "Get nuts");
		Button("Prompt-Back-Button", prompt.transform, cpl, "OnGotoPreviousPanel", "Back");
		UIPanel error = Panel("Panel-Error", store.transform);
		Text("Error-Title", error.transform, "");
		Text("Error-Body", error.transform, "");
		GoodiesErrorListener gel = Add<GoodiesErrorListener>(store);
		gel.m_ErrorPanel = error;
		Button("Error-OK-Button", error.transform, gel, "OnGotoPreviousPanel", "OK");

		// The tabs: each store page counts as a store visit
		GameObject tabs = Obj("Tabs", goodies.transform);
		// The prompt listener keeps three of the tabs. Tab-Stats has a null method, so it becomes
		// a plain button with no ClickedShopButton.
		cpl.m_ExtrasTab = Tab<ClickedShopButton>("Tab-Upgrades", tabs.transform, spm, upgrades, "OnClickedShop", "Upgrades");
		cpl.m_CharactersTab = Tab<ClickedShopButton>("Tab-Outfits", tabs.transform, spm, outfits, "OnClickedShop", "Outfits");
		cpl.m_CoinsTab = Tab<ClickedShopButton>("Tab-Nuts", tabs.transform, spm, moreNuts, "OnClickedShop", "Nuts");
		Tab<ClickedShopButton>("Tab-Stats", tabs.transform, spm, stats, null, "Stats");
		UIButton back = Button<GoodiesBackListener>("Back-Button", goodies.transform, "OnBack", "Back");
		GoodiesBackListener gbl = back.GetComponent<GoodiesBackListener>();
		gbl.m_GoodiesPanel = goodies;
		// The back handler is given both the goodies panel and the store's panel manager.
		gbl.m_TabPanel = spm;
		Hotkey(back, 2);

		// The message panels GoodiesManager shows by name
		UIPanel confirmNuts = MessagePanel("Purchase-Confirm-Nuts", goodies.transform, gm, "Buy for", "Confirm-Money-Button", "Cancel-Money-Button");
		// Each panel's buttons call OnMessageBoxConfirm and OnMessageBoxCancel on the goodies
		// manager.
		UIPanel confirmOther = MessagePanel("Purchase-Confirm-Other", goodies.transform, gm, "Buy for nuts:", "Confirm-Nuts-Button", "Cancel-Nuts-Button");
		UIPanel needNuts = MessagePanel("Need-Nuts", goodies.transform, gm, "Not enough nuts. Get more?", "Need-Nuts-Yes-Button", "Need-Nuts-No-Button");
		// There is no confirm here, so its one button is labelled OK but still calls
		// OnMessageBoxCancel.
		UIPanel notConnected = MessagePanel("Not-Connected", goodies.transform, gm, "Could not reach the store.", null, "Not-Connected-OK-Button");

		// The loading panel hangs from the root, not from the goodies panel, so it is shown or
		// hidden on its own.
		UIPanel loading = Panel("Panel-Loading", root.transform);
		Text("Loading-Text", loading.transform, "Loading...");

		// The version badge stays on screen through every level load
		GameObject badge = Obj("Version-Badge", null, typeof(Persistent));
		Add<VersionNumberListener>(Text("Version-Label", badge.transform, "").gameObject);

		// the pages switch off while they or the shop are dismissed, so each opening refreshes them
		foreach (UIPanel p in new[] { upgrades, outfits, moreNuts, stats, prompt, error }) p.deactivateAllOnDismiss = true;
		// Dismissing the goodies panel also hides everything under it, the store pages and tabs
		// included, as far as Program.Shown is concerned.
		Dismissed(confirmNuts, confirmOther, needNuts, notConnected, goodies, loading);
	}

	static UIPanel StorePage(string name, Transform parent, GameObject entry, params int[] options)
	{
		// Each page holds a list object with a UIScrollList and a generator, plus one icon prefab
		// per option, named after its id. Options 204 and 205 give Icon-Option-204 and
		// Icon-Option-205.
		UIPanel page = Panel(name, parent);
		GameObject listObj = Obj(name + "-List", page.transform);
		Add<UIScrollList>(listObj);
		StoreItemListGenerator gen = Add<StoreItemListGenerator>(listObj);
		gen._listEntryPrefab = entry;
		gen._icons = new StoreItemListGenerator.Icon[options.Length];
		for (int i = 0; i < options.Length; ++i)
		{
			gen._icons[i] = new StoreItemListGenerator.Icon();
			gen._icons[i].optionID = options[i];
			gen._icons[i].prefab = Host.NewPrefab("Icon-Option-" + options[i]);
		}
		return page;
	}

	static GameObject StoreEntryPrefab()
	{
		// GoodiesItem is given every text and marker of an entry, and the Buy button calls its
		// OnBuy.
		GameObject prefab = Host.NewPrefab("Store-Item");
		Add<UIListItemContainer>(prefab);
		GoodiesItem item = Add<GoodiesItem>(prefab);
		item.m_Title = Text("Title", prefab.transform, "");
		item.m_Description = Text("Description", prefab.transform, "");
		item.m_CostText = Text("Cost", prefab.transform, "");
		item.m_CountText = Text("Count", prefab.transform, "");
		item.m_Equipped = Text("Equipped", prefab.transform, "Equipped");
		item.m_CostIcon = Model("Cost-Icon", prefab.transform, "Nut");		// shown for prices in nuts
		item.m_StateFrame = Model("Owned-Frame", prefab.transform, "Frame");
		item.m_FXBuySuccess = Fx("FX-Buy", 1f);
		item.m_FXBuyFail = Fx("FX-Buy-Fail", 1f);
		Obj("Item-Icon-Holder", prefab.transform);
		Obj("Nut-Icon", prefab.transform);
		Button("Buy-Button", prefab.transform, item, "OnBuy", "Buy");
		return prefab;
	}

	static UIPanelTab Tab<T>(string name, Transform parent, UIPanelManager manager, UIPanel page, string method, string label) where T : MonoBehaviour
	{
		// A null method yields a plain button with no handler script. Either way the UIPanelTab
		// goes on the button's own object, which is why Program.Tap selects the tab and then taps.
		UIButton b = null == method ? Button(name, parent, null, null, label) : Button<T>(name, parent, method, label);
		UIPanelTab tab = Add<UIPanelTab>(b.gameObject);
		tab.panelManager = manager;
		tab.panel = page;
		return tab;
	}

	static UIPanel MessagePanel(string name, Transform parent, GoodiesManager gm, string message, string confirm, string cancel)
	{
		// Every message panel has a Message text and an empty Label. The confirm button is
		// optional, and the cancel button is labelled OK when it stands alone.
		UIPanel panel = Panel(name, parent);
		Text("Message", panel.transform, message);
		Text("Label", panel.transform, "");
		if (null != confirm) Button(confirm, panel.transform, gm, "OnMessageBoxConfirm", "OK");
		Button(cancel, panel.transform, gm, "OnMessageBoxCancel", null != confirm ? "Cancel" : "OK");
		return panel;
	}
}
