/*
 * Scenario tests that start a full race scene through RaceScene.Start, let CarSpawner spawn the
 * player car, then drive it by setting velocity, rotation and position and stepping Engine time.
 * Go stores the scene, spawner, car and rigidbody in fields that every test and helper reads, so
 * Go must come first, and calling it again replaces them. Garage prefs go in through a callback
 * that runs after Start but before the first simulated frames, which lets the spawn read them.
 * Results are checked through UI widgets, ObscuredPrefs, the Photon RPC log, registered PlayFab
 * cloud-script callbacks and other recorded service calls.
 */
using System;
using System.Text.Json;
using AppodealAds.Unity.Api;
using CodeStage.AntiCheat.ObscuredTypes;
using com.playGenesis.VkUnityPlugin;
using ExitGames.Client.Photon.Chat;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The race scene, run through CarSpawner in the scene the example builds.
public class RaceSceneTests
{
	/// <summary>
	/// Set by Go. xUnit builds a new instance for each test, so these fields carry no state between
	/// tests.
	/// </summary>
	RaceScene s;
	CarSpawner sp;
	GameObject car;
	Rigidbody rb;

	/// <summary>
	/// The argument order differs from RaceScene.Start, which takes (mode, map, carId). The 0.04 s
	/// run lets the spawner create the clone before the fields read it.
	/// </summary>
	void Go(int mode, int carId = 0, int map = 1, Action garage = null)
	{
		s = RaceScene.Start(mode, map, carId);
		garage?.Invoke();
		Engine.Run(0.04f);
		sp = s.spawner;
		car = sp.clone;
		rb = car.GetComponent<Rigidbody>();
	}

	/// <summary>
	/// Adds a remote player and runs one frame, so its car exists before the test targets it.
	/// </summary>
	void Rival()
	{
		s.AddRemote();
		Engine.Frame();
	}

	static void P(string key, int value) { ObscuredPrefs.SetInt(key, value); }
	static string L(string key) { return Localization.Get(key); }
	static PlayerName Name(string name, string id)
	{
		PlayerName n = new GameObject(name).AddComponent<PlayerName>();
		n.playerName = name;
		n.playerID = id;
		return n;
	}
	/// <summary>
	/// A PlayerName with the id RaceScene uses for the remote player, used as the dialog target.
	/// </summary>
	PlayerName Remote() { return Name("Rival", RaceScene.RemoteId); }
	/// <summary>
	/// True only if a KickBan RPC went from the scene view to the remote player.
	/// </summary>
	bool Kicked() { return PhotonNetwork.rpcLog.Exists(c => c.method == "KickBan" && c.target == s.remote && c.view.gameObject == s.view); }
	PlayerSpikesBlock Items { get { return s.ui.playerSpikesBlock; } }
	void Tilt(float roll) { car.transform.rotation = Quaternion.Euler(0f, 0f, roll); }
	/// <summary>
	/// Aims the velocity at the given yaw away from the car's forward at 50, which gives a slip
	/// angle for the drift code, then runs the given time.
	/// </summary>
	void Drift(float angle, float seconds)
	{
		rb.velocity = Quaternion.Euler(0f, angle, 0f) * car.transform.forward * 50f;
		Engine.Run(seconds);
	}

	/// <summary>
	/// With blockmax, spikescd and blockcd prefs all at 3, the items panel is expected to read 3
	/// blocks, a spikes cooldown of 84 and a block cooldown of 126. The spawn also wires the camera
	/// target, the skidmarks and the touch and wheel controls to the scene UI, and leaves exactly
	/// one car.
	/// </summary>
	[Fact]
	public void J1_Spawn()
	{
		Go(1, garage: () => { P("VAZ_2106_0blockmax", 3); P("VAZ_2106_0spikescd", 3); P("VAZ_2106_0blockcd", 3); });
		Engine.Run(1f);
		Assert.Equal(sp.respawnPosition[0].transform.position, car.transform.position);
		Assert.Same(car.transform, CarCameras.instance.target);
		Assert.Same(Skidmarks.instance, car.GetComponent<CarDynamics>().skidmarks);
		Assert.Same(s.ui.setTouchRight, car.GetComponent<MobileArrowCarController>().steerRightButton.texture);
		Assert.Same(s.ui.setWheelWheel, car.GetComponent<WheelCarController>().wheelButton);
		Assert.Equal((3, 84f, 126f), ((int)Items.blocksCount, (float)Items.spikesCooldown, (float)Items.blockCooldown));
		Assert.True(car.GetComponent<MobileCarController>().TCS && car.GetComponent<WheelCarController>().ESP);
		Assert.Single(s.Cars());
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// The spawn point depends on mode and startPlace: mode 2 uses arena0, mode 4 with place 9 uses
	/// a point starting with "start", and mode 6 with place 3 uses start3 and puts the player on
	/// team 2.
	/// </summary>
	[Theory]
	[InlineData(2, 0, "arena0", 0)]
	[InlineData(4, 9, "start", 0)]
	[InlineData(6, 3, "start3", 2)]
	public void Spawn_PlaceByMode(int mode, int place, string point, int team)
	{
		Go(mode, garage: () => P("startPlace", place));
		string at = "";
		foreach (Transform t in sp.transform) if (t.position == car.transform.position) at = t.name;
		Assert.StartsWith(point, at);
		Assert.Equal(team, (int)PhotonNetwork.player.GetTeam());
	}

	/// <summary>
	/// At 36 along forward the label shows 90, and the chase distance is 6+36/14. The camera sits
	/// behind and above the car and looks at it. In reverse, the camera only turns to 180 once
	/// backward speed passes somewhere between 4 and 6.
	/// </summary>
	[Fact]
	public void J2_SpeedAndChaseCamera()
	{
		Go(5);
		rb.velocity = car.transform.forward * 36f;
		Engine.Frame();
		Assert.Equal("90 " + L("GameSpeed"), s.ui.speedLabel.text);
		Assert.Equal(6f + 36f / 14f, CarCameras.instance.distance, 3);
		Transform cam = CarCameras.instance.transform;
		Vector3 back = car.transform.position - cam.position;
		Assert.Equal(CarCameras.instance.distance, Vector3.Dot(back, car.transform.forward), 3);
		Assert.True(back.y < 0f && Vector3.Angle(cam.forward, back) < 0.1f);
		Assert.True(sp.speeding);
		car.GetComponent<WheelCarController>().reverse = true;
		rb.velocity = car.transform.forward * -4f;
		Engine.Frame();
		Assert.Equal(0f, CarCameras.instance.yawAngle);
		rb.velocity = car.transform.forward * -6f;
		Engine.Frame();
		Assert.Equal(180f, CarCameras.instance.yawAngle);
		Assert.False(sp.speeding);
	}

	/// <summary>
	/// A car rolled 90 degrees while standing still stays as it is for 3.9 s and is reset by 4.1 s
	/// to its last spot plus 0.1 up, with the roll cleared. Falling to y -60 with no wheel on the
	/// ground resets it once more, another 0.1 up. A NaN velocity replaces the Rigidbody with a new
	/// one of mass 1200. Restart puts the car back at the first respawn point, with idle rpm,
	/// neutral gear and the start flag cleared.
	/// </summary>
	[Fact]
	public void J3_Recovery()
	{
		Go(0);
		rb.velocity = car.transform.forward * 10f;
		Engine.Run(1f);
		rb.velocity = Vector3.zero;
		Engine.Frame();
		Vector3 up = new Vector3(0f, 0.1f, 0f), spot = car.transform.position + up;
		Tilt(90f);
		Engine.Run(3.9f);
		Assert.Equal(90f, car.transform.eulerAngles.z, 3);
		Engine.Run(0.2f);
		Assert.Equal(spot, car.transform.position);
		Assert.Equal(Quaternion.identity, car.transform.rotation);

		foreach (Wheel w in car.GetComponentsInChildren<Wheel>()) w.onGroundDown = false;
		car.transform.position = new Vector3(0f, -60f, 0f);
		Engine.Frame();
		Assert.Equal(spot + up, car.transform.position);

		rb.velocity = new Vector3(float.NaN, 0f, 0f);
		Engine.Run(0.04f);
		Assert.False(rb);
		Assert.Equal(1200f, car.GetComponent<Rigidbody>().mass);

		sp.Restart();
		Assert.Equal(sp.respawnPosition[0].transform.position + up, car.transform.position);
		Assert.Equal((1000f, 0, false), (car.GetComponent<Drivetrain>().rpm, car.GetComponent<Drivetrain>().gear, car.GetComponent<MobileCarController>().gameStarted));
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// The recovery timer gains a full second per second at a 70-degree roll. It gains less when
	/// the car moves or leans less: 2/3 at speed 5, 1/3 at 40 degrees, 1/6 at 27. It also gains a
	/// full second with no wheels down. At 15 degrees an earlier value of 2 is kept, and at 5
	/// degrees it is cleared to 0.
	/// </summary>
	[Theory]
	[InlineData(70f, 0f, true, 0f, 1f)]
	[InlineData(70f, 5f, true, 0f, 0.667f)]
	[InlineData(40f, 0f, true, 0f, 0.333f)]
	[InlineData(27f, 0f, true, 0f, 0.167f)]
	[InlineData(0f, 0f, false, 0f, 1f)]
	[InlineData(15f, 0f, true, 2f, 2f)]
	[InlineData(5f, 0f, true, 2f, 0f)]
	public void Recovery_TimerBands(float roll, float speed, bool wheelsDown, float before, float after)
	{
		Go(0);
		Tilt(roll);
		rb.velocity = car.transform.forward * speed;
		foreach (Wheel w in car.GetComponentsInChildren<Wheel>()) w.onGroundDown = wheelsDown;
		sp.time = before;
		Engine.Run(1f);
		Assert.Equal(after, sp.time, 2);
	}

	/// <summary>
	/// Map 6 in mode 0 waits past 4.1 s before resetting but has reset by 8.1 s. Mode 2 never
	/// resets a rolled car. Dropping below fallBelow in either case moves the car to resetPosition
	/// plus 0.1.
	/// </summary>
	[Theory]
	[InlineData(0, 6)]
	[InlineData(2, 1)]
	public void Recovery_LongerOnMap6_NeverForCrownHolder(int mode, int map)
	{
		Go(mode, map: map);
		Tilt(90f);
		Engine.Run(4.1f);
		Assert.Equal(90f, car.transform.eulerAngles.z, 3);
		Engine.Run(4f);
		Assert.Equal(mode == 2, car.transform.eulerAngles.z > 1f);
		car.transform.position = new Vector3(0f, sp.fallBelow - 1f, 0f);
		Engine.Frame();
		Assert.Equal(sp.resetPosition + new Vector3(0f, 0.1f, 0f), car.transform.position);
	}

	/// <summary>
	/// Two one-second drifts to opposite sides give coefficient x2 and 180 points, with the combo
	/// ready. A sharp 120-degree slip banks the 180. A later 0.2 s drift adds 12, but only after
	/// the car has driven straight for between 2.9 and 3.1 s.
	/// </summary>
	[Fact]
	public void J4_DriftScoring()
	{
		Go(1);
		Drift(60f, 1f);
		Drift(-60f, 1f);
		Assert.Equal(("x2", "180"), (s.ui.driftUI.coefLabel.text, s.ui.driftUI.scoreLabel.text));
		Assert.True(s.ui.driftUI.comboReady.activeSelf);
		Drift(120f, 0.02f);
		Assert.Equal(180, PhotonNetwork.player.GetScore());
		Assert.False(s.ui.driftUI.comboReady.activeSelf);
		Drift(60f, 0.2f);
		Drift(0f, 2.9f);
		Assert.Equal(180, PhotonNetwork.player.GetScore());
		Engine.Run(0.2f);
		Assert.Equal(192, PhotonNetwork.player.GetScore());
	}

	/// <summary>
	/// Switching sides after just 0.2 s of drifting ends the combo and banks 12 points. Six
	/// one-second alternating drifts then raise the coefficient to its x5 cap with 1200 shown.
	/// </summary>
	[Fact]
	public void Drift_SideSwitchNeedsFiftyTimesCoef_CoefCapsAtFive()
	{
		Go(1);
		Drift(60f, 0.2f);
		Drift(-60f, 0.02f);
		Assert.Equal(12, PhotonNetwork.player.GetScore());
		for (int i = 0; i < 6; i++) Drift(i % 2 == 0 ? -60f : 60f, 1f);
		Assert.Equal(("x5", "1200"), (s.ui.driftUI.coefLabel.text, s.ui.driftUI.scoreLabel.text));
	}

	/// <summary>
	/// Moving cop: the first throw drops spikes and sends one AddSpikes RPC, while the second is
	/// refused at count 0 with a 12 s wait. The spikes last between 4.9 and 5.1 s, and one charge
	/// is back by 12.1 s. Standing still: blocks are placed instead with a 180 wait, and a throw at
	/// the same spot or 0.6 ahead is refused. Second part: spikes from a remote car puncture the
	/// local rear-left wheel on contact and are removed. The puncture clears between 9.9 and 10.1 s
	/// with puncturecd 5.
	/// </summary>
	[Fact]
	public void J5_PoliceItems()
	{
		Go(5, 4, garage: () => { P("selectedSkin4", 3); P("VAZ_2114_3blockmax", 2); P("VAZ_2114_3spikescd", 9); });
		Assert.True(car.GetComponent<LerpCar>().isCop);
		rb.velocity = car.transform.forward * 10f;
		Engine.Frame();
		Assert.True(Items.spriteSpikes.activeSelf);
		sp.ThrowSpikes();
		sp.ThrowSpikes();
		Spikes spikes = UnityEngine.Object.FindObjectOfType<Spikes>();
		Assert.Equal((0, 12f), ((int)Items.spikesCount, (float)Items.timeWaitSpikes));
		Assert.Single(PhotonNetwork.rpcLog.FindAll(c => c.method == "AddSpikes"));
		Engine.Run(4.9f);
		Assert.True(spikes);
		Engine.Run(0.2f);
		Assert.False(spikes);
		Engine.Run(7f);
		Assert.Equal(1, (int)Items.spikesCount);

		rb.velocity = Vector3.zero;
		Engine.Frame();
		Assert.True(Items.spriteBlock.activeSelf);
		sp.ThrowSpikes();
		sp.ThrowSpikes();
		Assert.Equal(("1", 180f), (Items.blockCount.text, (float)Items.timeWaitBlock));
		// A spot that the first block covers in part is refused; a free one is not.
		car.transform.position += car.transform.forward * 0.6f;
		sp.ThrowSpikes();
		Assert.Equal(1, (int)Items.blocksCount);
		car.transform.position += car.transform.forward;
		sp.ThrowSpikes();
		Assert.Equal(0, (int)Items.blocksCount);

		Go(5, garage: () => P("VAZ_2106_0puncturecd", 5));
		Rival();
		s.remoteCar.GetComponent<PhotonView>().DeliverRPC(s.remote, "AddSpikes");
		UnityEngine.Object.FindObjectOfType<Spikes>().SendMessage("OnTriggerEnter", car.GetComponent<LerpCar>().colliders[0]);
		Wheel rear = car.GetComponent<Axles>().rearAxle.leftWheel;
		Assert.True(rear.tirePuncture);
		Assert.Null(UnityEngine.Object.FindObjectOfType<Spikes>());
		Engine.Run(9.9f);
		Assert.True(rear.tirePuncture);
		Engine.Run(0.2f);
		Assert.False(rear.tirePuncture);
	}

	/// <summary>
	/// The car moves 10 to the side after each block so no spot is refused. Three blocks give a
	/// wait of 54, and the charges come back one at a time every 18 s, the first one between 17.9
	/// and 18.1 s.
	/// </summary>
	[Fact]
	public void Blocks_RefillOneStepPerCooldown()
	{
		Go(5, 4, garage: () => { P("selectedSkin4", 3); P("VAZ_2114_3blockmax", 3); P("VAZ_2114_3blockcd", 9); });
		for (int i = 0; i < 3; i++) {
			sp.ThrowSpikes();
			car.transform.position += Vector3.right * 10f;
		}
		Assert.Equal((0, 54f), ((int)Items.blocksCount, (float)Items.timeWaitBlock));
		Engine.Run(17.9f);
		Assert.Equal(0, (int)Items.blocksCount);
		foreach (int count in new[] { 1, 2, 3 }) {
			Engine.Run(count == 1 ? 0.2f : 18f);
			Assert.Equal(count, (int)Items.blocksCount);
		}
	}

	/// <summary>
	/// ChangeCamera first parents the camera to the car's first view and turns CarCameras off.
	/// After ChangeCamera2(3) picks TouchPinch and shows the shot button, the next change goes back
	/// to SmoothLookAt under the spawner. In mode 6 the same steps end on LookAtBall.
	/// FinishFootball moves the car to the first arena point and hands the camera to the goal
	/// transform.
	/// </summary>
	[Fact]
	public void J6_CameraViews()
	{
		Go(0);
		sp.ChangeCamera();
		Assert.Same(car.GetComponent<LerpCar>().camera[0], CarCameras.instance.transform.parent);
		Assert.False(CarCameras.instance.enabled);
		sp.ChangeCamera2(3);
		Assert.Equal(CarCameras.Cameras.TouchPinch, CarCameras.instance.mycamera);
		Assert.True(s.ui.pointsMenu.shotBtm.activeSelf);
		sp.ChangeCamera();
		Assert.Equal(CarCameras.Cameras.SmoothLookAt, CarCameras.instance.mycamera);
		Assert.Same(sp.transform, CarCameras.instance.transform.parent);

		Go(6);
		sp.ChangeCamera2(3);
		sp.ChangeCamera();
		Assert.Equal(CarCameras.Cameras.LookAtBall, CarCameras.instance.mycamera);
		Transform goal = new GameObject("goalCamera").transform;
		sp.FinishFootball(goal);
		Assert.Equal(sp.respawnPositionArena[0].transform.position + new Vector3(0f, 0.1f, 0f), car.transform.position);
		Assert.Same(goal, CarCameras.instance.transform.parent);
		Assert.False(CarCameras.instance.enabled);
	}

	/// <summary>
	/// The dialog won't open for the local player's own id. With 99 wins, claim, ban and chat are
	/// all off; 100 wins plus moderator turns claim and ban on. Friend add, claim and ban go
	/// through their buttons' onClick, and the ban ends with a chat line and a KickBan.
	/// </summary>
	[Fact]
	public void J7_PlayerDialog()
	{
		Go(4);
		Rival();
		PlayerName rival = Remote();
		sp.OpenFriendAdd(Name("Driver", RaceScene.LocalId));
		Assert.False(s.ui.friendAdd.activeSelf);
		P("totalwins", 99);
		sp.OpenFriendAdd(rival);
		Assert.Equal(L("FriendAddName") + "Rival?", s.ui.friendAddName.text);
		Assert.False(s.ui.openClaimButton.isEnabled || s.ui.banUserButton.gameObject.activeSelf || s.ui.chatPanel.activeSelf);
		P("totalwins", 100);
		ObscuredPrefs.SetBool("isModerator", true);
		sp.OpenFriendAdd(rival);
		Assert.True(s.ui.openClaimButton.isEnabled && s.ui.banUserButton.gameObject.activeSelf);

		EventDelegate.Execute(s.ui.friendAddButton.onClick);
		Assert.Contains(RaceScene.RemoteId, PlayFabClientAPI.friends[RaceScene.LocalId]);
		Assert.True(s.ui.chatPanel.activeSelf);

		PlayFabClientAPI.RegisterCloudScript("Claim", p => new { claim = p.ToString().Contains(RaceScene.RemoteId) });
		sp.OpenFriendAdd(rival);
		sp.OpenClaimMenu();
		Assert.True(s.ui.claimAdd.activeSelf && !s.ui.friendAdd.activeSelf);
		EventDelegate.Execute(s.ui.claimAddButton.onClick);
		Assert.Equal(L("ClaimSent"), s.ui.friendAddName.text);
		Assert.True(s.ui.friendAdd.activeSelf && !s.ui.claimAdd.activeSelf);

		PlayFabClientAPI.RegisterCloudScript("BanPlayer", p => new { ban = p.ToString().Contains(RaceScene.RemoteId) });
		EventDelegate.Execute(s.ui.banUserButton.onClick);
		Assert.Equal(new object[] { "Rival is now my friend", "Rival was banned" }, ChatClient.messages["race"]);
		Assert.True(Kicked());
	}

	/// <summary>
	/// Each Claim answer key picks the dialog text: ban also kicks the player, claim true or false
	/// picks sent or not sent, and an empty answer leaves the question text as it was.
	/// </summary>
	[Theory]
	[InlineData("{\"ban\":true}", "ClaimBan", true)]
	[InlineData("{\"claim\":true}", "ClaimSent", false)]
	[InlineData("{\"claim\":false}", "ClaimNotSent", false)]
	[InlineData("{}", null, false)]
	public void Claim_AnswerKeys(string answer, string text, bool kicked)
	{
		Go(7);
		Rival();
		PlayFabClientAPI.RegisterCloudScript("Claim", p => JsonDocument.Parse(answer).RootElement);
		sp.OpenFriendAdd(Remote());
		sp.ClaimPlayer(Remote());
		Assert.Equal(text == null ? L("FriendAddName") + "Rival?" : L(text), s.ui.friendAddName.text);
		Assert.Equal(kicked, Kicked());
	}

	/// <summary>
	/// A 1920x1080 shot is shown 540 wide at 540*1080/1920=303.75, stored as 303. The gallery
	/// refresh call is recorded. PostVK uploads the shot as JPG, attaches photo7_1 for user 7 and
	/// hides the preview.
	/// </summary>
	[Fact]
	public void J8_ScreenshotToVK()
	{
		Go(0);
		Texture2D shot = new Texture2D(1920, 1080);
		sp.NewScreenshot(shot);
		Assert.Equal((540, 303), (s.ui.screenshotTexture.width, s.ui.screenshotTexture.height));
		Assert.Same(shot, s.ui.screenshotTexture.mainTexture);
		Assert.True(s.ui.newScreenshot.activeSelf);
		Assert.Contains(AndroidJavaObject.calls, c => c.StartsWith("com.example.refresgallery.RefreshFromUnity.RefreshGallery(com.unity3d.player.UnityPlayer.currentActivity, /mnt/sdcard/Pictures/"));
		VkApi.loginUserId = "7";
		sp.PostVK();
		Engine.Frame();
		Assert.Equal(shot.EncodeToJPG(), VkApi.photos[0]);
		Assert.Equal("photo7_1", VkApi.posts[0].attachments);
		Assert.False(s.ui.newScreenshot.activeSelf);
	}

	/// <summary>
	/// Five seconds at 50 are expected to report a distance of 12 to StatUpdate and add it to the
	/// total and monthly prefs. The exit also counts exitmode3 up to 1, logs bomb_exit, leaves the
	/// room and uses up the cached interstitial. The Garage scene loads one frame later.
	/// </summary>
	[Fact]
	public void J9_Exit()
	{
		Go(3);
		object sent = null;
		PlayFabClientAPI.RegisterCloudScript("StatUpdate", p => sent = p);
		rb.velocity = car.transform.forward * 50f;
		Engine.Run(5f);
		sp.AskForExit();
		Assert.True(s.ui.exitMenu.activeSelf && s.ui.noMoneyLabel.activeSelf && !s.ui.controller.activeSelf);
		sp.DontExit();
		Assert.True(!s.ui.exitMenu.activeSelf && s.ui.controller.activeSelf);

		ObscuredPrefs.SetFloat("interstitialChance", 1f);
		Appodeal.cache(Appodeal.INTERSTITIAL);
		sp.ExitGame();
		Assert.Equal("{ statname = distance, eventname = distance, distamount = 12 }", sent.ToString());
		Assert.Equal((12, 12, 1), (ObscuredPrefs.GetInt("totaldistance"), ObscuredPrefs.GetInt("monthdistance"), ObscuredPrefs.GetInt("exitmode3")));
		Assert.Equal("bomb_exit", PlayFabClientAPI.events[0].EventName);
		Assert.False(PhotonNetwork.inRoom || Appodeal.isLoaded(Appodeal.INTERSTITIAL));
		Assert.Equal("Race", SceneManager.GetActiveScene().name);
		Engine.Frame();
		Assert.Equal("Garage", SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// With exitmode3 already at 2, this exit is expected to set a 90 s cooldown, 30 s for each
	/// exit, and a counter reset one day ahead. Here the Garage scene is active without an extra
	/// frame.
	/// </summary>
	[Fact]
	public void BombExit_CooldownThirtySecondsPerExit()
	{
		Go(3);
		P("exitmode3", 2);
		sp.ExitGame();
		Assert.Equal(90, (DateTime.FromBinary(ObscuredPrefs.GetLong("cooldownmode3")) - DateTime.Now).TotalSeconds, 0);
		Assert.Equal(1, (DateTime.FromBinary(ObscuredPrefs.GetLong("resetmode3")) - DateTime.Now).TotalDays, 0);
		Assert.Equal("Garage", SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Each pass flips TCS and ESP on all three controllers, the TCS button sprite, the siren and
	/// the points menu with its animation clip. The first pass turns them on and the second turns
	/// them off.
	/// </summary>
	[Fact]
	public void J10_HudSwitches()
	{
		Go(0);
		foreach (bool on in new[] { true, false }) {
			sp.SwitchTCS();
			sp.SwitchPoliceSiren();
			sp.SwitchPointsMenu();
			Assert.True(car.GetComponent<MobileArrowCarController>().TCS == on && car.GetComponent<MobileCarController>().ESP == on && car.GetComponent<WheelCarController>().TCS == on);
			Assert.Equal(on ? "TCSOn" : "TCSOff", s.ui.pointsMenu.tcsBtn.GetComponent<UISprite>().spriteName);
			Assert.Equal(on, car.GetComponent<LerpCar>().policeSirenOn);
			Assert.Equal((on, on ? "menuOpen" : "menuClose"), (s.ui.pointsMenu.isOn, s.ui.pointsMenu.menuAnimation.clip));
		}
	}

	/// <summary>
	/// Adding the same friend twice shows the already-friends text and keeps the connection. A
	/// ServiceUnavailable error from BanPlayer disconnects both Photon and chat.
	/// </summary>
	[Fact]
	public void J11_BackEndErrors()
	{
		Go(4);
		Rival();
		sp.BanPlayer(Remote());
		sp.FriendAdd(Remote());
		sp.FriendAdd(Remote());
		Assert.Equal(L("FriendUsersAlreadyFriends"), s.ui.friendAddName.text);
		Assert.True(PhotonNetwork.connected);
		PlayFabClientAPI.RegisterCloudScript("BanPlayer", p => new PlayFabError { Error = PlayFabErrorCode.ServiceUnavailable });
		sp.BanPlayer(Remote());
		Assert.False(PhotonNetwork.connected || PhotonChat.Instance.chatClient.connected);
	}
}
