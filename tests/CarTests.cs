// The car and the mode views, run in the race scene with a rival's car beside the local one.
using System;
using System.Collections;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class CarTests : IDisposable
{
	/// <summary>
	/// Replaced on each Join, so after a second Join the test works on the new scene.
	/// </summary>
	RaceScene s;
	LerpCar me, rival;

	/// <summary>
	/// Runs after each test, so any error the engine logged fails the test even if every assertion
	/// passed.
	/// </summary>
	public void Dispose() { Assert.Empty(Engine.errors); }

	/// <summary>
	/// Prefs set between Join and Go are in place before the scene's first frames run.
	/// </summary>
	void Join(int mode, Hashtable props = null, int car = 0)
	{
		s = RaceScene.Start(mode, 1, car);
		s.AddRemote(props);
	}

	/// <summary>
	/// Runs 0.04 s so the scene can set up, then takes the own car from the spawner's clone and the
	/// rival from the remote's car.
	/// </summary>
	void Go()
	{
		Engine.Run(0.04f);
		me = s.spawner.clone.GetComponent<LerpCar>();
		rival = s.remoteCar.GetComponent<LerpCar>();
	}

	/// <summary>
	/// Latest logged call of the named RPC; Last throws when none was sent, which fails the test.
	/// </summary>
	static PhotonRpcCall Sent(string method) { return PhotonNetwork.rpcLog.Last(c => c.method == method); }

	/// <summary>
	/// First object the given skin enables; its active flag tells which skin is shown.
	/// </summary>
	static GameObject Look(LerpCar car, int skin) { return car.GetComponent<CarSkin>().skins[skin].objectsToEnable[0]; }

	/// <summary>
	/// Only position and velocity are set; one frame then lets the rival act on them.
	/// </summary>
	void Stream(Vector3 pos, Vector3 vel)
	{
		rival.photonView.DeliverStream(s.remote, PhotonNetwork.time, pos, Vector3.zero, vel, 0f, 0, 0f, 0f, 0f, 0f, Vector3.zero);
		Engine.Frame();
	}

	[Theory]
	[InlineData(0, 0)]
	[InlineData(2, 0)]
	[InlineData(3, 0)]
	[InlineData(4, 0)]
	[InlineData(5, 0)]
	[InlineData(5, 4)]
	[InlineData(6, 0)]
	[InlineData(7, 0)]
	public void J12_SetUpByMode(int mode, int car)
	{
		Join(mode, new Hashtable { { "clan", "KL" }, { "clanlevel", (byte)2 }, { "team", (byte)1 }, { "clearance", 0.5f }, { "plate", "A1" }, { "region", "77" }, { "turbo", true }, { "engine", 20 }, { "brake", 10 }, { "handle", 10 } }, car);
		s.remote.name = "[b]Rival[/b]";
		ObscuredPrefs.SetInt("selectedSkin4", 3);
		ObscuredPrefs.SetInt("VAZ_2106_0fuel", 2);
		ObscuredPrefs.SetString("clanData", "{\"level\":3}");
		// Its PlayerReady below is what starts the spawner in the modes that wait.
		PhotonPlayer late = PhotonNetwork.AddRemotePlayer("Late", "late");
		Go();
		Assert.Equal(new[] { rival, me }, s.Cars());
		// Modes 4 and 5 start the own car at once; the others wait for the late player to be
		// ready.
		bool free = mode == 4 || mode == 5;
		Assert.Equal(free, me.GetComponent<PhotonCarConroller>().gameStarted);
		Assert.False(s.spawner.gameStarted);
		s.view.GetComponent<PhotonView>().DeliverRPC(late, "PlayerReady", late.ID);
		Assert.Equal(!free, s.spawner.gameStarted);
		Assert.True(me.GetComponent<MobileCarController>().gameStarted);
		Assert.Equal(8, me.trigger.gameObject.layer);
		Assert.False(me.waypoint.activeSelf);
		// The own car's 3 comes from the clanData JSON and the rival's 2 from its clanlevel
		// property.
		Assert.Equal(new byte[] { 3, 2 }, new[] { me.clanLevel, rival.clanLevel });

		TextMesh label = rival.cloneLabel.GetComponent<TextMesh>();
		// The [b] tags are stripped from the name and the clan tag is put in front.
		Assert.Equal("[KL]Rival", label.text);
		Assert.Equal(mode == 6 ? new Color32(216, 49, 49, 255) : Color.white, label.color);
		CarSkin skin = rival.GetComponent<CarSkin>();
		Assert.True(Look(rival, 1).activeSelf);
		Assert.Equal(0.5f, skin.body.localPosition.y);
		Assert.Equal("A1", skin.skins[1].plates.plateF.GetComponent<TextMesh>().text);
		Assert.True(rival.flamePS && rival.GetComponent<MobileCarController>().turbo);
		Drivetrain d = rival.GetComponent<Drivetrain>();
		// Figures the rival's car gets from the given engine, brake and handle settings; the last
		// argument is the number of decimals compared.
		Assert.Equal(252f, d.maxPower, 3);
		Assert.Equal(0.25f, d.shiftTime, 3);
		Assert.Equal(0.18f, rival.GetComponent<WheelCarController>().throttleTime, 3);
		Assert.Equal(2200f, rival.GetComponent<Axles>().frontAxle.brakeFrictionTorque, 2);
		Assert.Equal(25.3f, rival.GetComponent<Axles>().frontAxle.maxSteeringAngle, 3);
		switch (mode) {
		case 0: Assert.Equal(4, me.path.Length); break;
		case 2: Assert.Equal(1, rival.myCrown.transform.childCount); break;
		case 3: Assert.Equal(1, rival.myBomb.transform.childCount); break;
		case 4: Assert.Equal(s.remote, Sent("AskForCoins").target); break;
		case 5:
			// Car 4 makes the own car a cop with flashing lights and max fuel 0 instead of 70.
			Assert.Equal(car == 4, me.isCop && me.policeFlash.isPlaying);
			Assert.False(rival.isCop);
			Assert.Equal(car == 4 ? 0f : 70f, FreeplayView.instance.maxfuel);
			break;
		case 7:
			// In mode 7 currentPathObj holds health, starting at 100.
			Assert.Equal(100, rival.currentPathObj);
			Assert.Equal(me.transform, me.cloneLine.transform.parent);
			Assert.Equal(s.remote, rival.minigun.GetComponent<Weapon>().owner);
			Assert.Equal(12, rival.rocket.GetComponent<Weapon>().movingPart.layer);
			break;
		}
	}

	[Fact]
	public void J13_NetworkSync()
	{
		Join(0);
		Go();
		me.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 10f);
		me.GetComponent<MobileArrowCarController>().throttleInput = 1f;
		me.GetComponent<Drivetrain>().gear = 3;
		// state[0] is the local position and state[5] the throttle.
		object[] state = me.photonView.WriteStream();
		Assert.Equal(me.transform.localPosition, state[0]);
		Assert.Equal(1f, state[5]);
		state[0] = new Vector3(4f, 0.5f, 50f);
		rival.photonView.DeliverStream(s.remote, PhotonNetwork.time, state);
		// Velocity, throttle and gear apply on delivery, before any frame runs.
		Assert.Equal(new Vector3(0f, 0f, 10f), rival.GetComponent<Rigidbody>().velocity);
		Assert.Equal(1f, rival.GetComponent<PhotonCarConroller>().nowThrottle);
		Assert.Equal(3, rival.GetComponent<Drivetrain>().gear);
		Engine.Frame();
		// One frame later the rival is 0.2 past the streamed z of 50, moved along the 10 m/s
		// velocity.
		Assert.Equal(new Vector3(4f, 0.5f, 50.2f), rival.transform.position);
	}

	[Fact]
	public void RemoteCarGlidesWhenNearSnapsWhenFarHoldsOnLocalCar()
	{
		Join(0);
		Go();
		Stream(new Vector3(2.5f, 0.5f, 3f), new Vector3(0f, 0f, 10f));
		// A near packet at z 3 is glided toward, so after one frame z lies between 0.2 and 1.
		Assert.InRange(rival.transform.position.z, 0.2f, 1f);
		Stream(new Vector3(4f, 0.5f, 30f), Vector3.zero);
		// A far packet at z 30 is snapped to exactly.
		Assert.Equal(new Vector3(4f, 0.5f, 30f), rival.transform.position);
		Stream(me.transform.position, Vector3.zero);
		// A packet at the own car's position is not followed.
		Assert.Equal(30f, rival.transform.position.z);
	}

	[Fact]
	public void CarOver200mAwayStopsWheelPhysics()
	{
		Join(0);
		Go();
		// Measured from the chase camera, 6 m behind the own car.
		me.transform.position = new Vector3(0f, 0.5f, 300f);
		Engine.Frame();
		// The camera at z 294 and the rival at z 80 are 214 m apart, over 200, so wheel physics
		// stops.
		Stream(new Vector3(0f, 0f, 80f), Vector3.zero);
		Assert.All(rival.GetComponentsInChildren<Wheel>(), w => Assert.True(w.disablePhysics));
		Stream(new Vector3(5f, 0f, 300f), Vector3.zero);
		Assert.All(rival.GetComponentsInChildren<Wheel>(), w => Assert.False(w.disablePhysics));
	}

	[Fact]
	public void J14_Progress()
	{
		Join(0);
		Go();
		me.transform.position = new Vector3(0f, 0.5f, 80f);
		Engine.Frame();
		// At z 80 the own car reaches waypoint 1, and SetPath sends the lap and then the waypoint.
		Assert.Equal(1, me.currentPathObj);
		Assert.Equal(new object[] { 0, 1 }, Sent("SetPath").args);
		rival.photonView.DeliverRPC(s.remote, "SetPath", 2, 3);
		Assert.Equal((2, 3), (rival.currentLap, rival.currentPathObj));

		// A second scene in mode 5 replaces the first.
		Join(5);
		Go();
		Assert.Equal(s.remote, Sent("AskForCoinsBusted").target);
		me.UpdateCoins();
		me.UpdateCoins();
		me.UpdateBusted();
		Assert.Equal(new object[] { 1 }, Sent("SetBusted").args);
		me.photonView.DeliverRPC(s.remote, "AskForCoinsBusted", s.remote);
		Assert.Equal(new object[] { 1, 2 }, Sent("SetPath").args);
		Assert.False(rival.cloneLine.GetComponent<PlayerLine>().wanted.activeSelf);
		rival.photonView.DeliverRPC(s.remote, "SetPath", 0, 3);
		// A remote SetPath with 3 as its second value shows the wanted marker after one frame.
		Engine.Frame();
		Assert.True(rival.cloneLine.GetComponent<PlayerLine>().wanted.activeSelf);
	}

	[Fact]
	public void LastWaypointWrapsToNextLapOnlyForOwnCar()
	{
		Join(1);
		Go();
		me.currentPathObj = 3;
		me.transform.position = new Vector3(0f, 0.5f, 390f);
		Stream(new Vector3(0f, 0.5f, 90f), Vector3.zero);
		// From waypoint 3 at z 390 the own car wraps to lap 1, waypoint 0, during Stream's frame,
		// while the rival's waypoint does not move.
		Assert.Equal((1, 0), (me.currentLap, me.currentPathObj));
		Assert.Equal(0, rival.currentPathObj);
	}

	[Theory]
	[InlineData(2)]
	[InlineData(3)]
	public void J15_CrownOrBombTimeLimit(int mode)
	{
		Join(mode);
		Go();
		Func<bool> ended = () => mode == 2 ? CrownView.instance.ended : BombView.instance.ended;
		Func<LerpCar, GameObject> mark = c => mode == 2 ? c.myCrown : c.myBomb;
		// Exactly one car holds the mark, and its give RPC is buffered for players who join later.
		LerpCar holder = s.Cars().Single(c => mark(c).activeSelf);
		Assert.Equal(PhotonTargets.AllBuffered, Sent(mode == 2 ? "GiveCrown" : "GiveBomb").targets);
		// Its own client ends the round at 120 s; a remote holder's end is seen here at 130 s.
		float limit = holder == me ? 120f : 130f;
		// 0.1 s short of the limit the round is still on; 0.2 s more ends it.
		Engine.Run(limit - 0.1f);
		Assert.False(ended());
		Engine.Run(0.2f);
		Assert.True(ended());
		// Only the holder gains time, equal to the limit at zero decimals.
		Assert.Equal(limit, holder.timeWithCrown, 0);
		Assert.Equal(0f, s.Cars().Single(c => c != holder).timeWithCrown);
		Assert.Equal(PhotonTargets.All, Sent("End").targets);
	}

	[Fact]
	public void J16_Carnage()
	{
		Join(7);
		Go();
		// Health goes from 100 to 70, and the new value goes out in SetCoins.
		me.UpdateHP(-30);
		Assert.Equal(Time.time, CarnageView.instance.lastDamageTime);
		Assert.Equal(new object[] { 70 }, Sent("SetCoins").args);
		float z = Camera.main.transform.localPosition.z;
		me.photonView.DeliverRPC(s.remote, "MakeMinigunDamage", new Vector3(0.5f, 0f, 0f));
		// A minigun hit takes 5, from 70 to 65, and awards the remote shooter 5 points.
		Assert.Equal(65, me.currentPathObj);
		Assert.Equal(s.remote, CarnageView.instance.lastDamage);
		Assert.Equal((s.remote, (object)5), (Sent("AddPoints").target, Sent("AddPoints").args[0]));
		// The hit effects are a sound, six spark particles and the camera pushed back 0.04.
		Assert.True(UnityEngine.Object.FindObjectOfType<AutoDestroy>().GetComponent<AudioSource>().isPlaying);
		Assert.Equal(6, me.bulletSparks.GetComponent<ParticleSystem>().particleCount);
		Assert.Equal(z - 0.04f, Camera.main.transform.localPosition.z, 4);

		rival.MakeMinigunDamage(Vector3.zero);
		Assert.Equal(95, rival.currentPathObj);
		s.view.GetComponent<PhotonView>().DeliverRPC(s.remote, "AddPoints", 5);
		Assert.Equal(5, PhotonNetwork.player.GetScore());
		me.photonView.DeliverRPC(s.remote, "FlameCar");
		Engine.Frame();
		Assert.True(me.carOnFire.GetComponent<ParticleSystem>().isPlaying);
		// The rival's line scales with health, so 95 of 100 gives 0.95.
		Assert.Equal(0.95f, rival.cloneLine.GetComponent<PlayerLine>().line.localScale.x, 4);
		Engine.Run(3f);
		// The FlameCar fire is out after 3 s.
		Assert.False(me.carOnFire.GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void HealthStaysWithin0To100AndGhostTakesNoHits()
	{
		Join(7);
		Go();
		me.UpdateHP(50);
		// Health is capped at 100 here and floored at 0 below; a ghost takes no damage, and a hit
		// at 0 health awards 0 points.
		Assert.Equal(100, me.currentPathObj);
		me.SetGhost(true);
		me.UpdateHP(-20);
		me.photonView.DeliverRPC(s.remote, "MakeMinigunDamage", Vector3.zero);
		Assert.Equal(100, me.currentPathObj);
		me.SetGhost(false);
		me.UpdateHP(-150);
		me.photonView.DeliverRPC(s.remote, "MakeMinigunDamage", Vector3.zero);
		Assert.Equal(0, me.currentPathObj);
		Assert.Equal(0, Sent("AddPoints").args[0]);
	}

	[Fact]
	public void J17_GhostMode()
	{
		Join(7);
		// Setting turbo before Go gives the car the flame object checked below.
		PhotonNetwork.player.customProperties["turbo"] = true;
		Go();
		me.SetGhost(true);
		Plates plates = me.GetComponent<CarSkin>().skins[0].plates;
		GameObject[] parts = { me.trigger.gameObject, me.triggerChase.gameObject, me.colliders[0].gameObject, Look(me, 0), plates.plateF, plates.plateRReg, me.flamePS.gameObject, me.minigun, me.rocket.GetComponent<Weapon>().movingPart };
		// Each listed part goes to layer 9 while the car is a ghost.
		Assert.All(parts, p => Assert.Equal(9, p.layer));
	}

	[Fact]
	public void GhostRevertsAfter10Seconds()
	{
		Join(7);
		Go();
		me.SetGhost(true);
		rival.SetGhost(true);
		Engine.Run(9.9f);
		Assert.Equal(9, me.trigger.gameObject.layer);
		Engine.Run(0.2f);
		// After 10 s each part returns to its own layer, and the rival's trigger ends on 12, not
		// 8.
		Assert.Equal((8, 0, 12, 8), (me.trigger.gameObject.layer, me.triggerChase.gameObject.layer, Look(me, 0).layer, me.minigun.layer));
		Assert.Equal(12, rival.trigger.gameObject.layer);
	}

	[Fact]
	public void J18_SkinChange()
	{
		Join(0, new Hashtable { { "plate", "A1" }, { "region", "77" } });
		// Saved before Go so the own car starts in skin 1.
		ObscuredPrefs.SetInt("selectedSkin0", 1);
		Go();
		Assert.True(Look(me, 1).activeSelf && !Look(me, 0).activeSelf);
		me.SetNewSkin(0);
		Assert.Equal(PhotonTargets.AllBuffered, Sent("SetNewSkinRPC").targets);
		Assert.False(Look(me, 1).activeSelf);
		Assert.True(Look(me, 0).activeSelf);
		rival.photonView.DeliverRPC(s.remote, "SetNewSkinRPC", 0);
		Assert.False(Look(rival, 1).activeSelf);
		Assert.True(Look(rival, 0).activeSelf);
		// The rival's plate appears on its newly shown skin.
		Assert.Equal("A1", rival.GetComponent<CarSkin>().skins[0].plates.plateF.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void UnknownSkinIsIgnored()
	{
		Join(0, new Hashtable { { "skin", 9 } });
		Go();
		// A skin property of 9 and an RPC for -1 both leave skin 0 in place.
		Assert.True(Look(rival, 0).activeSelf);
		rival.photonView.DeliverRPC(s.remote, "SetNewSkinRPC", -1);
		Assert.True(Look(rival, 0).activeSelf);
		Assert.Equal(0, rival.GetComponent<CarSkin>().selectedSkin);
	}

	[Fact]
	public void KickedPlayerLeavesForGarage()
	{
		Join(4);
		Go();
		s.view.GetComponent<PhotonView>().DeliverRPC(s.remote, "KickBan");
		// A KickBan from the remote leaves the room and loads the Garage scene.
		Assert.False(PhotonNetwork.inRoom);
		Assert.Equal("Garage", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}
}
