/*
 * Networked car component that sets up each Photon-spawned car for the room's game mode and keeps
 * remote copies in step with their owner. Start reads the room "mode" and the owner's custom
 * properties, registers the car with that mode's view or manager, spawns mode props and applies
 * upgrades to the drivetrain, axles and input controllers. The owner streams position, velocity,
 * engine and input state through OnPhotonSerializeView; other clients store it, and FixedUpdate
 * moves the remote car from that stored state. currentPathObj and currentLap are shared counters
 * whose meaning depends on the mode, and the RPC methods near the end keep them and the status
 * flags the same on every client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Needs a PhotonView because every network call here goes through photonView; it drives the car
/// both as the owner's local car and as a remote replica on other clients.
/// </summary>
[RequireComponent(typeof (PhotonView))]

public class LerpCar : Photon.MonoBehaviour
{
	public UnityEngine.Object playerNameLabel;
	public UnityEngine.Object playerLine;
	public UnityEngine.Object spikes;
	public Transform flame;
	public Transform flame2;
	[HideInInspector]
	public ParticleSystem flamePS;
	[HideInInspector]
	public ParticleSystem flamePS2;

	[HideInInspector]
	public GameObject cloneLabel;
	
	[HideInInspector]
	public GameObject cloneLine;

	PhotonCarConroller photonCarController;
	CarSkin carSkin;

	/// <summary>
	/// Selects which controller's inputs get streamed: 1 is MobileArrowCarController, 0 is
	/// MobileCarController, and any other value is WheelCarController. Start loads it from prefs
	/// with a default of 1.
	/// </summary>
	int controlType = 0;

	public float timeWithCrown = 0f;
	/// <summary>
	/// One countdown used by several features: ThrowSpikes sets it to 60, SetTirePuncture sets it
	/// to the puncture length, and SetGhost sets it to 0. Update counts it down and clears the
	/// puncture once it reaches 0.
	/// </summary>
	public ObscuredFloat timeWaitCrown = 0f;
	/// <summary>
	/// Counter whose meaning depends on the mode: the waypoint index in modes 0/1, a value set
	/// through SetCoins in modes 4/5, and a 0–100 value starting at 100 that is shown as
	/// PlayerLine.hp in mode 7.
	/// </summary>
	public int currentPathObj = 0;
	/// <summary>
	/// Lap count in modes 0/1; in mode 5 UpdateBusted raises it, and Update compares it with
	/// currentPathObj.
	/// </summary>
	public int currentLap = 0;

	public List<PointTime> pointTimes;
	[Serializable]
	public class PointTime
	{
		public int pathObj;
		public float time;

		public PointTime (int p, float t)
		{
			pathObj = p;
			time = t;
		}
	}

	public Transform[] path;
	public Transform[] camera;
	public GameObject waypoint;
	public GameObject waypointBomb;
	/// <summary>
	/// UpdatePath advances to the next waypoint once the car is within this many units of it.
	/// </summary>
	private float distFromPath = 50f;

	public Collider trigger;
	public Collider triggerChase;
	public Collider[] colliders;

	public GameObject myCrown;

	public GameObject myBomb;

	public Transform minigunPos;
	[HideInInspector]
	public GameObject minigun;
	[HideInInspector]
	public GameObject rocket;

	[HideInInspector]
	public GameObject carOnFire;
	[HideInInspector]
	public GameObject bulletSparks;
	
	Rigidbody _rigidbody;
	
	public bool isCop;
	public bool isGhost;
	public bool policeSirenOn;
	public bool tireRuncture;
	public bool tireRunctureSoundPlayed;
	public Animation policeFlash;

	[HideInInspector]
	public Vector3 lastVelocity;

	/// <summary>
	/// Photon timestamp of the previous received packet; timeDif is the gap between the last two
	/// packets and is used to project pos forward.
	/// </summary>
	private double lastTimestamp;
	private float timeDif;
	
	/// <summary>
	/// On the owner these hold the values just written to the stream; on remote copies they hold
	/// the last values received.
	/// </summary>
	private Vector3 pos;
	private Vector3 vel;
	private Vector3 angVel;
	private Vector3 rot;

	private int gear;
	private float rpm;
	private float throttleInput;
	private float brakeInput;
	private float steerInput;
	private float handbrakeInput;

	[HideInInspector]
	public string clan;
	/// <summary>
	/// Tracks whether wheel physics was turned off for a distant remote car, so the four wheel
	/// flags change only on a transition.
	/// </summary>
	private bool disablePhysics;

	/// <summary>
	/// Time.time of the last FlameCar RPC; Update shows the fire effect for 3 seconds after it.
	/// </summary>
	[HideInInspector]
	public float lastFlameContact;
	/// <summary>
	/// Puncture length in seconds sent by TirePuncture. Only the owner's non-cop car in mode 5
	/// lowers it from 20, by 2 per upgrade level.
	/// </summary>
	private float puncturecd = 20f;
	[HideInInspector]
	public ObscuredFloat blockpower = 0.7f;
	[HideInInspector]
	public byte clanLevel = 1;
	
	/// <summary>
	/// In build index 1 the car is a static instance, so both the PhotonView and this component are
	/// disabled. Because the component is disabled, Start and Update never run for it.
	/// </summary>
	private void Awake()
	{
		_rigidbody = GetComponent<Rigidbody>();
		carSkin = GetComponent<CarSkin>();
		
		if (SceneManager.GetActiveScene().buildIndex == 1) {
			photonView.enabled = false;
			enabled = false;
			return;
		}
	}

	/// <summary>
	/// Runs once per car on every client. The mode branch registers the car and spawns props, the
	/// isMine branch sets up either a remote car's label, skin and plates or the local car's clan
	/// and layers, and the last part applies the owner's turbo, engine, brake and handling upgrades
	/// to the physics components.
	/// </summary>
	private void Start()
	{
		if (photonView.isMine)
		{
			PhotonNetwork.isMessageQueueRunning = true;
		}

		// Modes 2, 3, 6 and 7 each add the car to their own view and let only the owner report
		// ready, so each player is counted once.
		if ((int)PhotonNetwork.room.customProperties ["mode"] == 2) {
			CrownView.instance.AddToListCars (this);
			if (photonView.isMine) {
				CrownView.instance.CallPlayerReady ();
			}
			Instantiate ((Resources.Load ("Game/Crown") as GameObject), myCrown.transform.position - transform.up, myCrown.transform.rotation, myCrown.transform);
		} else if ((int)PhotonNetwork.room.customProperties ["mode"] == 3) {
			BombView.instance.AddToListCars (this);
			if (photonView.isMine) {
				BombView.instance.CallPlayerReady ();
			}
			Instantiate ((Resources.Load ("Game/Bomb") as GameObject), myBomb.transform.position, myBomb.transform.rotation, myBomb.transform);
		} else if ((int)PhotonNetwork.room.customProperties ["mode"] == 6) {
			BallView.instance.AddToListCars (this);
			if (photonView.isMine) {
				BallView.instance.CallPlayerReady ();
			}
		} else if ((int)PhotonNetwork.room.customProperties ["mode"] == 7) {
			CarnageView.instance.AddToListCars (this);
			// In mode 7 this counter starts full at 100; UpdateHP and MakeMinigunDamage keep it
			// within 0–100.
			currentPathObj = 100;
			if (photonView.isMine) {
				CarnageView.instance.CallPlayerReady ();
			}
			cloneLine = (GameObject)Instantiate (playerLine);
			cloneLine.transform.parent = transform;
			cloneLine.GetComponent<PlayerLine> ().pivot.transform.localScale = new Vector3 (1, 0.5f, 1);
			cloneLine.GetComponent<PlayerLine> ().line.localScale = Vector3.zero;
			cloneLine.transform.localPosition = new Vector3 (0f, 1.55f, 0f);
			minigun = (GameObject)Instantiate (Resources.Load ("Minigun")  as GameObject, minigunPos.position, minigunPos.rotation, transform);
			rocket = (GameObject)Instantiate (Resources.Load ("Rocketlauncher")  as GameObject, transform.position, minigunPos.rotation, transform);
			minigun.GetComponent<Weapon> ().owner = photonView.owner;
			rocket.GetComponent<Weapon> ().owner = photonView.owner;

			// The rocket launcher's moving part on a remote car goes to the "Player" layer,
			// matching the layer other remote car parts use in SetGhost.
			if (!photonView.isMine) {
				rocket.GetComponent<Weapon> ().movingPart.layer = LayerMask.NameToLayer ("Player");
			}
			print ("isMessageQueueRunning true");
		} else if ((int)PhotonNetwork.room.customProperties ["mode"] == 4) {
			FreeplayView.instance.AddToListCars (this);
			GetComponent<MobileArrowCarController> ().gameStarted = true;
			GetComponent<MobileCarController> ().gameStarted = true;
			GetComponent<WheelCarController> ().gameStarted = true;
			GetComponent<PhotonCarConroller> ().gameStarted = true;
			if (!photonView.isMine) {
				// A non-owner asks the owner for this car's current counter; the owner replies
				// with SetCoins to that requester only.
				photonView.RPC ("AskForCoins", photonView.owner, PhotonNetwork.player);
			}
		} else if ((int)PhotonNetwork.room.customProperties ["mode"] == 5) {
			FreeplayView.instance.AddToListCars (this);

			GetComponent<MobileArrowCarController> ().gameStarted = true;
			GetComponent<MobileCarController> ().gameStarted = true;
			GetComponent<WheelCarController> ().gameStarted = true;
			GetComponent<PhotonCarConroller> ().gameStarted = true;

			cloneLine = (GameObject)Instantiate (playerLine);
			cloneLine.transform.parent = transform;
			cloneLine.GetComponent<PlayerLine> ().line.localScale = Vector3.zero;
			cloneLine.transform.localPosition = new Vector3 (0f, 1.55f, 0f);

			// The owner reads its skin choice from ObscuredPrefs, while others read the "skin"
			// property the owner published; both values go to Menu.IsCop.
			int selectedSkin = int.Parse (carSkin.obscuredSelectedSkin);
			int ownerSkin = photonView.isMine ? ObscuredPrefs.GetInt ("selectedSkin" + selectedSkin) : (int)photonView.owner.customProperties ["skin"];
			if (Menu.IsCop (selectedSkin, ownerSkin)) {
				isCop = true;

				if (policeFlash) {
					policeFlash.Play ();
				}
			} else {
				if (photonView.isMine) {
					// Upgrade levels are read from keys built from the skin prefix and the
					// selected skin. For example, level 3 gives maxfuel 80, puncturecd 14 and
					// blockpower 1.0.
					FreeplayView.instance.maxfuel = 50 + 10 * ObscuredPrefs.GetInt (GetComponent<CarSkin> ().obscuredSkinPrefix + ObscuredPrefs.GetInt ("selectedSkin" + GetComponent<CarSkin> ().obscuredSelectedSkin) + "fuel", 0);
					puncturecd = 20 - 2 * ObscuredPrefs.GetInt (GetComponent<CarSkin> ().obscuredSkinPrefix + ObscuredPrefs.GetInt ("selectedSkin" + GetComponent<CarSkin> ().obscuredSelectedSkin) + "puncturecd", 0);
					blockpower = 0.7f + 0.1f * ObscuredPrefs.GetInt (GetComponent<CarSkin> ().obscuredSkinPrefix + ObscuredPrefs.GetInt ("selectedSkin" + GetComponent<CarSkin> ().obscuredSelectedSkin) + "blockpower", 0);
				}
				isCop = false;
			}

			if (!photonView.isMine) {
				// Same pattern as mode 4, but the owner replies with SetPath, so both the lap and
				// the counter are synced.
				photonView.RPC ("AskForCoinsBusted", photonView.owner, PhotonNetwork.player);
			}
		} else if((int)PhotonNetwork.room.customProperties ["mode"] == 0 || (int)PhotonNetwork.room.customProperties ["mode"] == 1)
		{
			GameArcadeManager.instance.AddToListCars (this);

			if (photonView.isMine) {
				GameArcadeManager.instance.CallPlayerReady ();
			}

			// GetComponentsInChildren includes pathGroup's own Transform as the first entry.
			// Removing it leaves only the waypoints, in hierarchy order.
			List<Transform> list = new List<Transform>(GameArcadeManager.instance.pathGroup.GetComponentsInChildren<Transform>());
			list.RemoveAt(0);
			path = list.ToArray();
		}

		// Remote players' cars get their look from the owner's custom properties; the local car
		// and scene objects take the else branch.
		if (!photonView.isMine && !photonView.isSceneView)
		{
			if (photonView.owner.customProperties.ContainsKey("clan"))
			{
				clan = photonView.owner.customProperties["clan"].ToString();
			}
			
			if (photonView.owner.customProperties.ContainsKey("clanlevel"))
			{
				// The cast assumes "clanlevel" was stored as a byte; another boxed type would
				// throw here.
				clanLevel = (byte)photonView.owner.customProperties["clanlevel"];
			}

			if (photonView.owner.customProperties.ContainsKey("skin")) {
				int ownerSkinIndex = (int)photonView.owner.customProperties["skin"];
				// An index outside the skin list is ignored, and SetSkin then uses whatever
				// selectedSkin already holds.
				if (IsSkinIndex (ownerSkinIndex)) {
					carSkin.selectedSkin = ownerSkinIndex;
				}
			}
			carSkin.SetSkin();

			if (photonView.owner.customProperties.ContainsKey("clearance")) {
				carSkin.ViewClearance((float)photonView.owner.customProperties["clearance"]);
			} else {
				carSkin.ViewDefaultClearance();
			}
			cloneLabel = (GameObject)Instantiate (playerNameLabel);
			cloneLabel.transform.parent = transform;
			// The pattern removes single-letter tags such as [b], [/i] or [u]. For example, clan
			// "ABC" and name "[b]Racer[/b]" become "[ABC]Racer".
			cloneLabel.GetComponent<TextMesh>().text = ((!String.IsNullOrEmpty(clan))?("["+clan+"]"):String.Empty) + Regex.Replace(photonView.owner.name,"(\\[\\/?[bui]{1}\\])", String.Empty);
			cloneLabel.transform.localPosition = new Vector3 (0f, 2.2f, 0f);

			if ((int)PhotonNetwork.room.customProperties ["mode"] == 6) {
				if (photonView.owner.GetTeam () == PunTeams.Team.red) {
					cloneLabel.GetComponent<TextMesh> ().color = new Color32 (216, 49, 49, 255);
				} else if (photonView.owner.GetTeam () == PunTeams.Team.blue) {
					cloneLabel.GetComponent<TextMesh> ().color = new Color32 (49, 120, 216, 255);
				}
			}

			if (photonView.owner.customProperties.ContainsKey ("plate") && photonView.owner.customProperties.ContainsKey ("region")) {
				carSkin.SetPlates (photonView.owner.customProperties ["plate"].ToString (), photonView.owner.customProperties ["region"].ToString ());
			}
		} else {
			// The local car is moved to the "RacingPersonal" layer, which is the mask FixedUpdate
			// checks before moving remote cars, and its own waypoint markers are hidden.
			if (ObscuredPrefs.HasKey ("clanId")) {
				clan = ObscuredPrefs.GetString ("clanId");
			}
			if (!String.IsNullOrEmpty (ObscuredPrefs.GetString ("clanData"))) {
				ClanData clanData = PluginManager.GetPlugin<ISerializerPlugin> (PluginContract.PlayFab_Serializer).DeserializeObject<ClanData> (ObscuredPrefs.GetString ("clanData"));
				clanLevel = (byte)clanData.level;
			}

			if (waypoint) {
				waypoint.SetActive (false);
			}

			if (waypointBomb) {
				waypointBomb.SetActive (false);
			}
			trigger.gameObject.layer = LayerMask.NameToLayer ("RacingPersonal");

			foreach (var element in colliders) {
				element.gameObject.layer = LayerMask.NameToLayer ("RacingPersonal");
			}
		}

		controlType = ObscuredPrefs.GetInt("upravlenie", 1);
		GetComponent<CarDynamics>().skidmarks = FindObjectOfType<Skidmarks>();
		// Turbo sets maxPower to 210 before the engine multiplier below, so the engine bonus
		// applies on top of it.
		if ((bool)photonView.owner.customProperties["turbo"]) {
			flamePS = ((GameObject)Instantiate (Resources.Load ("Game/Flame"), flame.position, flame.rotation, flame)).GetComponent<ParticleSystem> ();
			if (flame2) {
				flamePS2 = ((GameObject)Instantiate (Resources.Load ("Game/Flame"), flame2.position, flame2.rotation, flame2)).GetComponent<ParticleSystem> ();
			}
			GetComponent<MobileArrowCarController>().turbo = true;
			GetComponent<MobileCarController>().turbo = true;
			GetComponent<WheelCarController>().turbo = true;
			GetComponent<PhotonCarConroller>().turbo = true;
			GetComponent<Drivetrain>().maxPower = 210f;
		}

		if (photonView.owner.customProperties.ContainsKey ("engine")) {
			// Engine level n scales torque and power by 1 + n/100 and cuts shift time by 2.5% per
			// level up to 50%. For example, n = 10 gives ×1.1 power and ×0.75 shift time; throttle
			// time drops 2% per level, capped at 40%.
			GetComponent<Drivetrain> ().maxTorque *= 1f + (int)photonView.owner.customProperties ["engine"] * 0.01f;
			GetComponent<Drivetrain> ().maxPower *= 1f + (int)photonView.owner.customProperties ["engine"] * 0.01f;
			GetComponent<Drivetrain> ().shiftTime *= 1f - Mathf.Clamp ((int)photonView.owner.customProperties ["engine"] * 0.025f, 0f, 0.5f);
			GetComponent<MobileArrowCarController> ().throttleTime *= 1f - Mathf.Clamp ((int)photonView.owner.customProperties ["engine"] * 0.02f, 0f, 0.4f);
			GetComponent<MobileCarController> ().throttleTime *= 1f - Mathf.Clamp ((int)photonView.owner.customProperties ["engine"] * 0.02f, 0f, 0.4f);
			GetComponent<WheelCarController> ().throttleTime *= 1f - Mathf.Clamp ((int)photonView.owner.customProperties ["engine"] * 0.02f, 0f, 0.4f);
		}
		
		if (photonView.owner.customProperties.ContainsKey ("brake")) {
			// The front brake torque is set from a 2000 base rather than multiplied, so brake 10
			// gives 2200 no matter what value the prefab had; SetBrakes then applies the new
			// values.
			GetComponent<Axles> ().frontAxle.brakeFrictionTorque = 2000f * (1f + (int)photonView.owner.customProperties ["brake"] * 0.01f);
			GetComponent<Axles> ().rearAxle.handbrakeFrictionTorque *= 1f + (int)photonView.owner.customProperties ["brake"] * 0.01f;
			GetComponent<MobileArrowCarController> ().brakesTime *= 1f - Mathf.Clamp ((int)photonView.owner.customProperties ["brake"] * 0.02f, 0f, 0.4f);
			GetComponent<MobileCarController> ().brakesTime *= 1f - Mathf.Clamp ((int)photonView.owner.customProperties ["brake"] * 0.02f, 0f, 0.4f);
			GetComponent<WheelCarController> ().brakesTime *= 1f - Mathf.Clamp ((int)photonView.owner.customProperties ["brake"] * 0.02f, 0f, 0.4f);
			GetComponent<CarDynamics> ().SetBrakes ();
		}

		if (photonView.owner.customProperties.ContainsKey ("handle")) {
			// Steering angle comes from a base of 23 degrees, so handle 10 gives 25.3;
			// SetWheelsParams applies it to the wheels.
			GetComponent<Axles> ().frontAxle.maxSteeringAngle = 23f * (1f + (int)photonView.owner.customProperties ["handle"] * 0.01f);
			GetComponent<CarDynamics> ().SetWheelsParams ();
		}
	}

	/// <summary>
	/// Per-frame upkeep: runs the shared countdown, checks the hold-time limit, turns the label and
	/// bar toward the camera, updates the mode 5/7 indicators, follows waypoints in modes 0/1 and
	/// plays the fire effect.
	/// </summary>
	private void Update ()
	{
		if (timeWaitCrown > 0f) {
			timeWaitCrown -= Time.deltaTime;
		}
		// When the countdown ends, the puncture on both rear wheels is cleared, however the
		// countdown was started.
		if (tireRuncture && timeWaitCrown <= 0f) {
			tireRuncture = false;
			GetComponent<Axles> ().rearAxle.leftWheel.tirePuncture = false;
			GetComponent<Axles> ().rearAxle.rightWheel.tirePuncture = false;
		}

		// The owner ends the round at 120 seconds and remote copies at 130, so normally the
		// owner's client triggers the end first.
		if (timeWithCrown >= 120f && photonView.isMine || timeWithCrown >= 130f && !photonView.isMine) {
			if ((int)PhotonNetwork.room.customProperties ["mode"] == 2) {
				CrownView.instance.CallEnd ();
			} else if ((int)PhotonNetwork.room.customProperties ["mode"] == 3){
				BombView.instance.CallEnd ();
			}
		}

		if (cloneLabel != null) {
			// Looking at the point mirrored away from the camera points the label's forward axis
			// away from the viewer, which keeps the TextMesh readable.
			cloneLabel.transform.LookAt (2f * cloneLabel.transform.position - Camera.main.transform.position);
		}

		if (cloneLine != null) {
			cloneLine.transform.LookAt (2f * cloneLine.transform.position - Camera.main.transform.position);
			if ((int)PhotonNetwork.room.customProperties ["mode"] == 5) {
				// The marker shows on remote non-cop cars whose counter is above their lap count.
				if (currentPathObj > currentLap && !isCop && !photonView.isMine) {
					cloneLine.GetComponent<PlayerLine> ().wanted.SetActive (true);
				} else {
					cloneLine.GetComponent<PlayerLine> ().wanted.SetActive (false);
				}
			} else if ((int)PhotonNetwork.room.customProperties ["mode"] == 7) {
				cloneLine.GetComponent<PlayerLine> ().hp = currentPathObj;
				cloneLine.GetComponent<PlayerLine> ().Show ();
			}
		}

		if (PhotonNetwork.inRoom) {
			if((int)PhotonNetwork.room.customProperties ["mode"] == 0 || (int)PhotonNetwork.room.customProperties ["mode"] == 1)
				UpdatePath();
		}

		// The fire effect is created the first time it is needed and then only played or stopped.
		if ((int)PhotonNetwork.room.customProperties ["mode"] == 7 && lastFlameContact + 3 > Time.time) {
			if (carOnFire == null) {
				carOnFire = Instantiate(CarnageView.instance.carOnFireParticle, transform.position + transform.up * 0.8f, Quaternion.identity, transform);
			}
			carOnFire.GetComponent<ParticleSystem> ().Play ();
		} else if (carOnFire) {
			carOnFire.GetComponent<ParticleSystem> ().Stop ();
		}
	}
	
	/// <summary>
	/// Records velocity for every car. Remote cars are also moved toward the streamed state here,
	/// and their wheel physics is toggled by distance from the camera.
	/// </summary>
	private void FixedUpdate()
	{
		if (!_rigidbody)
		{
			_rigidbody = GetComponent<Rigidbody>();
		}

		lastVelocity = _rigidbody.velocity;

		if (!photonView.isMine)
		{
			Quaternion rotation = Quaternion.Euler(rot);
			// If the received pose would overlap the local car's "RacingPersonal" colliders, the
			// remote car keeps its current place for this step.
			if (OverlapBox4(pos, trigger.GetComponent<BoxCollider>().size / 2, rotation, 1 << LayerMask.NameToLayer("RacingPersonal"))) {
				return;
			}
			
			// The target is extrapolated by the packet gap. The car is blended only when it is
			// closer to pos than half the speed: at 20 m/s it blends within 10 m and snaps beyond
			// that, and with zero velocity it always snaps.
			Vector3 position = pos + vel * timeDif;
			
			//Interpolate
			if (Vector3.Distance(transform.position, pos) < vel.magnitude * 0.5f)
			{
				transform.position = Vector3.Lerp(transform.position, position, Time.fixedDeltaTime * 1.5f);
				transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.fixedDeltaTime * 1.5f);
			}
			else
			{
				transform.position = pos;
				transform.rotation = rotation;
			}

			// Remote cars more than 200 units from the camera have wheel physics turned off on all
			// four wheels, and it is turned back on once they come nearer.
			Vector3 posDif = transform.position - CarCameras.instance.transform.position;
			float magDif = Mathf.Abs (posDif.magnitude);
			if (magDif > 200f) {
				if (!disablePhysics) {
					GetComponent<Axles> ().frontAxle.leftWheel.disablePhysics = true;
					GetComponent<Axles> ().frontAxle.rightWheel.disablePhysics = true;
					GetComponent<Axles> ().rearAxle.leftWheel.disablePhysics = true;
					GetComponent<Axles> ().rearAxle.rightWheel.disablePhysics = true;
					disablePhysics = true;
				}
			} else if (disablePhysics) {
				GetComponent<Axles> ().frontAxle.leftWheel.disablePhysics = false;
				GetComponent<Axles> ().frontAxle.rightWheel.disablePhysics = false;
				GetComponent<Axles> ().rearAxle.leftWheel.disablePhysics = false;
				GetComponent<Axles> ().rearAxle.rightWheel.disablePhysics = false;
				disablePhysics = false;
			}
		}
	}

	/// <summary>
	/// Only the owner advances waypoints. It measures distance in the car's local space, wraps to
	/// index 0 with a new lap after the last waypoint (index 9 of 10 goes to 0, lap + 1), and sends
	/// both values to the others.
	/// </summary>
	public void UpdatePath ()
	{
		Vector3 newPos = new Vector3 (path [currentPathObj].position.x, transform.position.y, path [currentPathObj].position.z);
		Vector3 vect = transform.InverseTransformPoint(newPos);
		float dist = vect.magnitude;
		if (dist < distFromPath && photonView.isMine) {
			currentPathObj += 1;
			if (currentPathObj >= path.Length) {
				currentPathObj = 0;
				currentLap += 1;
			}
			photonView.RPC ("SetPath", PhotonTargets.Others, currentLap, currentPathObj);
		}
	}

	/// <summary>
	/// Raises the counter locally and pushes the new value to other clients; the overload below
	/// sets an absolute value instead.
	/// </summary>
	public void UpdateCoins ()
	{
		currentPathObj++;
		photonView.RPC ("SetCoins", PhotonTargets.Others, currentPathObj);
	}
	public void UpdateCoins (int c)
	{
		currentPathObj = c;
		photonView.RPC ("SetCoins", PhotonTargets.Others, currentPathObj);
	}

	/// <summary>
	/// Raises currentLap locally and sends it to the others with SetBusted.
	/// </summary>
	public void UpdateBusted ()
	{
		currentLap += 1;
		photonView.RPC ("SetBusted", PhotonTargets.Others, currentLap);
	}

	/// <summary>
	/// Starts the 60-second shared countdown, then spawns spikes on every client through AddSpikes.
	/// </summary>
	public void ThrowSpikes ()
	{
		timeWaitCrown = 60f;
		photonView.RPC ("AddSpikes", PhotonTargets.All);
	}

	/// <summary>
	/// Spawns a networked "Block" 3.5 units behind the car through PhotonNetwork.Instantiate.
	/// </summary>
	public void ThrowBlock ()
	{
		PhotonNetwork.Instantiate ("Block", transform.localPosition - transform.forward * 3.5f, transform.rotation, 0);
	}

	/// <summary>
	/// Ignored while a puncture is active; otherwise every client applies a puncture lasting this
	/// instance's puncturecd.
	/// </summary>
	public void TirePuncture ()
	{
		if (!tireRuncture) {
			photonView.RPC ("SetTirePuncture", PhotonTargets.All, puncturecd);
		}
	}
	
	/// <summary>
	/// Writing and reading must serialize the same ten fields in the same order, or remote copies
	/// would read values into the wrong fields.
	/// </summary>
	public void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{
		// The owner takes inputs from whichever controller controlType selects, so remote copies
		// receive the inputs of the scheme the player actually uses.
		if (stream.isWriting)
		{
			pos = transform.localPosition;
			rot = transform.localRotation.eulerAngles;
			vel = _rigidbody.velocity;
			rpm = GetComponent<Drivetrain>().rpm;
			gear = GetComponent<Drivetrain> ().gear;
			
			throttleInput = 0;
			brakeInput = 0;
			steerInput = 0;
			handbrakeInput = 0;

			angVel = _rigidbody.angularVelocity;

			if (controlType == 1) {
				throttleInput = GetComponent<MobileArrowCarController>().throttleInput;
				brakeInput = GetComponent<MobileArrowCarController>().brakeInput;
				steerInput = GetComponent<MobileArrowCarController>().steerInput;
				handbrakeInput = GetComponent<MobileArrowCarController>().handbrakeInput;
			} else if (controlType == 0) {
				throttleInput = GetComponent<MobileCarController>().throttleInput;
				brakeInput = GetComponent<MobileCarController>().brakeInput;
				steerInput = GetComponent<MobileCarController>().steerInput;
				handbrakeInput = GetComponent<MobileCarController>().handbrakeInput;
			} else {
				throttleInput = GetComponent<WheelCarController>().throttleInput;
				brakeInput = GetComponent<WheelCarController>().brakeInput;
				steerInput = GetComponent<WheelCarController>().steerInput;
				handbrakeInput = GetComponent<WheelCarController>().handbrakeInput;
			}
				
			stream.Serialize(ref pos);
			stream.Serialize(ref rot);
			stream.Serialize(ref vel);
			stream.Serialize (ref rpm);
			stream.Serialize (ref gear);
			stream.Serialize (ref throttleInput);
			stream.Serialize(ref brakeInput);
			stream.Serialize(ref steerInput);
			stream.Serialize(ref handbrakeInput);
			stream.Serialize(ref angVel);
		}
		else
		{
			try
			{
				// The gap between consecutive packets is what FixedUpdate multiplies by velocity
				// to extrapolate.
				timeDif = (float) (info.timestamp - lastTimestamp);
				lastTimestamp = info.timestamp;
				
				// Fields are reset before reading, so a failed read leaves zeros instead of stale
				// data.
				pos = Vector3.zero;
				rot = Vector3.zero;
				vel = Vector3.zero;
				rpm = 0f;
				gear = 0;
				
				throttleInput = 0f;
				brakeInput = 0f;
				steerInput = 0f;
				handbrakeInput = 0f;
				
				angVel = Vector3.zero;
				
				stream.Serialize(ref pos);
				stream.Serialize(ref rot);
				stream.Serialize(ref vel);
				stream.Serialize (ref rpm);
				stream.Serialize (ref gear);
				stream.Serialize (ref throttleInput);
				stream.Serialize(ref brakeInput);
				stream.Serialize(ref steerInput);
				stream.Serialize(ref handbrakeInput);
				stream.Serialize(ref angVel);

				if (!photonCarController)
				{
					photonCarController = GetComponent<PhotonCarConroller>();
				}
				// Received inputs go to PhotonCarConroller, so the remote car's controller gets
				// the owner's inputs.
				photonCarController.nowThrottle = throttleInput;
				photonCarController.nowBrake = brakeInput;
				photonCarController.nowSteer = steerInput;
				photonCarController.nowHandbrake = handbrakeInput;

				// A float equals itself unless it is NaN, so NaN values are never written into the
				// rigidbody or the drivetrain.
				if (vel.x == vel.x && vel.y == vel.y && vel.z == vel.z) {
					_rigidbody.velocity = vel;
				}

				if (angVel.x == angVel.x && angVel.y == angVel.y && angVel.z == angVel.z) {
					_rigidbody.angularVelocity = angVel;
				}

				if (rpm == rpm) {
					GetComponent<Drivetrain> ().rpm = rpm;	
				}

				if (gear == gear) {
					GetComponent<Drivetrain> ().gear = gear;
				}
			}
			catch (Exception)
			{
				// Any failure during the read is caught and logged, and the packet is dropped.
				print("LerpCar Exception");
			}
		}
	}

	/// <summary>
	/// Tests two spheres of radius bounds.x placed along the car's forward axis at either end of
	/// the box; it only tests when the box is longer than it is wide.
	/// </summary>
	private bool OverlapBox2(Vector3 pos, Vector3 bounds, Quaternion rot, int layerMask)
	{
		bool result = false;
		float radius = bounds.x;
		if (bounds.z > radius)
		{
			result = result || Physics.CheckSphere(pos + transform.forward * (bounds.z - radius), radius, layerMask);
			result = result || Physics.CheckSphere(pos + transform.forward * (-bounds.z + radius), radius, layerMask);
		}
		return result;
	}
	/// <summary>
	/// Approximates the box with one sphere of radius bounds.x at the centre and four half-radius
	/// spheres near the corners, returning on the first hit. For bounds (1, 0.5, 2), the corner
	/// spheres have radius 0.5 and sit 1.5 forward or back and 0.5 to each side. It returns false
	/// when bounds.z is not greater than bounds.x.
	/// </summary>
	private bool OverlapBox4(Vector3 pos, Vector3 bounds, Quaternion rot, int layerMask)
	{
		bool result = false;
		float radius = bounds.x;
		if (bounds.z > radius) {
			result = result || Physics.CheckSphere (pos, radius, layerMask);
			if (result) {
				return result;
			}
			result = result || Physics.CheckSphere (pos + transform.forward * (bounds.z - radius / 2f) + transform.right * (radius / 2f), radius / 2f, layerMask);
			if (result) {
				return result;
			}
			result = result || Physics.CheckSphere (pos + transform.forward * (bounds.z - radius / 2f) - transform.right * (radius / 2f), radius / 2f, layerMask);
			if (result) {
				return result;
			}
			result = result || Physics.CheckSphere (pos + transform.forward * (-bounds.z + radius / 2f) + transform.right * (radius / 2f), radius / 2f, layerMask);
			if (result) {
				return result;
			}
			result = result || Physics.CheckSphere (pos + transform.forward * (-bounds.z + radius / 2f) - transform.right * (radius / 2f), radius / 2f, layerMask);
		}
		return result;
	}

	/// <summary>
	/// Ghost cars take no change. A negative amount records the time of damage, and the result is
	/// clamped to 0–100 and sent to the others.
	/// </summary>
	public void UpdateHP(int damage)
	{
		if (!isGhost) {
			if (damage < 0) {
				CarnageView.instance.lastDamageTime = Time.time;
			}
			currentPathObj = Mathf.Clamp (currentPathObj + damage, 0, 100);
			photonView.RPC ("SetCoins", PhotonTargets.Others, currentPathObj);
		}
	}

	/// <summary>
	/// Every client stores the time, so each one shows the fire effect for the next 3 seconds.
	/// </summary>
	[PunRPC]
	public void FlameCar()
	{
		lastFlameContact = Time.time;
	}

	/// <summary>
	/// Sends the hit to all clients, and each one runs the RPC overload below with the shooter as
	/// sender.
	/// </summary>
	public void MakeMinigunDamage(Vector3 dif)
	{
		photonView.RPC ("MakeMinigunDamage", PhotonTargets.All, dif);
	}

	[PunRPC]
	public void MakeMinigunDamage(Vector3 dif, PhotonMessageInfo info)
	{
		if (!isGhost) {
			if (photonView.isMine) {
				CarnageView.instance.lastDamage = info.sender;
				CarnageView.instance.lastDamageTime = Time.time;
			}
			// Each hit removes 5, never going below 0. Every client does this, so the value stays
			// the same everywhere without an extra SetCoins.
			int curPath = Mathf.Clamp (currentPathObj - 5, 0, 100);
			if (photonView.isMine) {
				// The shooter gets only the amount actually removed; at a counter of 3 that is 3
				// points, not 5.
				CarnageView.instance.photonView.RPC ("AddPoints", info.sender, currentPathObj - curPath);

				GameObject soundGO = new GameObject("minigunHit");
				AudioSource source = soundGO.AddComponent<AudioSource>();
				soundGO.AddComponent<AutoDestroy>();
				// The stereo pan follows the hit offset's x, and the shake direction follows its
				// sign.
				source.panStereo = dif.x;
				source.spatialBlend = 0f;
				source.clip = CarnageView.instance.minigunHitSound;
				source.Play();

				if (bulletSparks == null) {
					bulletSparks = (GameObject)Instantiate(CarnageView.instance.bulletSparks, transform.position + dif, Quaternion.identity, transform);
				}
				bulletSparks.transform.localPosition = dif;
				foreach (LerpCar lc in CarnageView.instance.listCars) {
					if (lc.photonView.owner == info.sender) {
						bulletSparks.transform.LookAt (lc.transform);
					}
				}
				bulletSparks.GetComponent<ParticleSystem>().Emit(6);

				CameraEffect.Shake(new Vector3 (0f, 0f, -Mathf.Sign (dif.x) / 25f));
			}
			currentPathObj = curPath;
		}
	}

	/// <summary>
	/// Applies the lap and counter sent by UpdatePath or AskForCoinsBusted.
	/// </summary>
	[PunRPC]
	public void SetPath (int lap, int obj)
	{
		currentPathObj = obj;
		currentLap = lap;
	}

	[PunRPC]
	public void SetCoins (int obj)
	{
		currentPathObj = obj;
	}

	[PunRPC]
	public void SetBusted (int obj)
	{
		currentLap = obj;
	}

	/// <summary>
	/// Runs on the owner and replies only to the player who asked.
	/// </summary>
	[PunRPC]
	public void AskForCoins (PhotonPlayer player)
	{
		photonView.RPC ("SetCoins", player, currentPathObj);
	}

	[PunRPC]
	public void AskForCoinsBusted (PhotonPlayer player)
	{
		photonView.RPC ("SetPath", player, currentLap, currentPathObj);
	}

	[PunRPC]
	void PoliceSiren (bool sOn)
	{
		policeSirenOn = sOn;
	}

	/// <summary>
	/// Each client spawns its own local spikes object 3 units behind the car.
	/// </summary>
	[PunRPC]
	void AddSpikes ()
	{
		Instantiate (spikes, transform.localPosition - transform.forward * 3, transform.rotation);
	}

	/// <summary>
	/// Sets the puncture on both rear wheels and starts the shared countdown that Update uses to
	/// clear it; the sound flag is reset so the effect can play again.
	/// </summary>
	[PunRPC]
	void SetTirePuncture (float pcd)
	{
		tireRuncture = true;
		tireRunctureSoundPlayed = false;

		timeWaitCrown = pcd;
		GetComponent<Axles> ().rearAxle.leftWheel.tirePuncture = true;
		GetComponent<Axles> ().rearAxle.rightWheel.tirePuncture = true;
	}

	/// <summary>
	/// Toggles from the current state and buffers the RPC so players who join later get the latest
	/// siren state; it returns the new state.
	/// </summary>
	public bool PoliceSiren ()
	{
		bool sirenOn = !policeSirenOn;
		photonView.RPC ("PoliceSiren", PhotonTargets.AllBuffered, sirenOn);
		return sirenOn;
	}

	/// <summary>
	/// Moves the car, its skin parts, plates, flames and weapons between "GhostPreview" and their
	/// normal layers. Turning ghost mode on schedules UnsetGhost after 10 seconds.
	/// </summary>
	public void SetGhost (bool ig)
	{
		isGhost = ig;
		// The normal layer is "RacingPersonal" for the local car and scene objects and "Player"
		// for other players' cars, matching the layers set in Start.
		int originalLayer = LayerMask.NameToLayer ("RacingPersonal");
		if (!photonView.isMine && !photonView.isSceneView) {
			originalLayer = LayerMask.NameToLayer ("Player");
		}

		// Resetting the shared countdown also ends any puncture on the next Update.
		timeWaitCrown = 0f;

		trigger.gameObject.layer = (isGhost ? LayerMask.NameToLayer ("GhostPreview") : originalLayer);
		triggerChase.gameObject.layer = (isGhost ? LayerMask.NameToLayer ("GhostPreview") : LayerMask.NameToLayer ("Default"));
		foreach (var element in colliders) {
			element.gameObject.layer = (isGhost ? LayerMask.NameToLayer ("GhostPreview") : originalLayer);
		}
		if (carSkin.spawnObjects) {
			foreach (var element in carSkin.tempGO) {
				element.layer = isGhost ? LayerMask.NameToLayer ("GhostPreview") : LayerMask.NameToLayer ("Player");
			}
		}
		foreach (var element in carSkin.skins[carSkin.selectedSkin].objectsToEnable) {
			if (isGhost) {
				element.layer = LayerMask.NameToLayer("GhostPreview");
			} else {
				element.gameObject.layer = LayerMask.NameToLayer ("Player");
			}
		}

		if (carSkin.skins [carSkin.selectedSkin].plates != null) {
			if (carSkin.skins [carSkin.selectedSkin].plates.plateF != null) {
				carSkin.skins [carSkin.selectedSkin].plates.plateF.layer = isGhost ? LayerMask.NameToLayer ("GhostPreview") : LayerMask.NameToLayer ("Player");
				carSkin.skins [carSkin.selectedSkin].plates.plateFReg.layer = isGhost ? LayerMask.NameToLayer ("GhostPreview") : LayerMask.NameToLayer ("Player");
			}
			if (carSkin.skins [carSkin.selectedSkin].plates.plateR != null) {
				carSkin.skins [carSkin.selectedSkin].plates.plateR.layer = isGhost ? LayerMask.NameToLayer ("GhostPreview") : LayerMask.NameToLayer ("Player");
				carSkin.skins [carSkin.selectedSkin].plates.plateRReg.layer = isGhost ? LayerMask.NameToLayer ("GhostPreview") : LayerMask.NameToLayer ("Player");
			}
		}

		if (flamePS) {
			flamePS.gameObject.layer = isGhost ? LayerMask.NameToLayer ("GhostPreview") : LayerMask.NameToLayer ("Player");
		}
		if (flamePS2) {
			flamePS2.gameObject.layer = isGhost ? LayerMask.NameToLayer ("GhostPreview") : LayerMask.NameToLayer ("Player");
		}

		if (minigun != null && rocket != null) {
			foreach (var element in minigun.GetComponentsInChildren<Transform>(true))
			{
				element.gameObject.layer = isGhost ? LayerMask.NameToLayer ("GhostPreview") : originalLayer;
			}
			foreach (var element in rocket.GetComponentsInChildren<Transform>(true))
			{
				element.gameObject.layer = isGhost ? LayerMask.NameToLayer ("GhostPreview") : originalLayer;
			}
		}

		if (isGhost) {
			Invoke ("UnsetGhost", 10f);
		}
	}

	private void UnsetGhost ()
	{
		SetGhost (false);
	}

	/// <summary>
	/// Valid only when the skin list exists and the index is in range.
	/// </summary>
	private bool IsSkinIndex (int s)
	{
		return carSkin.skins != null && s >= 0 && s < carSkin.skins.Count ();
	}

	/// <summary>
	/// Rejects bad indices, then swaps the skin and reapplies the owner's plates, since the new
	/// skin has its own plate objects.
	/// </summary>
	[PunRPC]
	void SetNewSkinRPC (int s)
	{
		if (!IsSkinIndex (s)) {
			return;
		}
		carSkin.RemoveSkin ();
		carSkin.selectedSkin = s;
		carSkin.SetSkin ();
		if (photonView.owner.customProperties.ContainsKey ("plate") && photonView.owner.customProperties.ContainsKey ("region")) {
			carSkin.SetPlates (photonView.owner.customProperties ["plate"].ToString (), photonView.owner.customProperties ["region"].ToString ());
		}
	}

	/// <summary>
	/// Buffered for all clients, so players who join later also see the chosen skin.
	/// </summary>
	public void SetNewSkin (int s)
	{
		photonView.RPC ("SetNewSkinRPC", PhotonTargets.AllBuffered, s);
	}
}
