// The engine's part for the race scene: layer names, the scene's objects with their inspector values, the prefabs,
// the garage's prefs and a room joined on the Photon stand-in. The tests build their scene through this same code.
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using com.playGenesis.VkUnityPlugin;
using ExitGames.Client.Photon.Chat;
using GooglePlayGames;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds one race scene per call and keeps handles that Program reads back. Start clears the
/// shared services, sets layers, scenes, prefabs and prefs, joins the room and then calls Build.
/// Build makes each top-level object through Root, inactive, wires every field and only then
/// switches them all on. AddRemote must follow Start, since it uses spawner and view.
/// </summary>
public class RaceScene
{
	/// <summary>
	/// Used as the PlayFab login, the Photon user id and the stored PlayFabId pref.
	/// </summary>
	public const string LocalId = "player-local";
	/// <summary>
	/// User id of the rival that AddRemote adds.
	/// </summary>
	public const string RemoteId = "player-remote";

	/// <summary>
	/// Build branches on this to pick the ModeView subclass, and Cars reads the list by it. Any
	/// value other than 0 to 6 gets the Carnage view.
	/// </summary>
	public int mode;
	/// <summary>
	/// Set in Build. Program reads its clone and gameStarted after the frames.
	/// </summary>
	public CarSpawner spawner;
	public UIObject ui;
	/// <summary>
	/// The ModeView root. AddRemote delivers PlayerReady through its PhotonView.
	/// </summary>
	public GameObject view;
	/// <summary>
	/// Set only by AddRemote, so it is null until that runs, like remoteCar.
	/// </summary>
	public PhotonPlayer remote;
	public GameObject remoteCar;
	/// <summary>
	/// Every object made by Root, in creation order. Build activates them in that order at its end.
	/// </summary>
	List<GameObject> roots = new List<GameObject>();

	/// <summary>
	/// Order matters here. The engine, Photon, PlayFab, chat, VK and Play Games state is wiped
	/// first, so a second Start in one process begins empty. Layers, scenes and prefabs are set up
	/// before anything looks them up. car picks the selected car and its skin key, and map goes
	/// only into the room properties.
	/// </summary>
	public static RaceScene Start(int mode, int map, int car = 0)
	{
		Engine.Reset();
		PhotonNetwork.Reset();
		PlayFabClientAPI.Reset();
		ChatClient.messages.Clear();
		VkApi.currentToken = null;
		VkApi.loginUserId = null;
		VkApi.photos.Clear();
		VkApi.posts.Clear();
		PlayGamesPlatform.account = null;
		// A fixed seed, so GiveToOne's Random.Range picks the same holder on every run with the
		// same players.
		Random.InitState(1);
		// Copied from slot 8, so RacingPersonal becomes layer 8, GhostPreview 9, Player 12 and
		// Block 18.
		string[] layers = { "RacingPersonal", "GhostPreview", "", "", "Player", "", "", "", "", "", "Block" };
		layers.CopyTo(LayerMask.names, 8);
		// Race is build index 2, so CarSkin.Start, which skips index 1, applies the stored skin.
		SceneManager.scenesInBuild = new List<string> { "Menu", "Garage", "Race" };
		SceneManager.LoadScene("Race");

		// Each car prefab gets its index as its id, which CarSkin turns into its prefs key.
		for (int i = 0; i < CarSpawner.carPrefabs.Length; i++) {
			CarPrefab(CarSpawner.carPrefabs[i], i);
		}
		// Registered under a Game/ path but named without the folder.
		Prefab("Game/Crown", "Crown");
		Prefab("Game/Bomb", "Bomb");
		Add<ParticleSystem>(Prefab("Game/Flame", "Flame"));
		WeaponPrefab("Minigun");
		WeaponPrefab("Rocketlauncher");
		// Block sits on layer 18 and carries a PhotonView and a box collider.
		GameObject block = Prefab("Block");
		block.layer = LayerMask.NameToLayer("Block");
		Add<PhotonView>(block);
		Add<BoxCollider>(block);

		// Prefs are written before Build so that components reading them at start find them. With
		// car 0 this writes selectedSkin0, the key CarSkin of prefab 0 reads.
		ObscuredPrefs.SetInt("selectedCar", car);
		ObscuredPrefs.SetInt("startPlace", 0);
		ObscuredPrefs.SetInt("selectedSkin" + car, 0);
		ObscuredPrefs.SetString("PlayFabId", LocalId);
		PlayFabClientAPI.Login(LocalId);
		PhotonNetwork.Connect("Driver", LocalId);
		// The local player has skin 0 and no turbo. AddRemote gives the rival skin 1.
		PhotonNetwork.player.customProperties["skin"] = 0;
		PhotonNetwork.player.customProperties["turbo"] = false;
		PhotonNetwork.JoinRoom("race", new Hashtable { { "mode", mode }, { "map", map } });

		// mode is set before Build, which branches on it.
		var scene = new RaceScene { mode = mode };
		scene.Build();
		return scene;
	}

	// A prefab: an asset off the scene, served by Resources under its path.
	static GameObject Prefab(string path, string name = null)
	{
		// Without a name the object is named after its path, as for PlayerName or Minigun.
		var go = new GameObject(name ?? path);
		Resources.Register(path, go);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// The child is parented without keeping its world position, then placed at localPosition in
	/// the parent's space. The default puts it at the parent's origin.
	/// </summary>
	static GameObject Child(GameObject parent, string name, Vector3 localPosition = default(Vector3))
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = localPosition;
		return go;
	}

	static T Child<T>(GameObject parent, string name) where T : Component { return Add<T>(Child(parent, name)); }

	/// <summary>
	/// Starts inactive and goes into roots. Build switches it on last.
	/// </summary>
	GameObject Root(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		roots.Add(go);
		return go;
	}

	static void WeaponPrefab(string name)
	{
		GameObject go = Prefab(name);
		Add<Weapon>(go).movingPart = Child(go, "barrel");
	}

	/// <summary>
	/// Builds one car prefab with physics, drivetrain, four controllers, four wheels, a body with
	/// five liveries, and every point LerpCar needs. name is the prefab path and id is its index in
	/// carPrefabs.
	/// </summary>
	static void CarPrefab(string name, int id)
	{
		GameObject car = Prefab(name);
		Add<Rigidbody>(car).mass = 1200f;
		CarSkin skin = Add<CarSkin>(car);
		Axles axles = Add<Axles>(car);
		Drivetrain drivetrain = Add<Drivetrain>(car);
		drivetrain.maxPower = 150f;
		drivetrain.maxTorque = 200f;
		drivetrain.shiftTime = 0.5f;
		Add<CarDynamics>(car);
		// Each controller gets its own button objects, because Child makes a new object on each
		// call. Four controllers give twelve button children, and the arrow controller then adds
		// two steering ones.
		foreach (CarController c in new CarController[] { Add<MobileArrowCarController>(car), Add<MobileCarController>(car), Add<WheelCarController>(car), Add<PhotonCarConroller>(car) }) {
			c.throttleButton = Child<GUITexture>(car, "throttle");
			c.brakeButton = Child<GUITexture>(car, "brake");
			c.handbrakeButton = Child<GUITexture>(car, "handbrake");
			c.throttleTime = 0.3f;
			c.brakesTime = 0.3f;
		}
		car.GetComponent<MobileArrowCarController>().steerLeftButton = Child<GUITexture>(car, "left");
		car.GetComponent<MobileArrowCarController>().steerRightButton = Child<GUITexture>(car, "right");

		// Wheels 0 and 1 go on the front axle, and 2 and 3 on the rear.
		Wheel[] wheels = new Wheel[4];
		for (int i = 0; i < 4; i++) {
			wheels[i] = Child<Wheel>(car, "wheel" + i);
			wheels[i].onGroundDown = true;
		}
		// The front wheels steer up to 23 degrees and brake harder, 1500 against 1000. Only the
		// rear axle has handbrake torque.
		axles.frontAxle = new Axle { leftWheel = wheels[0], rightWheel = wheels[1], brakeFrictionTorque = 1500f, maxSteeringAngle = 23f };
		axles.rearAxle = new Axle { leftWheel = wheels[2], rightWheel = wheels[3], brakeFrictionTorque = 1000f, handbrakeFrictionTorque = 1000f, maxSteeringAngle = 0f };

		// The body is raised 0.3, equal to defaultClearance, so ViewDefaultClearance puts it back
		// where it starts.
		GameObject body = Child(car, "body", new Vector3(0f, 0.3f, 0f));
		body.tag = "carBody";
		body.layer = LayerMask.NameToLayer("Player");
		BoxCollider bodyCollider = Add<BoxCollider>(body);
		Add<ColliderDetector>(body);
		skin.body = body.transform;
		skin.defaultClearance = 0.3f;
		// CarSkin looks up its stored skin under selectedSkin plus this string, for example
		// selectedSkin1 for prefab 1.
		skin.obscuredSelectedSkin = id.ToString();
		skin.obscuredSkinPrefix = name + "_";
		// Five liveries, so that each police livery of Menu.IsCop exists.
		skin.skins = new CarSkin.Skin[5];
		// Each livery starts hidden, and SetSkin turns on only the chosen one's objects.
		for (int i = 0; i < 5; i++) {
			GameObject look = Child(body, "skin" + i);
			look.SetActive(false);
			Plates plates = Child<Plates>(look, "plates");
			plates.plateF = Child(plates.gameObject, "plateF");
			plates.plateFReg = Child(plates.plateF, "plateFReg");
			plates.plateR = Child(plates.gameObject, "plateR");
			plates.plateRReg = Child(plates.plateR, "plateRReg");
			foreach (GameObject plate in new[] { plates.plateF, plates.plateFReg, plates.plateR, plates.plateRReg }) {
				Add<TextMesh>(plate);
			}
			skin.skins[i] = new CarSkin.Skin { objectsToEnable = new[] { look }, plates = plates };
		}

		// The LerpCar points below are offsets from the car's origin: flames mirrored at x 0.4 and
		// -0.4 at the back, cameras on the hood and bumper, and marks above the roof.
		LerpCar lerp = Add<LerpCar>(car);
		lerp.playerNameLabel = LabelPrefab();
		lerp.playerLine = LinePrefab();
		lerp.spikes = SpikesPrefab();
		lerp.flame = Child(car, "flame", new Vector3(0.4f, 0.3f, -2.2f)).transform;
		lerp.flame2 = Child(car, "flame2", new Vector3(-0.4f, 0.3f, -2.2f)).transform;
		lerp.camera = new[] { Child(car, "cameraHood", new Vector3(0f, 1.2f, 0.5f)).transform, Child(car, "cameraBumper", new Vector3(0f, 0.5f, 2.2f)).transform };
		lerp.waypoint = Child(car, "waypoint", new Vector3(0f, 3f, 0f));
		lerp.waypointBomb = Child(car, "waypointBomb", new Vector3(0f, 3f, 0f));
		// The trigger box is 1.8 by 1.5 by 4.4 and flagged as a trigger. The chase trigger keeps
		// its defaults.
		lerp.trigger = Child<BoxCollider>(car, "trigger");
		((BoxCollider)lerp.trigger).size = new Vector3(1.8f, 1.5f, 4.4f);
		lerp.trigger.isTrigger = true;
		lerp.triggerChase = Child<BoxCollider>(car, "triggerChase");
		lerp.colliders = new Collider[] { bodyCollider };
		// The crown mark starts hidden. In crown mode, CountHolder shows it each frame on the
		// holder's car only.
		lerp.myCrown = Child(car, "crown", new Vector3(0f, 2f, 0f));
		lerp.myCrown.SetActive(false);
		lerp.myBomb = Child(car, "bomb", new Vector3(0f, 1.6f, 0f));
		lerp.minigunPos = Child(car, "minigun", new Vector3(0f, 1.5f, 0.5f)).transform;
		lerp.policeFlash = Child<Animation>(car, "policeFlash");
	}

	static GameObject LabelPrefab()
	{
		GameObject label = Prefab("PlayerName");
		Add<TextMesh>(label);
		return label;
	}

	static GameObject LinePrefab()
	{
		GameObject go = Prefab("PlayerLine");
		PlayerLine line = Add<PlayerLine>(go);
		line.pivot = Child(go, "pivot");
		line.wanted = Child(go, "wanted");
		line.line = Child<SpriteRenderer>(line.pivot, "line").transform;
		return go;
	}

	static GameObject SpikesPrefab()
	{
		GameObject go = Prefab("Spikes");
		Add<Spikes>(go);
		Add<BoxCollider>(go).isTrigger = true;
		return go;
	}

	/// <summary>
	/// Creates every root in a fixed order. The camera comes first because BuildQuality reads its
	/// MotionBlur. All roots are activated together at the end, after every field is set.
	/// </summary>
	void Build()
	{
		GameObject cam = Root("Main Camera");
		cam.tag = "MainCamera";
		Add<Camera>(cam);
		CarCameras cameras = Add<CarCameras>(cam);
		// The starting distance of 6 lies inside the 5 to 12 range.
		cameras.distance = 6f;
		cameras.distanceMin = 5f;
		cameras.distanceMax = 12f;
		Add<MotionBlur>(cam);
		Add<CameraEffect>(cam);
		Add<Skidmarks>(Root("Skidmarks"));

		GameObject spawn = Root("CarSpawner");
		spawner = Add<CarSpawner>(spawn);
		Add<PhotonChat>(spawn);
		spawner.fallBelow = -50f;
		// Six start points 4 apart along x, so start1 is at (4, 0.5, 0), which AddRemote uses. Six
		// arena points sit 6 apart at z 40.
		spawner.respawnPosition = new GameObject[6];
		spawner.respawnPositionArena = new GameObject[6];
		for (int i = 0; i < 6; i++) {
			spawner.respawnPosition[i] = Child(spawn, "start" + i, new Vector3(i * 4f, 0.5f, 0f));
			spawner.respawnPositionArena[i] = Child(spawn, "arena" + i, new Vector3(i * 6f, 0.5f, 40f));
		}

		BuildUI();
		BuildModeView();
		BuildQuality(cam);
		Add<SpeedhackDetector>(Root("SpeedhackDetector"));
		Add<SocialLogin>(Root("SocialLogin"));
		BuildSanta();
		GameObject timer = Root("Timer");
		Timer t = Add<Timer>(timer);
		t.myLabel = Child<UILabel>(timer, "label");
		t.Menu = Child(timer, "menu");
		t.point = Child(timer, "point");

		foreach (GameObject root in roots) {
			root.SetActive(true);
		}
	}

	/// <summary>
	/// The HUD sits under one root. friendAdd, claimAdd, exitMenu with its noMoney label, and
	/// newScreenshot all start hidden.
	/// </summary>
	void BuildUI()
	{
		GameObject hud = Root("UI Root");
		ui = Add<UIObject>(hud);
		ui.speedLabel = Child<UILabel>(hud, "speed");
		PlayerSpikesBlock items = Child<PlayerSpikesBlock>(hud, "spikesBlock");
		items.button = Child(items.gameObject, "button");
		Add<UIButton>(items.button);
		items.spriteBlock = Child(items.button, "block");
		items.spriteSpikes = Child(items.button, "spikes");
		items.background = Child<UISprite>(items.gameObject, "background");
		items.blockCount = Child<UILabel>(items.gameObject, "count");
		ui.playerSpikesBlock = items;
		DriftUI drift = Child<DriftUI>(hud, "drift");
		drift.coefLabel = Child<UILabel>(drift.gameObject, "coef");
		drift.scoreLabel = Child<UILabel>(drift.gameObject, "score");
		drift.comboReady = Child(drift.gameObject, "comboReady");
		drift.scoreAnimation = Child<Animation>(drift.gameObject, "scoreAnimation");
		ui.driftUI = drift;
		PointsMenu points = Child<PointsMenu>(hud, "pointsMenu");
		points.shotBtm = Child(points.gameObject, "shot");
		points.menuAnimation = Child<Animation>(points.gameObject, "animation");
		points.tcsBtn = Child(points.gameObject, "tcs");
		Add<UIButton>(points.tcsBtn);
		Add<UISprite>(points.tcsBtn);
		ui.pointsMenu = points;
		ui.friendAdd = Child(hud, "friendAdd");
		ui.friendAdd.SetActive(false);
		Add<PlayerName>(ui.friendAdd);
		ui.friendAddName = Child<UILabel>(ui.friendAdd, "name");
		ui.friendAddButton = Child<UIButton>(ui.friendAdd, "add");
		ui.openClaimButton = Child<UIButton>(ui.friendAdd, "claim");
		ui.banUserButton = Child<UIButton>(ui.friendAdd, "ban");
		ui.claimAdd = Child(hud, "claimAdd");
		ui.claimAdd.SetActive(false);
		ui.claimAddButton = Child<UIButton>(ui.claimAdd, "send");
		ui.chatPanel = Child(hud, "chat");
		ui.controller = Child(hud, "controller");
		ui.exitMenu = Child(hud, "exitMenu");
		ui.exitMenu.SetActive(false);
		ui.noMoneyLabel = Child(ui.exitMenu, "noMoney");
		ui.noMoneyLabel.SetActive(false);
		ui.newScreenshot = Child(hud, "newScreenshot");
		ui.newScreenshot.SetActive(false);
		ui.screenshotTexture = Child<UITexture>(ui.newScreenshot, "preview");
		ui.uiCam = Child<Camera>(hud, "uiCamera");
		ui.setTouchThrottle = new Texture2D(64, 64);
		ui.setTouchBrake = new Texture2D(64, 64);
		ui.setTouchHandbrake = new Texture2D(64, 64);
		ui.setTouchLeft = new Texture2D(64, 64);
		ui.setTouchRight = new Texture2D(64, 64);
		ui.setAxThrottle = new Texture2D(64, 64);
		ui.setAxBrake = new Texture2D(64, 64);
		ui.setAxHandbrake = new Texture2D(64, 64);
		ui.setWheelThrottle = new Texture2D(64, 64);
		ui.setWheelBrake = new Texture2D(64, 64);
		ui.setWheelHandbrake = new Texture2D(64, 64);
		ui.setWheelWheel = Child<GUITexture>(hud, "wheel");
	}

	/// <summary>
	/// Mode 0 or 1 gets the arcade view with a path, 2 crown, 3 bomb, 4 or 5 freeplay, 6 ball, and
	/// any other value carnage. Cars follows the same mapping.
	/// </summary>
	void BuildModeView()
	{
		view = Root("ModeView");
		Add<PhotonView>(view);
		if (mode == 0 || mode == 1) {
			GameObject path = Child(view, "path");
			// Four path points straight ahead at z 100, 200, 300 and 400.
			for (int i = 0; i < 4; i++) {
				Child(path, "point" + i, new Vector3(0f, 0f, 100f * (i + 1)));
			}
			Add<GameArcadeManager>(view).pathGroup = path.transform;
		} else if (mode == 2) {
			Add<CrownView>(view);
		} else if (mode == 3) {
			Add<BombView>(view);
		} else if (mode == 4 || mode == 5) {
			Add<FreeplayView>(view);
		} else if (mode == 6) {
			Add<BallView>(view);
		} else {
			CarnageView carnage = Add<CarnageView>(view);
			// Carnage's effect prefabs are registered like the others, each with a ParticleSystem.
			carnage.carOnFireParticle = Prefab("CarOnFire");
			Add<ParticleSystem>(carnage.carOnFireParticle);
			carnage.bulletSparks = Prefab("BulletSparks");
			Add<ParticleSystem>(carnage.bulletSparks);
			carnage.minigunHitSound = new AudioClip("minigunHit", 0.4f);
		}
	}

	/// <summary>
	/// Three quality tiers, each with one material entry and one prop group. Every prop group
	/// starts off.
	/// </summary>
	void BuildQuality(GameObject cam)
	{
		GameObject go = Root("QualityControl");
		QualityControl quality = Add<QualityControl>(go);
		quality.light = new[] { Child(go, "sun"), Child(go, "fill") };
		quality.colorLow = 200;
		quality.colorGood = 160;
		quality.colorHigh = 128;
		quality.low = new[] { new QualityControl.Mats { material = new Material(Shader.Find("Standard")), shader = "Mobile/Diffuse" } };
		quality.good = new[] { new QualityControl.Mats { material = new Material(Shader.Find("Standard")), shader = "Standard", textureDiffuse = new Texture2D(256, 256) } };
		quality.high = new[] { new QualityControl.Mats { material = new Material(Shader.Find("Standard")), shader = "Standard", textureDiffuse = new Texture2D(512, 512), textureMetallic = new Texture2D(512, 512) } };
		quality.lowGO = new[] { Child(go, "lowProps") };
		quality.goodGO = new[] { Child(go, "goodProps") };
		quality.highGO = new[] { Child(go, "highProps") };
		foreach (GameObject props in new[] { quality.lowGO[0], quality.goodGO[0], quality.highGO[0] }) {
			props.SetActive(false);
		}
		quality.blur = cam.GetComponent<MotionBlur>();
	}

	/// <summary>
	/// The santa object starts hidden, with a trigger whose SantaCollider points back to the view.
	/// Three spawn points sit at x 0, 20 and 40, at z 60.
	/// </summary>
	void BuildSanta()
	{
		GameObject go = Root("Santa");
		Add<PhotonView>(go);
		SantaView santa = Add<SantaView>(go);
		santa.santa = Child(go, "santa");
		santa.santa.SetActive(false);
		Add<BoxCollider>(santa.santa).isTrigger = true;
		Add<SantaCollider>(santa.santa).santaView = santa;
		santa.animation = Child<Animation>(go, "animation");
		santa.spawnGroup = Child(go, "spawns").transform;
		for (int i = 0; i < 3; i++) {
			Child(santa.spawnGroup.gameObject, "spawn" + i, new Vector3(20f * i, 0f, 60f));
		}
		santa.santaDropSound = new AudioClip("santaDrop", 2f);
		santa.santaCatchSound = new AudioClip("santaCatch", 1f);
		santa.sound = Add<AudioSource>(go);
	}

	// A second player joins with a car of its own, and its client tells the mode view that it is ready.
	public void AddRemote(Hashtable properties = null)
	{
		remote = PhotonNetwork.AddRemotePlayer("Rival", RemoteId);
		remote.customProperties["skin"] = 1;
		remote.customProperties["turbo"] = false;
		// Extra properties are copied after skin and turbo, so they override those two.
		foreach (DictionaryEntry e in properties ?? new Hashtable()) {
			remote.customProperties[e.Key] = e.Value;
		}
		Transform place = spawner.respawnPosition[1].transform;
		// The car is made from car prefab 1, owned by the rival, at start1, (4, 0.5, 0).
		remoteCar = PhotonNetwork.InstantiateAs(remote, CarSpawner.carPrefabs[1], place.position, place.rotation);
		// PlayerReady then counts the rival as ready. The round starts only once every player in
		// the room is on that list.
		view.GetComponent<PhotonView>().DeliverRPC(remote, "PlayerReady", remote.ID);
	}

	/// <summary>
	/// Returns the listCars of the view that BuildModeView added, using the same mode mapping.
	/// </summary>
	public List<LerpCar> Cars()
	{
		switch (mode) {
		case 0: case 1: return GameArcadeManager.instance.listCars;
		case 2: return CrownView.instance.listCars;
		case 3: return BombView.instance.listCars;
		case 4: case 5: return FreeplayView.instance.listCars;
		case 6: return BallView.instance.listCars;
		default: return CarnageView.instance.listCars;
		}
	}
}
