// The scenes of the game, built from code in their plainest working form, as the engine would
// load them: the loading screen, the game (a trial build, as shipped), the same game built for
// level mode, and a scene with the small scripts. Art is blank placeholder textures with names.
using UnityEngine;

/// <summary>
/// Builds every scene in code: Register hands the host one builder per scene name, and each builder
/// creates its objects and fills the components' public fields directly, passing shared objects
/// such as the ball, background and text object to several components.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// Screen size in pixels: Register sets it as the resolution, and every scene's camera takes
	/// Height, 640, as its orthographic size.
	/// </summary>
	public const int Width = 960, Height = 640;

	/// <summary>Registers every scene and the resources the game loads by path.</summary>
	public static void Register()
	{
		Screen.SetResolution(Width, Height, true);
		Host.RegisterScene("loading", BuildLoading);
		// The game and level scenes share one builder, and the flag only reaches Launch.LevelMode,
		// so both scenes hold the same objects.
		Host.RegisterScene("game", () => BuildGame(false));
		Host.RegisterScene("levels", () => BuildGame(true));
		Host.RegisterScene("extras", BuildExtras);
	}

	// ---- art and plain objects ----

	static Texture2D Tex(string name, int width, int height) => new Texture2D(width, height) { name = name };

	/// <summary>
	/// With prefab set the object comes from Host.MakePrefab, otherwise it is created as a plain
	/// scene object; every builder below goes through here, so this flag decides which kind each
	/// part is.
	/// </summary>
	static GameObject Make(string name, bool prefab) => prefab ? Host.MakePrefab(name) : new GameObject(name);

	/// <summary>An object drawn with a blank texture of its own.</summary>
	static GameObject Quad(string name, bool prefab, Texture2D texture, float alpha = 1)
	{
		var go = Make(name, prefab);
		// Each call makes a new material named after the object, so objects never share one; alpha
		// is the colour's fourth part, so a quad made with alpha 0, like the Foreground, starts
		// fully transparent, and texture may be null, as for text and crate children.
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(name) { mainTexture = texture, color = new Color(1, 1, 1, alpha) };
		return go;
	}

	/// <summary>A moving sphere: drawn, with a body and a collider.</summary>
	static GameObject Body(string name, bool prefab, string layer, bool gravity = true)
	{
		// Each body gets a fresh 64 by 64 texture named like the object, so balls built from it
		// look alike but own separate textures.
		var go = Quad(name, prefab, Tex(name, 64, 64));
		// The layer is looked up by name, so the name passed in must match the game's layer list.
		go.layer = LayerMask.NameToLayer(layer);
		// Gravity is on by default; bullets and shield pieces pass false.
		go.AddComponent<Rigidbody>().useGravity = gravity;
		go.AddComponent<SphereCollider>();
		return go;
	}

	static GameObject Text(string name)
	{
		// Text objects are always prefabs with no texture; the TextMesh added next carries the
		// letters.
		var go = Quad(name, true, null);
		go.AddComponent<TextMesh>();
		return go;
	}

	/// <summary>
	/// Builds a new array of three empty styles on each call, so each component gets its own skins
	/// and changing one leaves the others alone.
	/// </summary>
	static GUIStyle[] Skins() => new[] { new GUIStyle(), new GUIStyle(), new GUIStyle() };

	/// <summary>
	/// Every message made here has edit set; image stays null unless one is passed.
	/// </summary>
	static MessageDisplay Message(string text, float x, float y, Texture2D image = null) =>
		new MessageDisplay { text = text, position = new Vector2(x, y), image = image, edit = true };

	/// <summary>A message with a button that stores value under pref when pressed.</summary>
	static MessageDisplay Button(string text, float x, float y, string pref, int value)
	{
		var m = Message(text, x, y);
		// The rectangle takes y with its sign flipped and a fixed 30 by 15 size: a button at (0,
		// -30) gets Rect(0, 30, 30, 15). The analytics label is "Button " plus the pref key, for
		// example "Button TiltMode".
		m.button = new MessageDisplay.ButtonDisplay { isButton = true, show = true, buttonRect = new Rect(x, -y, 30, 15), prefString = pref, prefValue = value, FlurryString = "Button " + pref };
		return m;
	}

	// ---- the loading screen ----

	static void BuildLoading()
	{
		// The loading scene holds only a camera and the Loader, whose object is a scene quad
		// without a texture.
		Camera();
		var loader = new GameObject("Loader").AddComponent<LoadGame>();
		loader.logo = Tex("logo", 512, 256);
		// The @ lets the C# keyword object serve as the field's name.
		loader.@object = Quad("LogoQuad", false, null);
	}

	/// <summary>
	/// Each scene builds its own camera, named "Main Camera".
	/// </summary>
	static void Camera() => new GameObject("Main Camera").AddComponent<Camera>().orthographicSize = Height;

	// ---- the game ----

	static void BuildGame(bool levelMode)
	{
		// Layers are looked up by name once here and reused for the ignore pairs and for the wall
		// below.
		int bullets = LayerMask.NameToLayer("Bullets"), gun = LayerMask.NameToLayer("Gun"), walls = LayerMask.NameToLayer("Walls");
		int shield = LayerMask.NameToLayer("Shield"), none = LayerMask.NameToLayer("CollideNone");
		// Bullets pass through bullets, the gun and shields; shields ignore the gun, each other
		// and walls; walls ignore the gun and each other. Every pair not listed, such as a
		// Default-layer ball against a bullet, keeps colliding.
		foreach (var (a, b) in new[] { (bullets, bullets), (bullets, gun), (bullets, shield), (shield, gun), (shield, shield), (shield, walls), (walls, gun), (walls, walls) })
			Physics.IgnoreLayerCollision(a, b);
		// CollideNone is set to ignore all 32 layers, itself included.
		for (int layer = 0; layer < 32; layer++) Physics.IgnoreLayerCollision(none, layer);

		Camera();
		// One text object is shared by the theme UI, main menu, options, credits, achievements and
		// tutorial.
		var text = Text("TextFont");
		// This one background prefab is passed to every theme, the level screen and the
		// GameManager.
		var background = Quad("Background", true, Tex("background", 512, 512));
		// The plain ball prefab is reused by the loading, bubblegum and classic spawners, every
		// theme and every level.
		var ball = Ball("Ball");

		var manager = new GameObject("GameManager");
		var launch = manager.AddComponent<Launch>();
		// Set to true in both the game and the levels scene; only LevelMode differs.
		launch.trialVersion = true;
		launch.LevelMode = levelMode;
		// The ThemeSystem below takes this AudioSource as its music source, so it must be added
		// before that GetComponent call.
		manager.AddComponent<AudioSource>();

		// Gravity (0, -60), one Ball entry with priority 10 and a pool of 3; the GameManager later
		// uses this system both as loading and as default spawner.
		var loadingSpawner = SpawnSystem("LoadingSpawner", new Vector3(0, -60, 0), Spawn(ball, "Ball", 10, 3));
		var tutorialBall = Ball("TutorialBall");
		// The tutorial ball is a second ball prefab with the TutorialBall script on top of what
		// Ball gives it.
		var tutorialBallScript = tutorialBall.AddComponent<TutorialBall>();
		// It waits near the top, comes down over three seconds and holds above the cannon.
		tutorialBallScript.startPosition = new Vector3(0, 560, 10);
		tutorialBallScript.endPosition = new Vector3(0, -200, 10);
		tutorialBallScript.transitTime = 3;
		// A pool of one: the tutorial spawns a single ball at a time.
		var tutorialSpawner = SpawnSystem("TutorialSpawner", new Vector3(0, -40, 0), Spawn(tutorialBall, "TutorialBall", 10, 1));
		var classicSpawner = ClassicSpawner(ball);
		// Weaker gravity (0, -80) than the classic spawner's -100, and a pool of 5.
		var bubblegumSpawner = SpawnSystem("BubblegumSpawner", new Vector3(0, -80, 0), Spawn(ball, "Ball", 10, 5));

		// The tutorial theme gets placement 99 and is hidden; the next lines reach its Theme
		// through the ThemeScript that Theme added.
		var tutorialTheme = Theme("tutorial", 99, true, background, ball, tutorialSpawner, false);
		tutorialTheme.GetComponent<ThemeScript>().theme.Hide = true;
		var classicTheme = Theme("etherVision", 0, true, background, ball, classicSpawner, false);
		var bubblegum = Theme("bubblegumOdyssey", 1, true, background, ball, bubblegumSpawner, false);
		// The locked theme starts with Unlock false, costs 500 and reuses the classic spawner.
		var locked = Theme("lockedTheme", 2, false, background, ball, classicSpawner, false);
		locked.GetComponent<ThemeScript>().theme.Slide.cost = 500;
		// Only this theme is built as a prefab; it is full-version only and is the one registered
		// under "Themes" rather than preloaded.
		var full = Theme("fullTheme", 3, true, background, ball, classicSpawner, true);
		full.GetComponent<ThemeScript>().theme.FullVersionOnly = true;
		full.GetComponent<ThemeScript>().theme.Active = true;
		Host.RegisterResource("Themes", full);

		var themes = manager.AddComponent<ThemeSystem>();
		// The array order, tutorial, bubblegum, classic, locked, is not the placement order of 99,
		// 1, 0 and 2.
		themes.PreloadedThemes = new[] { tutorialTheme, bubblegum, classicTheme, locked };
		themes.StartingTheme = 0;
		themes.ChangeTime = 1;
		// GetComponent finds the AudioSource added to the manager earlier.
		themes.MusicSource = manager.GetComponent<AudioSource>();

		var themeUI = manager.AddComponent<ThemeUI>();
		themeUI.frostTexture = Tex("frost", 64, 64);
		themeUI.unlockButton = Tex("unlockButton", 100, 50);
		themeUI.points = Tex("points", 32, 32);
		themeUI.levelOverlay = Tex("levelOverlay", 400, 300);
		themeUI.frostColor = new Color(1, 1, 1, 0.5f);
		themeUI.textObject = text;
		// Left and right text both use the shared text object.
		themeUI.rightTextObject = text;
		themeUI.fullVersionMessage = Message("Full version only", 0, -50);
		themeUI.costMessages = new[] { Message("0", 20, -60) };
		themeUI.scoreMessage = Message("BEST", 0, -60);
		themeUI.difficultyMessages = new[] { Message("NORMAL", 0, -70) };
		themeUI.skin = Skins();
		themeUI.skinCenter = Skins();

		var levels = manager.AddComponent<LevelSelectScreen>();
		levels.Background = background;
		levels.Button = Tex("levelButton", 60, 60);
		levels.levelLabel = Tex("levelLabel", 200, 60);
		levels.completeLabel = Tex("completeLabel", 200, 60);
		levels.failedLabel = Tex("failedLabel", 200, 60);
		levels.numbers = new[] { Tex("number1", 40, 60), Tex("number2", 40, 60), Tex("number3", 40, 60) };
		levels.ButtonPadding = 1.2f;
		levels.skin = Skins();
		// Two worlds of three levels each, tied to theme indexes 0 and 1, all spawning the plain
		// ball.
		levels.Worlds = new[] { World("World0", 0, ball), World("World1", 1, ball) };

		var menu = manager.AddComponent<MainMenu>();
		menu.logo = Tex("logo", 300, 120);
		menu.infinite = Tex("infinite", 200, 80);
		menu.progression = Tex("progression", 200, 80);
		menu.arcade = Tex("arcade", 200, 80);
		menu.retry = Tex("retry", 150, 60);
		menu.dimSplash = Tex("dimSplash", 64, 64);
		menu.survived = Tex("survived", 200, 60);
		menu.escape = Tex("escape", 150, 60);
		menu.resume = Tex("resume", 200, 80);
		menu.pauseRetry = Tex("pauseRetry", 150, 60);
		menu.returnShop = Tex("returnShop", 120, 60);
		menu.pausedLabel = Tex("pausedLabel", 200, 60);
		menu.play = Tex("play", 200, 80);
		menu.leaderboards = Tex("leaderboards", 200, 60);
		menu.achievements = Tex("achievements", 200, 60);
		menu.options = Tex("options", 200, 60);
		menu.musicOn = Tex("musicOn", 64, 64);
		menu.musicOff = Tex("musicOff", 64, 64);
		menu.pause = Tex("pause", 64, 64);
		menu.lowerButtons = Tex("lowerButtons", 200, 50);
		menu.PauseColor = new Color(0, 0, 0, 1);
		menu.GameoverColor = new Color(0.3f, 0, 0, 1);
		menu.GUIColor = Color.white;
		menu.text = text;
		menu.centerText = text;
		menu.versionText = "v2.1";
		// The three small buttons are 20 by 20 and sit 25 apart along x.
		menu.twitterRect = new Rect(20, 20, 20, 20);
		menu.facebookRect = new Rect(45, 20, 20, 20);
		menu.tutorialRect = new Rect(70, 20, 20, 20);
		menu.skin = Skins();
		// The dim message reuses the dimSplash texture set just above and adds a screen-filling
		// plane quad at z offset -10.
		menu.DimMessage = new MessageDisplay { image = menu.dimSplash, planeImage = new MessageDisplay.image3D { bg = true, fillScreen = true, planeObject = Quad("DimPlane", true, null), zOffset = -10, scale = 1 } };

		var options = manager.AddComponent<OptionsMenu>();
		options.textInstance = text;
		// The sensitivity slider writes under "TiltSensitivity"; its handle image and wider
		// rectangle are set next.
		var sensitivity = Button("Sensitivity", 0, -30, "TiltSensitivity", 0);
		sensitivity.button.slider = true;
		// Replaces the rectangle Button derived, (0, 30, 30, 15), with a 100 by 10 track at the
		// same place.
		sensitivity.button.buttonRect = new Rect(0, 30, 100, 10);
		sensitivity.image = Tex("sliderHandle", 5, 13);
		var tiltChosen = Message("Tilt chosen", -60, 10, Tex("tiltChosen", 40, 40));
		tiltChosen.specific = new MessageDisplay.SpecificImage { specific = true, position = new Rect(-60, -10, 40, 40) };
		tiltChosen.checkPreference = new MessageDisplay.CheckPreference { check = true, prefString = "TiltMode", prefValue = 0, maxAlpha = 0 };
		options.options = new[]
		{
			Button("Tilt", -40, 10, "TiltMode", 2), Button("Touch", 40, 10, "TiltMode", 3), Button("Invert", 0, 10, "Inverted", 1),
			Button("OpenFeint", -40, -10, "openfeintPressed", 1), Button("Credits", 40, -10, "ShowCredits", 1),
			sensitivity, tiltChosen, Button("Close", 0, 50, "CloseOptions", 1),
		};
		// Two toggle items, for "TiltMode" and "Inverted", each with an empty option array.
		options.MenuItems = new[]
		{
			new ToggleMenuItem { preferenceString = "TiltMode", items = new ToggleOption[0] },
			new ToggleMenuItem { preferenceString = "Inverted", items = new ToggleOption[0] },
		};

		var credits = manager.AddComponent<CreditSystem>();
		credits.textInstance = text;
		credits.credits = new[] { Message("Made by the studio", 0, 20), Button("Close credits", 0, 50, "CloseCredits", 1) };

		var shop = manager.AddComponent<ShopUI>();
		// The shop starts closed.
		shop.menuOn = false;
		shop.background = Tex("shopBackground", 600, 400);
		shop.cannon = Tex("shopCannonTab", 200, 60);
		shop.cannonLock = Tex("cannonLock", 64, 64);
		shop.theme = Tex("shopThemeTab", 200, 60);
		shop.themeLock = Tex("themeLock", 64, 64);
		shop.point = Tex("shopPointTab", 200, 60);
		shop.exitShop = Tex("exitShop", 100, 60);
		shop.modeSelect = Tex("modeSelect", 300, 60);
		shop.frostTexture = Tex("shopFrost", 64, 64);
		shop.skin = Skins();

		var returnShop = manager.AddComponent<ReturnShopMenu>();
		// Reuses textures already set on the main menu and theme UI, so those fields must be
		// filled before this point.
		returnShop.returnShop = menu.returnShop;
		returnShop.points = themeUI.points;
		returnShop.skin = Skins();

		var achievements = manager.AddComponent<AchievementManager>();
		var acs = achievements.achievementSystem = new AchievementSystem();
		acs.textInstance = text;
		// The text, icon and backing share y 140; the icon sits 40 to the left.
		acs.achievementText = Message("Achievement", 0, 140);
		acs.achievementIcon = Message("", -40, 140, Tex("achievementIcon", 32, 32));
		acs.achievementBack = Message("", 0, 140, Tex("achievementBack", 300, 40));
		acs.globalAchievements = new[] { CountAchievement(), TimeAchievement() };

		var powerups = manager.AddComponent<PowerupSystem>();
		powerups.blankPowerup = Crate();
		// The lookups below depend on this order: Freeze is at index 3 and TimeDilation at index
		// 4.
		powerups.powerups = new[] { Powerup<Powerup_Ammo>("Ammo"), Powerup<Powerup_Shield>("Shield"), Powerup<Powerup_Turrets>("Turrets"), Powerup<Powerup_Freeze>("Freeze"), Powerup<Powerup_TimeDilation>("TimeDilation") };
		var freeze = powerups.powerups[3].GetComponent<Powerup_Freeze>();
		freeze.freezeImage = Tex("freezeOverlay", 512, 512);
		var dilation = powerups.powerups[4].GetComponent<Powerup_TimeDilation>();
		dilation.overlay = Tex("dilationOverlay", 512, 512);
		dilation.dilationDuration = 3;

		var social = manager.AddComponent<SocialMediaSetup>();
		social.OpenFeintName = "A game with balls";
		social.FacebookAndroidLink = "market://details?id=example.balls";
		social.FacebookMessage = new[] { new FacebookText { caption = "Balls!", description = "Shoot the falling balls away." } };
		social.pointStrings = new[] { new PointString { beforePoints = "I survived ", showPoints = true, beforeDifficulty = "", showDifficulty = true, beforeLevel = "in ", showLevel = true, end = "!" } };

		var tutorial = manager.AddComponent<TutorialManager>();
		tutorial.tutorialTheme = tutorialTheme;
		tutorial.classicTheme = classicTheme;
		tutorial.textObject = text;
		tutorial.skin = Skins();
		tutorial.RecommendedControl = Message("Tilt is recommended", 0, 70);
		tutorial.RecommendedControl.blockCannon = 2;
		// The Go button must stay fourth: the next line reaches it as index 3.
		tutorial.MenuMessages = new[] { Message("Choose your controls", 0, 60), Button("Tilt", -40, 0, "TiltMode", 0), Button("Touch", 40, 0, "TiltMode", 1), Button("Go", 0, -40, "TutorialToggle", 1) };
		// Go stays hidden, so it cannot be pressed, until Tilt or Touch is chosen.
		tutorial.MenuMessages[3].checkPreference = new MessageDisplay.CheckPreference { check = true, prefString = "TiltMode", prefValue = 2, lessThan = true, maxAlpha = 0 };
		tutorial.tiltMessages = TutorialSteps("Tilt");
		tutorial.touchMessages = TutorialSteps("Touch");
		// An image message, then Continue, Exit and Restart at x -50, 0 and 50.
		tutorial.failMessages = new[] { Message("Try again?", 0, 60, Tex("failed", 200, 60)), Button("Continue", -50, 0, "ContinueTutorial", 1), Button("Exit", 0, 0, "ExitTutorial", 1), Button("Restart", 50, 0, "RestartTutorial", 1) };

		var game = manager.AddComponent<GameManager>();
		// The wall is a prefab with a sphere collider on the Walls layer, which by the pairs above
		// ignores the gun and other walls.
		game.Wall = Quad("Wall", true, Tex("wall", 32, 512));
		game.Wall.layer = walls;
		game.Wall.AddComponent<SphereCollider>();
		game.Background = background;
		// Built with alpha 0, so the foreground starts invisible.
		game.Foreground = Quad("Foreground", true, Tex("foreground", 512, 512), 0);
		game.Foreground.AddComponent<ResizeBackground>();
		game.TimerFont = Text("TimerFont");
		game.PointsFont = Text("PointsFont");
		// One spawner serves as both the loading and the default spawn system.
		game.loadingSpawnSystem = game.defaultSpawnSystem = loadingSpawner;
		game.scoreMessage = Message("score", 0, 40);
		// The share buttons come with the points at game over.
		game.pointsMessages = new[] { Message("0", 0, 10), Message("balls", 40, 10), Button("Tweet", -60, -40, "Twitter", 1), Button("Share", 60, -40, "Facebook", 1) };
		game.powerupMinTime = 5;
		game.powerupRandTime = 5;

		// Two cannons, ids 0 and 1, each with a turret, go under "Cannons"; by Cannon's cost rule
		// they cost 0 and 100.
		Host.RegisterResource("Cannons", Cannon("Cannon", 0, true));
		Host.RegisterResource("Cannons", Cannon("HeavyCannon", 1, true));
	}

	static GameObject Ball(string name)
	{
		// Default layer with gravity on, so balls collide with every named layer.
		var ball = Body(name, true, "Default");
		// Light enough that a stream of shots pushes a ball of the spawner's size back up.
		ball.rigidbody.mass = 0.1f;
		// Every ball carries KillVisibleBelow; ClassicSpawner relies on it to reach the Moon's
		// copy with GetComponent.
		ball.AddComponent<KillVisibleBelow>();
		return ball;
	}

	/// <summary>
	/// Each call builds new settings with the same defaults, change time 4, scale offsets 0.3,
	/// scale modifier 0.5 and y scatter 1, so ClassicSpawner can change one entry without touching
	/// others.
	/// </summary>
	static SpawnObject Spawn(GameObject prefab, string name, float priority, int pool) => new SpawnObject
	{
		spawn = new SpawnSettings { @object = prefab, Name = name, SpawnPriority = priority, preallocate = pool, ChangeTime = 4, ScaleXOffset = 0.3f, ScaleYOffset = 0.3f, ScaleModifier = 0.5f, YScatter = 1 },
	};

	/// <summary>
	/// Every spawner gets spawn rate 1, a new GunParameters and its own gravity: -60 loading, -40
	/// tutorial, -80 bubblegum, -100 classic and levels.
	/// </summary>
	static GameObject SpawnSystem(string name, Vector3 gravity, params SpawnObject[] objects)
	{
		var system = new GameObject(name).AddComponent<SpawnSystem>();
		system.spawner = new Spawner { objects = objects, Gravity = gravity, SpawnRate = 1, gunParameters = new GunParameters() };
		// The GameObject is returned rather than the component, since themes and levels take a
		// spawner object.
		return system.gameObject;
	}

	/// <summary>The classic spawner: between its objects, every behaviour and clean-up script.</summary>
	static GameObject ClassicSpawner(GameObject ball)
	{
		// The wind is attached to the plain ball entry as its effect, blowing between 5 and 20
		// along x.
		var wind = new GameObject("Wind").AddComponent<RandomWind>();
		wind.windMin = new Vector2(5, 0);
		wind.windMax = new Vector2(20, 0);

		var moon = Ball("Moon");
		var moonKill = moon.GetComponent<KillVisibleBelow>();
		// Only the Moon records its death, under the name "Moon".
		moonKill.recordDeath = true;
		moonKill.recordName = new[] { "Moon" };
		moon.AddComponent<BPMPulse>().r = true;

		var diver = Ball("Diver");
		var slab = Ball("Slab");
		// The slab kills on contact with anything but the names Walls and Gun.
		slab.AddComponent<KillOnContact>().exclusion = new[] { "Walls", "Gun" };
		var streak = Ball("Streak");
		streak.AddComponent<FalseShield>().scale = 1;
		var spark = Quad("Spark", true, Tex("spark", 16, 16));
		spark.AddComponent<ParticleEmitter>();
		var sparks = Make("Sparks", true);
		// The spark becomes a child of the Sparks object, which the Streak entry later takes as
		// its particle system.
		spark.transform.parent = sparks.transform;
		// The Riser and the Vortex have layers of their own, so the Riser's ignore leaves other balls' contacts on.
		var vortex = Ball("Vortex");
		// Unlike the named layers, 14 and 15 are plain numbers, touched by none of BuildGame's
		// ignore pairs except CollideNone's loop over all 32.
		vortex.layer = 15;
		vortex.AddComponent<Vortex>();
		var riser = Ball("Riser");
		riser.layer = 14;
		// Unlike Bullet, this bullet keeps gravity and gets no bouncy material or KillInvisible.
		riser.AddComponent<SwitchToUpward>().Bullet = Body("RiserBullet", true, "Bullets");
		riser.AddComponent<IgnoreLayerCollision>().Ignore = new[] { vortex };
		var fader = Ball("Fader");
		fader.AddComponent<VisibleKillFlag>();

		// The settings below are set by index: 0 Ball, 1 Moon, 2 Diver, 3 Fader, 4 Slab, 5 Streak,
		// 6 Vortex; the Riser at 7 keeps its defaults.
		var objects = new[]
		{
			Spawn(ball, "Ball", 10, 8), Spawn(moon, "Moon", 2, 1), Spawn(diver, "Diver", 3, 3), Spawn(fader, "Fader", 3, 3),
			Spawn(slab, "Slab", 2, 2), Spawn(streak, "Streak", 2, 2), Spawn(vortex, "Vortex", 1, 1), Spawn(riser, "Riser", 2, 2),
		};
		objects[0].effect = wind.gameObject;
		objects[0].spawn.Formation = true;
		// The plain ball spawns in formation, one row of three.
		objects[0].formation = new FormationSettings { Rows = 1, Columns = 3 };
		objects[0].spawn.partners = new[] { 1 };
		objects[0].physics = new PhysicsSettings { NonUpward = true, minAngularVelocity = 1 };
		objects[1].physics = new PhysicsSettings { MovementBias = new Vector2(0.5f, 0) };
		// The moon is large and comes down over the cannon: a moon that is not pushed away lands on it.
		objects[1].spawn.PositionOffset = 0.1f;
		// Overrides the default scale modifier of 0.5.
		objects[1].spawn.ScaleModifier = 1;
		// After the moon, with chance 0.5, post-spawn object 0 follows; the moon also waits one
		// second before it spawns.
		objects[1].spawn.postSpawn = new PostSpawn { @object = 0, chance = 0.5f };
		objects[1].spawn.preDelay = 1;
		// The diver adds -20 downward acceleration, -80 when diving, turns from white to red, and
		// clumps.
		objects[2].physics = new PhysicsSettings { AdditionalAcceleration = new Vector2(0, -20), diveBomb = new DiveBombObj { DiveAcceleration = new Vector2(0, -80), NormalColor = Color.white, ActiveColor = new Color(1, 0, 0) }, Clumping = new ClumpingSettings { Clumps = true } };
		objects[3].spawn.fader = new FaderObj { heightOffset = 0.5f, range = 0.2f, fadeTime = 0.5f, fadeLimit = 0.5f };
		objects[3].physics = new PhysicsSettings { Shrink = new ShrinkObj { Shrinks = true, Multiplier = 0.8f } };
		objects[4].spawn.slider = new SliderObj { speed = 40, centerSpeed = 5, xScale = 0.2f, yScale = 20, xRange = 0.05f };
		objects[4].spawn.postDelay = 1;
		objects[5].spawn.straightLine = new StraightObj { speed = 120 };
		objects[5].spawn.attachedParticles = new ParticleAttach { particleSystem = sparks, rotate = false };
		objects[6].physics = new PhysicsSettings { windBased = true };
		var system = SpawnSystem("ClassicSpawner", new Vector3(0, -100, 0), objects);
		// Only the classic spawner starts at difficulty 1.
		system.GetComponent<SpawnSystem>().spawner.StartingDifficulty = 1;
		return system;
	}

	static GameObject Theme(string name, int placement, bool unlocked, GameObject background, GameObject ball, GameObject spawner, bool prefab)
	{
		// Four themes are scene objects; only the full theme passes prefab as true.
		var script = Make(name, prefab).AddComponent<ThemeScript>();
		// Placement tints the theme: for placement 2, bubblegum's neighbour, the ball colour is
		// (0.4, 0.5, 1) and the GUI colour (1, 0.6, 1). Board IDs follow the name, such as
		// "etherVisionBoard" and "etherVisionNormal", "etherVisionHard", "etherVisionInsane".
		script.theme = new Theme
		{
			Name = name, placement = placement, Unlock = unlocked, Active = true, GamecenterBoardID = name + "Board",
			OpenfeintBoardID = new[] { name + "Normal", name + "Hard", name + "Insane" },
			Slide = new ThemeSlide { image = Tex(name + "Slide", 400, 300), themeLabel = Tex(name + "Label", 200, 50) },
			Objects = new[]
			{
				new ThemeObject { prefab = background, themeTexture = Tex(name + "Background", 512, 512), baseColor = Color.white },
				new ThemeObject { prefab = ball, themeTexture = Tex(name + "Ball", 64, 64), baseColor = new Color(0.2f * placement, 0.5f, 1) },
			},
			Gravity = new Vector3(0, -100, 0), Music = new AudioClip { name = name + "Music" }, Lifetime = 60, Spawner = spawner,
			GUIColor = new Color(1, 1 - 0.2f * placement, 1),
		};
		return script.gameObject;
	}

	/// <summary>A world of three levels whose spawn sequences end, so a level can be completed.</summary>
	static World World(string name, int themeIndex, GameObject ball)
	{
		// Each world holds exactly three levels.
		var levels = new GameObject[3];
		for (int i = 0; i < levels.Length; i++)
		{
			// Each level gets its own spawner, named like "World0Level1", with a pool of 3 and
			// gravity -100, while the Level below sets -400.
			var system = SpawnSystem(name + "Level" + i, new Vector3(0, -100, 0), Spawn(ball, "Ball", 1, 3));
			// Two sequences: at time 1, two precise half-scale spawns at x -100 and 100, y 20, the
			// first tagged; then a sequence at time 2 + i, so at 2, 3 and 4 seconds for levels 0,
			// 1 and 2.
			system.GetComponent<SpawnSystem>().spawner.sequences = new[]
			{
				new SpawnSequence { time = 1, precisionSpawns = new[] { new PrecisionSpawn { x = -100, y = 20, xScale = 0.5f, yScale = 0.5f, delay = 0.5f, tagged = true }, new PrecisionSpawn { x = 100, y = 20, xScale = 0.5f, yScale = 0.5f, delay = 0.5f } } },
				new SpawnSequence { time = 2 + i, spawnMode = 0, difficulty = 1 },
			};
			// The level prefab takes the same name as its spawner object.
			var level = Make(name + "Level" + i, true).AddComponent<LevelScript>();
			level.level = new Level { Gravity = new Vector3(0, -400, 0), Spawner = system };
			levels[i] = level.gameObject;
		}
		// Level buttons start at y 200, under a banner named after the world.
		return new World { themeIndex = themeIndex, PreloadedLevels = levels, buttonYStart = 200, titleBanner = Tex(name + "Banner", 300, 60) };
	}

	/// <summary>Shoot the held ball, a message that moves on by itself, then the survival part.</summary>
	static MessageDisplay[] TutorialSteps(string control)
	{
		// The control name leads the first message, for example "Tilt: shoot the ball".
		var shoot = Message(control + ": shoot the ball", 0, 60);
		shoot.blockCannon = 2;
		var done = Message("Well done!", 0, 60);
		// The middle step moves on by itself after 2 seconds.
		done.auto = true;
		done.duration = 2;
		var survive = Message("Now survive!", 0, 60, Tex("survive", 200, 60));
		survive.launchSurvival = true;
		// The order is the tutorial's sequence: shoot, then well done, then survive.
		return new[] { shoot, done, survive };
	}

	static GameObject CountAchievement()
	{
		var a = Make("FirstGames", true).AddComponent<CountAchievement>();
		// Completes when the "GamesPlayed" count reaches 2.
		a.prefString = "GamesPlayed";
		a.value = 2;
		a.percent = 100;
		a.openFeintID = 1001;
		a.displayItem = new DisplayItem { text = "Played two games", image = Tex("gamesIcon", 32, 32) };
		return a.gameObject;
	}

	static GameObject TimeAchievement()
	{
		var a = Make("TenSeconds", true).AddComponent<TimeAchievement>();
		// Completes after surviving 10 seconds.
		a.TimeToWin = 10;
		a.percent = 100;
		a.openFeintID = 1002;
		a.displayItem = new DisplayItem { text = "Survived ten seconds", image = Tex("timeIcon", 32, 32) };
		return a.gameObject;
	}

	static GameObject Powerup<T>(string name) where T : Powerup_Base
	{
		var prefab = Make(name + "Powerup", true);
		// The constraint lets images be set through T, and each power-up gets one icon named after
		// it.
		prefab.AddComponent<T>().images = new[] { Tex(name + "Icon", 32, 32) };
		return prefab;
	}

	/// <summary>The power-up crate: cracks, four shards and two icons as children.</summary>
	static GameObject Crate()
	{
		// The crate falls with gravity on the Default layer.
		var crate = Body("Crate", true, "Default");
		// It floats down at a steady speed (gravity over drag), and a shot nudges it rather than throws it.
		crate.rigidbody.drag = 2;
		crate.rigidbody.mass = 50;
		var powerup = crate.AddComponent<Powerup>();
		powerup.cracks = new[] { Tex("crack0", 64, 64), Tex("crack1", 64, 64), Tex("crack2", 64, 64) };
		powerup.shardVelocity = 0.5f;
		powerup.shardRotation = 1;
		// Shard i flies in direction i: up-left, up-right, down-left, down-right.
		var directions = new[] { new Vector2(-1, 1), new Vector2(1, 1), new Vector2(-1, -1), new Vector2(1, -1) };
		powerup.shard = new Shard[4];
		for (int i = 0; i < 4; i++) powerup.shard[i] = new Shard { image = Tex("shard" + i, 32, 32), direction = directions[i] };
		// Seven textureless child quads: one Cracks, four named Shard and two icons.
		foreach (var child in new[] { "Cracks", "Shard", "Shard", "Shard", "Shard", "Icon0", "Icon1" })
			Quad(child, true, null).transform.parent = crate.transform;
		return crate;
	}

	/// <summary>A cannon with its bullet, ammo piece, base, shield, secondary weapon and turret.</summary>
	static GameObject Cannon(string name, int id, bool withTurret)
	{
		var cannon = Quad(name, true, Tex(name, 64, 64));
		cannon.layer = LayerMask.NameToLayer("Gun");
		cannon.AddComponent<SphereCollider>();
		cannon.AddComponent<AudioSource>();
		var gun = cannon.AddComponent<GunScript>();
		gun.Active = true;
		gun.id = id;
		// Cost grows by 100 per id: 0 for id 0, 100 for id 1; a turret takes its cannon's id, so
		// the same cost.
		gun.cost = 100 * id;
		gun.description = name;
		gun.scalingBoost = 1;
		gun.Bullet = Bullet("Bullet");
		gun.AmmoPiece = Quad("AmmoPiece", true, Tex("ammo", 8, 8));
		gun.Base = Quad("Base", true, Tex("base", 64, 32));
		gun.ammoMax = 20;
		gun.gunParams = new GunParameters();
		// The turret is built with withTurret false, so the recursion stops one level down; the
		// turret is otherwise a full cannon.
		if (withTurret) gun.turret = Cannon(name + "Turret", id, false);
		var secondary = cannon.AddComponent<Secondary_MultiShot>();
		secondary.Bullet = Bullet("HeavyBullet");
		secondary.centerShot = true;
		var contact = cannon.AddComponent<ContactKill>();
		// Contact kills share the gun's ammo piece prefab.
		contact.ammo = gun.AmmoPiece;
		// Only objects named Ball or Diver are killed on contact by the cannon.
		contact.ObjNames = new[] { "Ball", "Diver" };
		var shield = cannon.AddComponent<ShieldScript>();
		shield.ShieldComponent = Body("ShieldPiece", true, "Shield", false);
		// The shield piece has no gravity and its position is frozen.
		shield.ShieldComponent.rigidbody.constraints = RigidbodyConstraints.FreezePosition;
		// Two layers, radius 60 and 80, turning in opposite directions.
		shield.shields = new[] { new ShieldLayer { MaxRadius = 60, rotation = 1 }, new ShieldLayer { MaxRadius = 80, rotation = -1 } };
		return cannon;
	}

	static GameObject Bullet(string name)
	{
		var bullet = Body(name, true, "Bullets", false);
		// With Maximum, a contact takes the larger of the two bounciness values, so a bullet
		// always bounces at 1.
		bullet.collider.material = new PhysicMaterial { bounciness = 1, bounceCombine = PhysicMaterialCombine.Maximum };
		bullet.AddComponent<KillInvisible>();
		return bullet;
	}

	// ---- the small scene scripts ----

	static void BuildExtras()
	{
		Camera();
		var retry = new GameObject("Retry").AddComponent<RetryButton>();
		retry.ButtonTexture = Tex("retryButton", 150, 60);
		var toggle = new GameObject("TiltToggle");
		toggle.AddComponent<GUIText>();
		var tilt = toggle.AddComponent<ToggleTiltScript>();
		// Index 0 is the touch icon, index 1 the tilt icon.
		tilt.TiltTextures = new[] { Tex("touchIcon", 100, 50), Tex("tiltIcon", 100, 50) };
		tilt.PlayTexture = Tex("playButton", 100, 50);
		var watermark = new GameObject("Watermark").AddComponent<Watermark>();
		watermark.font = Text("WatermarkFont");
		// The watermark shows "TRIAL VERSION" using its own text object.
		watermark.watermark = Message("TRIAL VERSION", 0, -120);
	}
}
