/*
 * Unit tests that build single HUD and gameplay components by hand, or run them inside a started
 * RaceScene, and then check what the components show after Show-style calls or simulated frames.
 * The helpers Make, Fuel, Rgb, Body and Rpcs keep the setup short. Every hand-built test first
 * calls Engine.Reset, so objects and prefs from an earlier test don't leak into the next one.
 * Scene tests drive time with Engine.Run and Engine.Frame, then read RPC logs, cloud-script
 * callbacks and ObscuredPrefs to see what the code sent or stored.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames;
using PlayFab;
using UnityEngine;
using Xunit;

// The engine and the services are static stand-ins: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ComponentTests
{
	/// <summary>
	/// ShowPlates turns on the front plate and writes the number and the region into its two
	/// TextMesh parts, but leaves the rear plate off. HidePlates turns the front plate off again.
	/// </summary>
	[Fact]
	public void J19_Plates()
	{
		Engine.Reset();
		Plates plates = new GameObject("plates").AddComponent<Plates>();
		plates.plateF = new GameObject("plateF");
		plates.plateFReg = new GameObject("plateFReg");
		plates.plateR = new GameObject("plateR");
		plates.plateF.AddComponent<TextMesh>();
		plates.plateFReg.AddComponent<TextMesh>();
		plates.plateR.AddComponent<TextMesh>();
		plates.plateF.SetActive(false);
		plates.plateR.SetActive(false);

		plates.ShowPlates("A123BC", "77");
		Assert.True(plates.plateF.activeSelf);
		Assert.Equal("A123BC", plates.plateF.GetComponent<TextMesh>().text);
		Assert.Equal("77", plates.plateFReg.GetComponent<TextMesh>().text);
		Assert.False(plates.plateR.activeSelf);

		plates.HidePlates();
		Assert.False(plates.plateF.activeSelf);
	}

	/// <summary>
	/// Creates a fresh GameObject named after the component type and returns the component attached
	/// to it.
	/// </summary>
	static T Make<T>() where T : Component { return new GameObject(typeof(T).Name).AddComponent<T>(); }

	/// <summary>
	/// Builds a PlayerFuel with every reference Show writes to: a hidden sprite, two UISprites and
	/// the arrow transform.
	/// </summary>
	static PlayerFuel Fuel()
	{
		Engine.Reset();
		PlayerFuel fuel = Make<PlayerFuel>();
		fuel.sprite = new GameObject("sprite");
		fuel.sprite.SetActive(false);
		fuel.background = Make<UISprite>();
		fuel.tank = Make<UISprite>();
		fuel.pivotArrow = new GameObject("arrow").transform;
		return fuel;
	}

	/// <summary>
	/// The expected values fit a dial that runs linearly from -70 degrees when empty to +70 when
	/// full: 75 of 100 gives -70+140*0.75=35. The fill fits 0.1+0.8*0.75=0.7. The tank turns red at
	/// 4 of 100.
	/// </summary>
	[Fact]
	public void J20_FuelGauge()
	{
		PlayerFuel fuel = Fuel();
		fuel.Show(75f, 100f);
		Assert.True(fuel.sprite.activeSelf);
		Assert.Equal(35f, fuel.pivotArrow.localRotation.eulerAngles.z, 2);
		Assert.Equal(0.7f, fuel.background.fillAmount, 4);
		Assert.Equal(Color.white, fuel.tank.color);
		fuel.Show(4f, 100f);
		Assert.Equal(Color.red, fuel.tank.color);
	}

	/// <summary>
	/// Input outside 0..max is clamped. 150 of 100 gives the full 70 degrees and a fill of 0.9. -10
	/// gives -70, which eulerAngles reports as 290, and a fill of 0.1.
	/// </summary>
	[Fact]
	public void FuelDialAndFillStayInRange()
	{
		PlayerFuel fuel = Fuel();
		fuel.Show(150f, 100f);
		Assert.Equal(70f, fuel.pivotArrow.localRotation.eulerAngles.z, 2);
		Assert.Equal(0.9f, fuel.background.fillAmount, 4);
		fuel.Show(-10f, 100f);
		Assert.Equal(290f, fuel.pivotArrow.localRotation.eulerAngles.z, 2);
		Assert.Equal(0.1f, fuel.background.fillAmount, 4);
	}

	/// <summary>
	/// Turns 0-255 channel values into a Color so the tests can compare against exact sprite
	/// colours.
	/// </summary>
	static Color Rgb(int r, int g, int b) { return new Color(r / 255f, g / 255f, b / 255f); }

	/// <summary>
	/// Losing 40 HP leaves the bar at 0.6 scale, so the bar scale is HP over 100 here. A further
	/// -100 hides the pivot entirely.
	/// </summary>
	[Fact]
	public void J21_StatusBar()
	{
		RaceScene scene = RaceScene.Start(7, 0);
		Engine.Run(0.1f);
		LerpCar car = scene.spawner.clone.GetComponent<LerpCar>();
		PlayerLine line = car.cloneLine.GetComponent<PlayerLine>();
		car.UpdateHP(-40);
		Engine.Frame();
		Assert.True(line.pivot.activeSelf);
		Assert.Equal(0.6f, line.line.localScale.x, 4);
		Assert.Equal(Rgb(47, 195, 85), line.line.GetComponent<SpriteRenderer>().color);
		car.UpdateHP(-100);
		Engine.Frame();
		Assert.False(line.pivot.activeSelf);
	}

	/// <summary>
	/// Cop time wins over bandit time, and bandit time wins over HP. Each timer sets its own colour
	/// and scales as time/10 (5 gives 0.5, 8 gives 0.8), while HP scales as hp/100 (30 gives 0.3).
	/// </summary>
	[Fact]
	public void StatusBarPriority()
	{
		Engine.Reset();
		PlayerLine bar = Make<PlayerLine>();
		bar.pivot = new GameObject("pivot");
		bar.line = Make<SpriteRenderer>().transform;
		SpriteRenderer sprite = bar.line.GetComponent<SpriteRenderer>();
		bar.timeCop = 5f;
		bar.timeBandit = 8f;
		bar.hp = 30f;
		bar.Show();
		Assert.Equal((Rgb(49, 120, 216), 0.5f), (sprite.color, bar.line.localScale.x));
		bar.timeCop = 0f;
		bar.Show();
		Assert.Equal((Rgb(216, 49, 49), 0.8f), (sprite.color, bar.line.localScale.x));
		bar.timeBandit = 0f;
		bar.Show();
		Assert.Equal((Rgb(47, 195, 85), 0.3f), (sprite.color, bar.line.localScale.x));
	}

	/// <summary>
	/// Mode 5, map 0, car 4 with skin 3. The prefs are written before the first frame runs, so the
	/// panel reads max 2 and the block cooldown level. Once the car moves at 4 on z, the panel
	/// swaps the block icon for the spikes icon, hides the count and keeps the button enabled.
	/// </summary>
	[Fact]
	public void J22_SpikesBlockPanel()
	{
		RaceScene scene = RaceScene.Start(5, 0, 4);
		ObscuredPrefs.SetInt("selectedSkin4", 3);
		ObscuredPrefs.SetInt("VAZ_2114_3blockmax", 2);
		ObscuredPrefs.SetInt("VAZ_2114_3blockcd", 5);
		Engine.Run(0.1f);
		PlayerSpikesBlock panel = scene.ui.playerSpikesBlock;
		Assert.True(panel.spriteBlock.activeSelf);
		Assert.Equal("2", panel.blockCount.text);
		scene.spawner.ThrowSpikes();
		Engine.Run(9f);
		Assert.Equal("1", panel.blockCount.text);
		Assert.Equal(0.1f, panel.background.fillAmount, 2);
		scene.spawner.clone.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 4f);
		Engine.Frame();
		Assert.True(panel.spriteSpikes.activeSelf);
		Assert.False(panel.blockCount.gameObject.activeSelf);
		Assert.True(panel.button.GetComponent<UIButton>().isEnabled);
	}

	/// <summary>
	/// The fill shows progress through the current cooldown segment: 1 - (wait mod
	/// cooldown)/cooldown. With a cooldown of 10, a wait of 28 leaves 8, so the fill is 0.2; 12
	/// leaves 2, so 0.8; 4 gives 0.6.
	/// </summary>
	[Theory]
	[InlineData(28f, 0.2f)]
	[InlineData(12f, 0.8f)]
	[InlineData(4f, 0.6f)]
	public void BlockCooldownSegments(float wait, float fill)
	{
		Engine.Reset();
		PlayerSpikesBlock panel = Make<PlayerSpikesBlock>();
		panel.background = Make<UISprite>();
		panel.blockCooldown = 10f;
		panel.timeWaitBlock = wait;
		panel.UpdateFill();
		Assert.Equal(fill, panel.background.fillAmount, 4);
	}

	/// <summary>
	/// Prefs are set after Start but before the frame that QualityControl reads them on. An aa pref
	/// of 3 is expected to give 8x antialiasing, and level 0 switches the low-level objects on and
	/// swaps their material to Mobile/Diffuse.
	/// </summary>
	[Fact]
	public void J23_GraphicsQuality()
	{
		RaceScene.Start(0, 0);
		ObscuredPrefs.SetInt("quality", 0);
		ObscuredPrefs.SetInt("aa", 3);
		ObscuredPrefs.SetBool("blur", true);
		Engine.Frame();
		QualityControl quality = Object.FindObjectOfType<QualityControl>();
		Assert.Equal(8, QualitySettings.antiAliasing);
		Assert.True(quality.blur.enabled);
		Assert.True(quality.lowGO[0].activeSelf);
		Assert.Equal("Mobile/Diffuse", quality.low[0].material.shader.name);
	}

	/// <summary>
	/// Each level sets how many lights are active, the cull distance of layer 30 and the grey level
	/// of the ambient light. With no aa or blur prefs, antialiasing stays at 0 and blur stays off.
	/// </summary>
	[Theory]
	[InlineData(0, 0, 300f, 200)]
	[InlineData(1, 1, 500f, 160)]
	[InlineData(2, 2, 800f, 128)]
	public void QualityLevels(int level, int lights, float cull, int grey)
	{
		RaceScene.Start(0, 0);
		ObscuredPrefs.SetInt("quality", level);
		Engine.Frame();
		QualityControl quality = Object.FindObjectOfType<QualityControl>();
		Assert.Equal(lights, quality.light.Count(l => l.activeSelf));
		Assert.Equal(cull, Camera.main.layerCullDistances[30]);
		Assert.Equal(grey / 256f, RenderSettings.ambientLight.r);
		Assert.Equal(0, QualitySettings.antiAliasing);
		Assert.False(quality.blur.enabled);
	}

	/// <summary>
	/// Returns the collider of a car's first ColliderDetector child, which is what the Santa
	/// trigger is given.
	/// </summary>
	static Collider Body(GameObject car) { return car.GetComponentsInChildren<ColliderDetector>()[0].GetComponent<Collider>(); }

	static int Rpcs(string method) { return PhotonNetwork.rpcLog.Count(r => r.method == method); }

	/// <summary>
	/// After 10.1 s the scene sends a single SetTimeSanta RPC with a spawn second in 60..179.
	/// Running spawnAt-10 more seconds reaches that time. Touching the Santa with the local car
	/// hides it, sends one CatchSanta and adds one gem.
	/// </summary>
	[Fact]
	public void J24_Santa()
	{
		RaceScene scene = RaceScene.Start(2, 0);
		PlayFabClientAPI.RegisterCloudScript("DropSanta", p => new { spawn = true });
		PlayFabClientAPI.RegisterCloudScript("CatchSanta", p => new { });
		Engine.Run(10.1f);
		int spawnAt = (int)PhotonNetwork.rpcLog.Single(r => r.method == "SetTimeSanta").args[0];
		Assert.InRange(spawnAt, 60, 179);
		Engine.Run(spawnAt - 10f);
		SantaView santa = Object.FindObjectOfType<SantaView>();
		Assert.True(santa.santa.activeSelf);
		Assert.Equal(PhotonTargets.AllViaServer, PhotonNetwork.rpcLog.Single(r => r.method == "SpawnSanta").targets);
		santa.santa.SendMessage("OnTriggerEnter", Body(scene.spawner.clone));
		Assert.False(santa.santa.activeSelf);
		Assert.Equal(1, Rpcs("CatchSanta"));
		Assert.Equal(1, ObscuredPrefs.GetInt("gemcount"));
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// The DropSanta cloud script is called once in mode 7 and not at all in mode 5. When it
	/// answers spawn=false, no SetTimeSanta RPC follows.
	/// </summary>
	[Theory]
	[InlineData(7, 1)]
	[InlineData(5, 0)]
	public void SantaAskedOnlyInArenaModes(int mode, int asks)
	{
		RaceScene.Start(mode, 0);
		int asked = 0;
		PlayFabClientAPI.RegisterCloudScript("DropSanta", p => { asked++; return new { spawn = false }; });
		Engine.Run(10.1f);
		Assert.Equal(asks, asked);
		Assert.Equal(0, Rpcs("SetTimeSanta"));
	}

	/// <summary>
	/// A SpawnSanta RPC from the master shows the Santa without any timer. A remote car's touch
	/// leaves it visible. Two touches by the local car still give only one CatchSanta and one gem.
	/// </summary>
	[Fact]
	public void SantaCaughtOncePerCar()
	{
		RaceScene scene = RaceScene.Start(2, 0);
		PlayFabClientAPI.RegisterCloudScript("CatchSanta", p => new { });
		Engine.Frame();
		scene.AddRemote();
		SantaView santa = Object.FindObjectOfType<SantaView>();
		santa.photonView.DeliverRPC(PhotonNetwork.masterClient, "SpawnSanta", 1);
		santa.santa.SendMessage("OnTriggerEnter", Body(scene.remoteCar));
		Assert.True(santa.santa.activeSelf);
		santa.santa.SendMessage("OnTriggerEnter", Body(scene.spawner.clone));
		santa.santa.SendMessage("OnTriggerEnter", Body(scene.spawner.clone));
		Assert.Equal(1, Rpcs("CatchSanta"));
		Assert.Equal(1, ObscuredPrefs.GetInt("gemcount"));
	}

	/// <summary>
	/// With an account set, the first frame stores the server auth code and leaves AuthFalse unset.
	/// With no account, GameCenterSignIn fails without setting AuthFalse, but GoogleSignIn does set
	/// it.
	/// </summary>
	[Fact]
	public void J25_SignIn()
	{
		RaceScene.Start(0, 0);
		PlayGamesPlatform.account = "g-42";
		Engine.Frame();
		SocialLogin login = SocialLogin.instance;
		Assert.False(login.AuthFalse);
		Assert.NotNull(login.AuthCode);
		Assert.Equal(PlayGamesPlatform.Instance.GetServerAuthCode(), login.AuthCode);
		PlayGamesPlatform.account = null;
		login.GameCenterSignIn();
		Assert.False(Social.localUser.authenticated);
		Assert.False(login.AuthFalse);
		login.GoogleSignIn();
		Assert.True(login.AuthFalse);
	}

	/// <summary>
	/// A clock rate of 1.3 disconnects within 12 s and logs player_speedhack. Two detections in a
	/// row give only one GGDetected report within 0.6 s, then a quit request.
	/// </summary>
	[Fact]
	public void J26_CheatChecks()
	{
		RaceScene.Start(0, 0);
		PhotonNetwork.clockRate = 1.3;
		Engine.Run(12f);
		Assert.False(PhotonNetwork.connected);
		Assert.Equal("player_speedhack", PlayFabClientAPI.events.Single().EventName);
		int reports = 0;
		PlayFabClientAPI.RegisterCloudScript("GGDetected", p => reports++);
		SpeedhackDetector.instance.OnCheatDetection();
		SpeedhackDetector.instance.OnCheatDetection();
		Engine.Run(0.6f);
		Assert.Equal(1, reports);
		Assert.True(Application.quitRequested);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Across 22 s, a rate of 1.22 keeps the connection, while 0.88 and 1.28 both lead to a
	/// disconnect.
	/// </summary>
	[Theory]
	[InlineData(0.88, false)]
	[InlineData(1.22, true)]
	[InlineData(1.28, false)]
	public void SpeedhackBand(double rate, bool stays)
	{
		RaceScene.Start(0, 0);
		PhotonNetwork.clockRate = rate;
		Engine.Run(22f);
		Assert.Equal(stays, PhotonNetwork.connected);
	}

	/// <summary>
	/// After 10.5 s the label reads 0:24 with the menu open. 24.6 s later the countdown ends at
	/// 0:00 and the menu closes.
	/// </summary>
	[Fact]
	public void J27_RoundTimer()
	{
		RaceScene.Start(0, 0);
		Engine.Run(10.5f);
		Timer timer = Object.FindObjectOfType<Timer>();
		Assert.Equal("0:24", timer.myLabel.text);
		Assert.True(timer.Menu.activeSelf);
		Engine.Run(24.6f);
		Assert.False(timer.Menu.activeSelf);
		Assert.Equal("0:00", timer.myLabel.text);
	}

	/// <summary>
	/// A timer created already at zero closes the menu on its first frame without ever writing the
	/// label, so the label text stays null.
	/// </summary>
	[Fact]
	public void TimerStartingAtZeroClosesMenu()
	{
		Engine.Reset();
		Timer timer = Make<Timer>();
		timer.myLabel = Make<UILabel>();
		timer.Menu = new GameObject("menu");
		timer.myTimer = timer.pointTime = 0f;
		Engine.Frame();
		Assert.False(timer.Menu.activeSelf);
		Assert.Null(timer.myLabel.text);
	}
}
