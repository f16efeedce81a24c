/*
 * Spawns and supervises the local player's networked car for a match, with the integer room
 * property "mode" deciding most behaviour. Update does nothing useful until Photon reports the
 * client as joined. It then instantiates, once, the prefab chosen by the saved car index at a
 * start point, caches the car's transform, rigidbody and axles, and wires the camera, skidmarks,
 * touch controls and the spikes/block counters to it. FixedUpdate turns the rigidbody into the
 * shown speed, remembers the last level grounded pose and respawns there when the car stays tipped
 * or falls. Update scores drifts in mode 1 and refills spikes and blocks in mode 5. The remaining
 * public methods are UI handlers for cameras, screenshots posted to VK through a chain of
 * callbacks, friend, claim and ban cloud-script calls, and exit, which may show an interstitial
 * before loading the Garage scene.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;
using com.playGenesis.VkUnityPlugin;
using SimpleJSON;
using PlayFab;
using PlayFab.ClientModels;
using System.Text;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
/// <summary>
/// Implements IInterstitialAdListener so that ExitGame can register this object for the ad
/// callbacks, of which only the shown callback does anything.
/// </summary>
public class CarSpawner : MonoBehaviour, IInterstitialAdListener {
	/// <summary>
	/// Assigned in Awake, so it holds the most recently awoken spawner and other scripts can reach
	/// it without a reference.
	/// </summary>
	public static CarSpawner instance;

	/// <summary>
	/// Indexed by the saved "selectedCar" value, and each entry is passed as a prefab name to
	/// PhotonNetwork.Instantiate. The numbered comments must stay in step with the saved indices,
	/// and an index outside 0..16 throws at spawn time.
	/// </summary>
	public static string[] carPrefabs = 
	{
		//0
		"VAZ_2106",
		//1
		"LADA_Priora",
		//2
		"GAZ_21",
		//3
		"Moskvich",
		//4
		"VAZ_2114",
		//5
		"Niva",
		//6
		"LADA_Vesta",
		//7
		"VAZ_2107",
		//8
		"GAZ_24",
		//9
		"VAZ_2104",
		//10
		"VAZ_21099",
		//11
		"VAZ_2101",
		//12
		"VAZ_1111",
		//13
		"VAZ_2110",
		//14
		"VAZ_2112",
		//15
		"Marussia",
		//16
		"GAZ_3102"
	};
	
	/// <summary>
	/// Shown speed, set each physics step as rigidbody speed times 2.5, rounded. For example 20
	/// units/s shows 50. It drops to 0 whenever the client is not in a room.
	/// </summary>
	[HideInInspector]
	public ObscuredInt speed = 0;
	/// <summary>
	/// In mode 5, a shown speed at or above this value while all four wheels touch ground sets
	/// speeding.
	/// </summary>
	public int speedLimit = 90;
	[HideInInspector]
	public ObscuredBool finished = false;
	public Collider colliderToCheck;
	[HideInInspector]
	public GameObject clone;
	/// <summary>
	/// Grows only while all wheels are grounded, by distance travelled divided by 2000. ExitGame
	/// multiplies it by 100 before reporting, so 1000 units driven becomes 0.5 here and 50 in the
	/// report.
	/// </summary>
	ObscuredFloat totalDistance;
	
	Transform _cloneTransform;
	Axles _cloneAxles;
	Rigidbody _cloneRigidbody;
	
	ObscuredInt selectedCar;
	
	/// <summary>
	/// Pose that Respawn restores. It starts at the spawn point and FixedUpdate moves it to the
	/// car's current pose whenever the car is almost level and fully grounded.
	/// </summary>
	public Vector3 resetPosition;
	public Vector3 resetRotation;
	/// <summary>
	/// Stuck timer, filled by FixedUpdate at rates that depend on tilt. Once it passes respTime the
	/// car respawns, and Respawn sets it back to 0.
	/// </summary>
	public float time;
	/// <summary>
	/// Seconds of being stuck before an automatic respawn; Start raises it to 8 on map 6.
	/// </summary>
	float respTime = 4f;
	/// <summary>
	/// Height below which FixedUpdate respawns the car at once, whatever the stuck timer says.
	/// </summary>
	public float fallBelow;
	/// <summary>
	/// Start points indexed by the saved "startPlace", or by a random index in modes 4 and 5.
	/// </summary>
	public GameObject[] respawnPosition;
    public GameObject[] respawnPositionArena;

    /// <summary>
    /// Makes sure the spawn block in Update runs only once, on the first frame spent in a joined
    /// room.
    /// </summary>
    public bool spawned;
	public bool gameStarted;
	/// <summary>
	/// Camera slot used by ChangeCamera: 0 follow, 1 and 2 mounts on the car, 3 touch pinch, 4 look
	/// at ball, which is reachable only in mode 6. FixedUpdate adjusts the follow camera only in
	/// slot 0.
	/// </summary>
	int camPos;
	
	[HideInInspector]
	public VkApi vkapi;
	/// <summary>
	/// Starts true so that Update posts nothing. PostVK clears it, and the first Update with a
	/// logged-in VK user starts the upload chain and sets it again, so each request posts once.
	/// </summary>
	bool postedVK = true;
	/// <summary>
	/// Latest screenshot, stored by NewScreenshot and encoded to JPG in OnVKGetUploadURL, so a
	/// screenshot must exist before PostVK is used.
	/// </summary>
	Texture2D tempTexture;

	/// <summary>
	/// Set by onInterstitialShown and consumed in the next Update, which loads the Garage scene.
	/// </summary>
	bool interstitialShown;
	
	private void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start () {
		// Stops Photon from dispatching incoming messages; nothing in this class turns dispatch
		// back on.
		PhotonNetwork.isMessageQueueRunning = false;
		selectedCar = ObscuredPrefs.GetInt("selectedCar");
		vkapi = VkApi.VkApiInstance;
		// The unboxing cast throws if the room lacks the property or it is not an int; the same
		// holds everywhere "map" or "mode" is read.
		if (((int)PhotonNetwork.room.customProperties["map"]) == 6) {
			respTime = 8f;
		}
		// Mode 6 starts on camera slot 4, the look-at-ball view, so FixedUpdate leaves the follow
		// distance alone.
		if (((int)PhotonNetwork.room.customProperties["mode"]) == 6) {
			camPos = 4;	
			CarCameras.instance.mycamera = CarCameras.Cameras.LookAtBall;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The flag is cleared before loading so the Garage scene is requested only once. The
		// message queue is paused the same way as in ExitGame's no-ad path.
		if (interstitialShown) {
			interstitialShown = !interstitialShown;
			if(PhotonNetwork.connected){
				PhotonNetwork.isMessageQueueRunning = false;
			}
			SceneManager.LoadScene("Garage");
		}
		
		// Everything below needs a joined room, including the spawned clone; until then only the
		// interstitial check above runs.
		if (PhotonNetwork.connectionStateDetailed != ClientState.Joined) {
			return;	
		}
		
		if (!spawned) {
			spawned = true;
			int pos = ObscuredPrefs.GetInt ("startPlace");
			
			// Mode 6 splits teams by start place: places 0 to 2 join red and every other place
			// joins blue, so place 4 goes to blue. The team is written only when it differs.
			if(((int)PhotonNetwork.room.customProperties["mode"]) == 6){
				if(pos < 3){
					if(PhotonNetwork.player.GetTeam() != PunTeams.Team.red){
						PhotonNetwork.player.SetTeam(PunTeams.Team.red);
					}
				}else{
					if(PhotonNetwork.player.GetTeam() != PunTeams.Team.blue){
						PhotonNetwork.player.SetTeam(PunTeams.Team.blue);
					}
				}
			}
			
			// Modes 4 and 5 ignore the saved start place and overwrite pos with a random index, so
			// the reset point below matches the random spawn.
			if(((int)PhotonNetwork.room.customProperties["mode"]) == 4 || ((int)PhotonNetwork.room.customProperties["mode"]) == 5){
				pos = UnityEngine.Random.Range(0, respawnPosition.Length);
				clone = PhotonNetwork.Instantiate(carPrefabs[selectedCar], respawnPosition[pos].transform.position, respawnPosition[pos].transform.rotation, 0);
			}else{
                if (respawnPositionArena.Length > 0)
                {
                    // Arena start points are used only in modes 2, 3 and 7, and only when the
                    // scene provides any; pos indexes both arrays.
                    if (((int)PhotonNetwork.room.customProperties["mode"]) == 2 || ((int)PhotonNetwork.room.customProperties["mode"]) == 3 || ((int)PhotonNetwork.room.customProperties["mode"]) == 7)
                    {
                        clone = PhotonNetwork.Instantiate(carPrefabs[selectedCar], respawnPositionArena[pos].transform.position, respawnPositionArena[pos].transform.rotation, 0);
                    }
                    else
                    {
                        clone = PhotonNetwork.Instantiate(carPrefabs[selectedCar], respawnPosition[pos].transform.position, respawnPosition[pos].transform.rotation, 0);
                    }
                }
                else
                {
                    clone = PhotonNetwork.Instantiate(carPrefabs[selectedCar], respawnPosition[pos].transform.position, respawnPosition[pos].transform.rotation, 0);
                }
			}
			
			// The first reset pose is read from respawnPosition with the same index, whichever
			// array the car was spawned from.
			resetPosition = respawnPosition[pos].transform.position;
			resetRotation = respawnPosition[pos].transform.rotation.eulerAngles;
			
			
			_cloneTransform = clone.GetComponent<Transform>();
			_cloneRigidbody = clone.GetComponent<Rigidbody>();
			// The mass is kept so that FixedUpdate can rebuild the rigidbody with the same mass
			// after CheckBug destroys it.
			_cloneMass = _cloneRigidbody.mass;
			_cloneAxles = clone.GetComponent<Axles>();
			
			
			// The follow camera tracks the new car's transform.
			CarCameras.instance.target = _cloneTransform;
			
			clone.GetComponent<CarDynamics>().skidmarks = Skidmarks.instance;
			
			// Each of the three controller components on the car gets its button textures from the
			// shared UI, so every car prefab must carry all three or GetComponent returns null and
			// this throws.
			clone.GetComponent<MobileArrowCarController>().throttleButton.texture = UIObject.instance.setTouchThrottle;
			clone.GetComponent<MobileArrowCarController>().brakeButton.texture = UIObject.instance.setTouchBrake;
			clone.GetComponent<MobileArrowCarController>().handbrakeButton.texture = UIObject.instance.setTouchHandbrake;
			clone.GetComponent<MobileArrowCarController>().steerLeftButton.texture = UIObject.instance.setTouchLeft;
			clone.GetComponent<MobileArrowCarController>().steerRightButton.texture = UIObject.instance.setTouchRight;
			
			clone.GetComponent<MobileCarController>().throttleButton.texture = UIObject.instance.setAxThrottle;
			clone.GetComponent<MobileCarController>().brakeButton.texture = UIObject.instance.setAxBrake;
			clone.GetComponent<MobileCarController>().handbrakeButton.texture = UIObject.instance.setAxHandbrake;
			
			clone.GetComponent<WheelCarController>().throttleButton.texture = UIObject.instance.setWheelThrottle;
			clone.GetComponent<WheelCarController>().brakeButton.texture = UIObject.instance.setWheelBrake;
			clone.GetComponent<WheelCarController>().handbrakeButton.texture = UIObject.instance.setWheelHandbrake;
			clone.GetComponent<WheelCarController>().wheelButton = UIObject.instance.setWheelWheel;
			clone.GetComponent<WheelCarController>().cam = UIObject.instance.uiCam;
			
			// The per-skin upgrade levels are read from keys built as skin prefix, then the saved
			// selected skin index, then a suffix. The first key gives the block capacity directly.
			UIObject.instance.playerSpikesBlock.blocksMax = ObscuredPrefs.GetInt(clone.GetComponent<CarSkin>().obscuredSkinPrefix + ObscuredPrefs.GetInt("selectedSkin" + clone.GetComponent<CarSkin>().obscuredSelectedSkin) + "blockmax");
			// Spikes cooldown shrinks by 12 per upgrade level: level 3 gives 120 - 36 = 84.
			UIObject.instance.playerSpikesBlock.spikesCooldown = 120 - 12 * ObscuredPrefs.GetInt(clone.GetComponent<CarSkin>().obscuredSkinPrefix + ObscuredPrefs.GetInt("selectedSkin" + clone.GetComponent<CarSkin>().obscuredSelectedSkin) + "spikescd");
			// Block cooldown shrinks by 18 per level: level 5 gives 180 - 90 = 90. Init runs only
			// after all three values are set.
			UIObject.instance.playerSpikesBlock.blockCooldown = 180 - 18 * ObscuredPrefs.GetInt(clone.GetComponent<CarSkin>().obscuredSkinPrefix + ObscuredPrefs.GetInt("selectedSkin" + clone.GetComponent<CarSkin>().obscuredSelectedSkin) + "blockcd");
			UIObject.instance.playerSpikesBlock.Init();
			
			// Mode 1 flips TCS and ESP once at spawn, starting from whatever the car's controllers
			// had.
			if(((int)PhotonNetwork.room.customProperties["mode"]) == 1){
				SwitchTCS();
			}
		}
		
		// The upload starts here rather than in PostVK because login may finish later; Update
		// keeps checking until the user is logged in.
		if(vkapi.isUserLoggedIn && !postedVK){
			VKGetUploadURL();
			postedVK = true;
		}
		
		// The spikes and block logic below runs only for the cop car in mode 5.
		if(((int)PhotonNetwork.room.customProperties["mode"]) == 5 && clone.GetComponent<LerpCar>().isCop){
			// speedMore5 mirrors which action ThrowSpikes will take (spikes above 5, block below),
			// and Show runs only when that changes. A speed of exactly 5 changes nothing.
			if(speed > 5 && !UIObject.instance.playerSpikesBlock.speedMore5){
				UIObject.instance.playerSpikesBlock.speedMore5 = true;
				UIObject.instance.playerSpikesBlock.Show();
			}else if(speed < 5 && UIObject.instance.playerSpikesBlock.speedMore5){
				UIObject.instance.playerSpikesBlock.speedMore5 = false;
				UIObject.instance.playerSpikesBlock.Show();
			}
			
			// Spikes are held one at a time. When none are left and the wait has run out, one is
			// granted; otherwise the wait counts down and the fill display is updated.
			if(UIObject.instance.playerSpikesBlock.spikesCount == 0 && UIObject.instance.playerSpikesBlock.timeWaitSpikes <= 0f){
				UIObject.instance.playerSpikesBlock.spikesCount += 1;
				UIObject.instance.playerSpikesBlock.Show();
			}else if(UIObject.instance.playerSpikesBlock.timeWaitSpikes > 0f){
				UIObject.instance.playerSpikesBlock.timeWaitSpikes -= Time.deltaTime;
				UIObject.instance.playerSpikesBlock.UpdateFill();
			}
			
			// With blocksMax 0 no blocks are ever granted. An expired wait refills to the maximum.
			// When 2 are missing and at most one cooldown remains, one comes back; when 3 are
			// missing and at most two remain, one comes back. With cooldown 90 and three blocks
			// thrown (wait 270), a block returns at 180, another at 90 and the refill comes at 0.
			if(UIObject.instance.playerSpikesBlock.blocksMax > 0 && UIObject.instance.playerSpikesBlock.timeWaitBlock <= 0f){
				UIObject.instance.playerSpikesBlock.blocksCount = UIObject.instance.playerSpikesBlock.blocksMax;
				UIObject.instance.playerSpikesBlock.Show();
			}else if(UIObject.instance.playerSpikesBlock.blocksMax-UIObject.instance.playerSpikesBlock.blocksCount == 2 && UIObject.instance.playerSpikesBlock.timeWaitBlock <= UIObject.instance.playerSpikesBlock.blockCooldown){
				UIObject.instance.playerSpikesBlock.blocksCount += 1;
				UIObject.instance.playerSpikesBlock.Show();
			}else if(UIObject.instance.playerSpikesBlock.blocksMax-UIObject.instance.playerSpikesBlock.blocksCount == 3 && UIObject.instance.playerSpikesBlock.timeWaitBlock <= UIObject.instance.playerSpikesBlock.blockCooldown*2){
				UIObject.instance.playerSpikesBlock.blocksCount += 1;
				UIObject.instance.playerSpikesBlock.Show();
			}else if(UIObject.instance.playerSpikesBlock.timeWaitBlock > 0f){
				UIObject.instance.playerSpikesBlock.timeWaitBlock -= Time.deltaTime;
				UIObject.instance.playerSpikesBlock.UpdateFill();
			}
		}
		
		// Drift in drift arcade mode
		if(((int)PhotonNetwork.room.customProperties["mode"]) == 1 && !(bool)finished){
			// Drift scoring needs speed above 10 and all four wheels grounded; the grounded flag
			// comes from the last FixedUpdate.
			bool isDriftingNow = false;

			if (_cloneRigidbody.velocity.magnitude > 10f && allwheelsdown) {
				// Slip angle between the direction of travel and the car's nose. Angles of 10 or
				// less do not count as drifting.
				float angle = Vector3.Angle (clone.GetComponent<Rigidbody> ().velocity.normalized, clone.transform.forward);
				if (angle > 10) {
					// At 100 degrees or more the car is spinning, so the drift ends and its score
					// is banked.
					if (angle >= 100f) {
						DriftFail ();
					} else {
						// The sign of the cross product's vertical part tells which way the car
						// slides: +1 or -1.
						sbyte curr_drift_side = 1;
						if (Vector3.Cross (clone.GetComponent<Rigidbody> ().velocity.normalized, clone.transform.forward).y < 0f) {
							curr_drift_side = -1;
						}

						// Switching sides is allowed on the first slide (side 0) or once this side
						// earned at least 50 times the multiplier. With coef 2 that means 100
						// points; an earlier switch ends the drift. Each allowed switch raises the
						// multiplier, up to 5.
						if (drift_side != curr_drift_side) {
							if (drift_side == 0 || drift_score_this_side >= 50*drift_coef) {
								drift_side = curr_drift_side;
								if (drift_coef < 5) {
									drift_coef++;
								}
								drift_score_this_side = 0;

								if (drift_coef > 1) {
									UIObject.instance.driftUI.ShowCoef (drift_coef);
								}
							} else {
								DriftFail ();
							}
						} else {
							// Tells the UI that enough has been scored on this side for the next
							// switch to count as a combo.
							if (drift_score_this_side >= 50*drift_coef) {
								UIObject.instance.driftUI.ReadyForCombo ();
							}
						}

						// Points per second are multiplier times speed times angle divided by 50.
						// At 20 units/s, 30 degrees and coef 2, that is 2*20*30/50 = 24 per
						// second.
						drift_score += Time.deltaTime * drift_coef * _cloneRigidbody.velocity.magnitude * angle / 50f;
						drift_score_this_side += Time.deltaTime * drift_coef * _cloneRigidbody.velocity.magnitude * angle / 50f;
						// Real time is used so the 3-second grace below ignores time scale.
						drift_last_change = Time.realtimeSinceStartup;

						isDriftingNow = true;

						UIObject.instance.driftUI.ShowScore ((int)Mathf.Round (drift_score));
					}
				}
			}

			// After 3 seconds without drifting, any running drift is banked and reset.
			if (!isDriftingNow && drift_coef > 0 && drift_score > 0 && (Time.realtimeSinceStartup - drift_last_change) > 3f) {
				DriftFail ();
			}
		}
		
		// Rewritten every frame from the speed that FixedUpdate computes.
		UIObject.instance.speedLabel.text = speed.ToString() + " " + Localization.Get("GameSpeed");
	}
	
	/// <summary>
	/// Rigidbody mass saved at spawn and reapplied when FixedUpdate recreates the rigidbody.
	/// </summary>
	public float _cloneMass;
	
	/// <summary>
	/// True only when all four wheels report ground contact. It is written in FixedUpdate and read
	/// by Update for drift scoring.
	/// </summary>
	bool allwheelsdown;
	
	string debug1;
	
	// All our physics is done here. 

    void FixedUpdate() {
		// Rebuilds a rigidbody after CheckBug destroyed it, using the saved mass and
		// interpolation, continuous collision and no angular drag, and then lets CarDynamics
		// recompute the centre of mass.
		if (clone && !_cloneRigidbody) {
			_cloneRigidbody = clone.GetComponent<Rigidbody> ();
			if (!_cloneRigidbody) {
				_cloneRigidbody = clone.AddComponent<Rigidbody> ();	
			}
			_cloneRigidbody.mass = _cloneMass;
			_cloneRigidbody.angularDrag = 0f;
			_cloneRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			_cloneRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
			clone.GetComponent<CarDynamics> ().SetCenterOfMass ();
		}
		if (clone && PhotonNetwork.connected && PhotonNetwork.inRoom) {
			
			// update visible speed
			
			speed = (ObscuredInt)(Mathf.Round(_cloneRigidbody.velocity.magnitude * 2.5f));
			
			if(camPos == 0){
				// Follow distance grows with speed, 6 + v/14, clamped to the camera's limits: 28
				// units/s gives 8.
				CarCameras.instance.distance = Mathf.Clamp(6f + _cloneRigidbody.velocity.magnitude/14f, CarCameras.instance.distanceMin, CarCameras.instance.distanceMax);
				// Reversing on any of the three controllers above 5 units/s swings the follow
				// camera to face forward from behind the reversing car, with yaw 180.
				if ((clone.GetComponent<MobileCarController> ().reverse || clone.GetComponent<MobileArrowCarController> ().reverse || clone.GetComponent<WheelCarController> ().reverse) && _cloneRigidbody.velocity.magnitude > 5f){
					CarCameras.instance.yawAngle = 180;
				}else{
					CarCameras.instance.yawAngle = 0;
				}
			}
			
			if (!_cloneTransform) {
				_cloneTransform = clone.GetComponent<Transform>();
			};
			
			// fix position if car rolls up or down
			
			float rotationX = _cloneTransform.rotation.eulerAngles.x;
			// Euler angles come back in 0..360 and are mapped to -180..180, so a slight backward
			// tilt reads -1 rather than 359 and the sums below measure real tilt.
			if (rotationX > 180f){
				rotationX -= 360f;
			}
			
			float rotationZ = _cloneTransform.rotation.eulerAngles.z;
			if (rotationZ > 180f){
				rotationZ -= 360f;
			}
			
			allwheelsdown = false;
			
			if (!_cloneAxles) {
				_cloneAxles = clone.GetComponent<Axles>();
			}
			
			if(_cloneAxles.frontAxle.leftWheel.onGroundDown == true && _cloneAxles.frontAxle.rightWheel.onGroundDown == true && _cloneAxles.rearAxle.leftWheel.onGroundDown == true && _cloneAxles.rearAxle.rightWheel.onGroundDown == true){
				allwheelsdown = true;
			}
			
			// The reset pose only follows the car while pitch plus roll stays under 5 degrees with
			// all wheels down, so a respawn never restores a tipped pose.
			if(Mathf.Abs(rotationX) + Mathf.Abs(rotationZ) < 5f && allwheelsdown){
				resetPosition = _cloneTransform.position;
				resetRotation = _cloneTransform.rotation.eulerAngles;
			}
			
			// speeding is recomputed every physics step and is true only in mode 5.
			if(PhotonNetwork.inRoom && ((int)PhotonNetwork.room.customProperties["mode"]) == 5 && speed >= speedLimit && allwheelsdown){
				speeding = true;
			}else{
				speeding = false;
			}
			
			float totalRotation = Mathf.Abs(rotationX) + Mathf.Abs(rotationZ);
			
			// Worse tilt fills the stuck timer faster. Over 60 degrees while nearly stopped it
			// runs at full rate; at 50 degrees it runs at 1/1.5, so a 4-second limit takes 6
			// seconds. A slow airborne car also counts at full rate. Between 10 and 25 degrees the
			// timer holds, and under 10 it clears.
			if(totalRotation > 60f && _cloneRigidbody.velocity.magnitude < 4f){
				time += Time.deltaTime;
			}else if(totalRotation > 45f){
				time += Time.deltaTime / 1.5f;
			}else if(totalRotation > 30f){
				time += Time.deltaTime / 3f;
			}else if(totalRotation > 25f){
				time += Time.deltaTime / 6f;
			}else if(_cloneRigidbody.velocity.magnitude < 1f && !allwheelsdown){
				time += Time.deltaTime;
			}else{
				if(totalRotation < 10f){
					time = 0;
				}
			}
			
			if(time > respTime){
				// In mode 2 a car whose crown object is active is not respawned for being stuck,
				// though the height check below still applies.
				if(!(((int)PhotonNetwork.room.customProperties["mode"]) == 2 && clone.GetComponent<LerpCar>().myCrown.activeSelf)){
					Respawn();
				}
			}
			
			if(_cloneRigidbody.position.y < fallBelow){
				Respawn();
			}
			
			if(allwheelsdown){
				// Only distance driven with all wheels grounded counts toward the reported total.
				totalDistance += clone.GetComponent<Rigidbody>().velocity.magnitude * Time.deltaTime / 2000f;
			}
			// Runs last so a NaN produced by this step's physics is caught before the next one.
			CheckBug();
		}else{
			speed = 0;
		}
	}

	/// <summary>
	/// Adds the rounded drift score to the car owner's Photon score and clears every drift field.
	/// It also runs with a zero score, which adds nothing.
	/// </summary>
	public void DriftFail() {
		UIObject.instance.driftUI.AnimateScore ();
		clone.GetComponent<PhotonView> ().owner.SetScore (clone.GetComponent<PhotonView> ().owner.GetScore() + (int)Mathf.Round(drift_score));

		this.drift_side = 0;
		this.drift_coef = 0;
		this.drift_score = 0;
		this.drift_score_this_side = 0;
		this.drift_last_change = 0f;
	}
	
	/// <summary>
	/// Puts the car back at its saved start place, using an arena point in mode 7 when any exist.
	/// Before teleporting it clears gameStarted on all three controllers and sets the drivetrain to
	/// 1000 rpm in gear 0.
	/// </summary>
	public void Restart(){
        int pos = ObscuredPrefs.GetInt("startPlace");

        if (respawnPositionArena.Length > 0 && ((int)PhotonNetwork.room.customProperties["mode"]) == 7)
        {
            resetPosition = respawnPositionArena[pos].transform.position;
            resetRotation = respawnPositionArena[pos].transform.rotation.eulerAngles;
        }
        else
        {
            resetPosition = respawnPosition[pos].transform.position;
            resetRotation = respawnPosition[pos].transform.rotation.eulerAngles;
        }
		
		clone.GetComponent<MobileArrowCarController>().gameStarted = false;
		clone.GetComponent<MobileCarController>().gameStarted = false;
		clone.GetComponent<WheelCarController>().gameStarted = false;
		
		clone.GetComponent<Drivetrain>().rpm = 1000f;
		clone.GetComponent<Drivetrain>().gear = 0;
		Respawn();
	}
	
	/// <summary>
	/// Teleports the car to the reset pose raised by 0.1 and zeroes linear and angular velocity. It
	/// clears the stuck timer so FixedUpdate does not trigger another respawn straight away.
	/// </summary>
	void Respawn(){
		
		Quaternion resetTemp = new Quaternion();
		resetTemp.eulerAngles = resetRotation;
		_cloneTransform.position = resetPosition + new Vector3(0f, 0.1f, 0f);
		_cloneTransform.rotation = resetTemp;
		_cloneRigidbody.velocity = Vector3.zero;
		_cloneRigidbody.angularVelocity = Vector3.zero;
		time = 0f;
		
	}
	
	/// <summary>
	/// Uses respawnPositionArena without checking its length, then detaches the follow logic and
	/// fixes the camera to the given transform.
	/// </summary>
	public void FinishFootball(Transform cam){
		int pos = ObscuredPrefs.GetInt("startPlace");
		resetPosition = respawnPositionArena[pos].transform.position;
		resetRotation = respawnPositionArena[pos].transform.rotation.eulerAngles;
		Respawn();
		CarCameras.instance.enabled = false;
		CarCameras.instance.GetComponent<Transform>().SetParent(cam);
		CarCameras.instance.GetComponent<Transform>().localPosition = Vector3.zero;
		CarCameras.instance.GetComponent<Transform>().rotation = cam.rotation;
	}
	
	/// <summary>
	/// Selects camera slot cc by storing cc - 1, because ChangeCamera adds 1 first: cc = 3 stores
	/// 2, which becomes 3. A negative cc just advances one slot.
	/// </summary>
	public void ChangeCamera2(int cc){
		if(!clone){
			return;
		}
		if (cc >= 0) {
			camPos = cc = cc - 1;	
		}
		ChangeCamera();
	}
	
	/// <summary>
	/// Cycles camera slots 0 to 3, or 0 to 4 in mode 6, and returns without a spawned car. Slots 0,
	/// 3 and 4 keep CarCameras running under this object; slots 1 and 2 disable it and attach it to
	/// the car's camera mounts.
	/// </summary>
	public void ChangeCamera(){
		if(!clone){
			return;
		}
		camPos += 1;
		if(((int)PhotonNetwork.room.customProperties["mode"]) == 6){
			if(camPos > 4){
				camPos = 0;
			}
		}else{
			if(camPos > 3){
				camPos = 0;
			}
		}
		if(camPos == 0){
			UIObject.instance.pointsMenu.shotBtm.SetActive(false);
			CarCameras.instance.enabled = true;
			CarCameras.instance.GetComponent<Transform>().SetParent(this.transform);
			CarCameras.instance.mycamera = CarCameras.Cameras.SmoothLookAt;
		}else if(camPos == 1){
			CarCameras.instance.enabled = false;
			CarCameras.instance.GetComponent<Transform>().SetParent(clone.GetComponent<LerpCar>().camera[0]);
			CarCameras.instance.GetComponent<Transform>().localPosition = Vector3.zero;
			CarCameras.instance.GetComponent<Transform>().rotation = clone.GetComponent<LerpCar>().camera[0].rotation;
		}else if(camPos == 2){
			CarCameras.instance.enabled = false;
			CarCameras.instance.GetComponent<Transform>().SetParent(clone.GetComponent<LerpCar>().camera[1]);
			CarCameras.instance.GetComponent<Transform>().localPosition = Vector3.zero;
			CarCameras.instance.GetComponent<Transform>().rotation = clone.GetComponent<LerpCar>().camera[1].rotation;
		}
		if(camPos == 3){
			// The screenshot button is shown only in the touch pinch slot; slots 0 and 4 hide it.
			UIObject.instance.pointsMenu.shotBtm.SetActive(true);
			CarCameras.instance.enabled = true;
			CarCameras.instance.GetComponent<Transform>().SetParent(this.transform);
			CarCameras.instance.mycamera = CarCameras.Cameras.TouchPinch;
		}
		if(camPos == 4){
			UIObject.instance.pointsMenu.shotBtm.SetActive(false);
			CarCameras.instance.enabled = true;
			CarCameras.instance.GetComponent<Transform>().SetParent(this.transform);
			CarCameras.instance.mycamera = CarCameras.Cameras.LookAtBall;
		}
	}
	
	/// <summary>
	/// Keeps the texture for a later VK post and shows a 540-wide preview whose height follows the
	/// screen's aspect with integer division: 1920x1080 gives 540*1080/1920 = 303. It then asks an
	/// Android plugin to refresh the gallery, which needs the Android player.
	/// </summary>
	public void NewScreenshot(Texture2D texture) {
		GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder().SetEventCategory("Screenshot").SetEventAction("Make"));
		tempTexture = texture;
		UIObject.instance.screenshotTexture.width = 540;
		UIObject.instance.screenshotTexture.height = (540*Screen.height)/Screen.width;
		UIObject.instance.screenshotTexture.mainTexture = tempTexture;
		UIObject.instance.newScreenshot.SetActive (true);
		
		AndroidJavaClass classTmp = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject objActivity = classTmp.GetStatic<AndroidJavaObject> ("currentActivity");
		
		AndroidJavaClass javaObj = new AndroidJavaClass ("com.example.refresgallery.RefreshFromUnity");
		
		javaObj.CallStatic ("RefreshGallery", objActivity,"/mnt/sdcard/Pictures/RROnline/");

	}
	
		
	/// <summary>
	/// Plays the open or close animation from the current isOn state, then flips it, so the two
	/// stay in step.
	/// </summary>
	public void SwitchPointsMenu(){
		if(!UIObject.instance.pointsMenu.isOn){
			UIObject.instance.pointsMenu.menuAnimation.Play("menuOpen");
		}else{
			UIObject.instance.pointsMenu.menuAnimation.Play("menuClose");
		}
		UIObject.instance.pointsMenu.isOn = !UIObject.instance.pointsMenu.isOn;
	}
	
	public void SwitchPoliceSiren(){
		if(!clone){
			return;
		}
		clone.GetComponent<LerpCar>().PoliceSiren();
	}
	
	/// <summary>
	/// Reads the current state from the arrow controller only and writes the flipped value to both
	/// TCS and ESP on all three controllers, then swaps the button sprite to match.
	/// </summary>
	public void SwitchTCS(){
		if(!clone){
			return;
		}
		bool tcsEnabled = !clone.GetComponent<MobileArrowCarController>().TCS;
		
		clone.GetComponent<MobileArrowCarController>().TCS = tcsEnabled;
		clone.GetComponent<MobileCarController>().TCS = tcsEnabled;
		clone.GetComponent<WheelCarController>().TCS = tcsEnabled;
		
		clone.GetComponent<MobileArrowCarController>().ESP = tcsEnabled;
		clone.GetComponent<MobileCarController>().ESP = tcsEnabled;
		clone.GetComponent<WheelCarController>().ESP = tcsEnabled;
		
		UIObject.instance.pointsMenu.tcsBtn.GetComponent<UIButton>().normalSprite = (tcsEnabled) ? "TCSOn" : "TCSOff";
		UIObject.instance.pointsMenu.tcsBtn.GetComponent<UISprite>().spriteName = (tcsEnabled) ? "TCSOn" : "TCSOff";
	}
	
	/// <summary>
	/// Above speed 5 it drops spikes, otherwise a block, and each needs a stock above 0. Every
	/// throw adds a full cooldown to the wait, so three quick block throws with cooldown 90 leave a
	/// wait of 270 for Update to count down.
	/// </summary>
	public void ThrowSpikes(){
		if(!clone){
			return;
		}
		
		if(speed > 5){
			if(UIObject.instance.playerSpikesBlock.spikesCount == 0){
				return;
			}
			clone.GetComponent<LerpCar>().ThrowSpikes();
			UIObject.instance.playerSpikesBlock.timeWaitSpikes += UIObject.instance.playerSpikesBlock.spikesCooldown;
			UIObject.instance.playerSpikesBlock.spikesCount -= 1;
			UIObject.instance.playerSpikesBlock.Show();
		}else{
			if(UIObject.instance.playerSpikesBlock.blocksCount == 0){
				return;
			}
		
			// The block is refused when a box 3.5 units behind the car, using the car's
			// localPosition and rotation, overlaps any collider on the masked layers.
			if(Physics.CheckBox(clone.transform.localPosition - clone.transform.forward * 3.5f, new Vector3(1.62f, 0.4875f, 0.3375f), clone.transform.rotation, 266240)){
				return;
			}
			
			clone.GetComponent<LerpCar>().ThrowBlock();
			UIObject.instance.playerSpikesBlock.timeWaitBlock += UIObject.instance.playerSpikesBlock.blockCooldown;
			UIObject.instance.playerSpikesBlock.blocksCount -= 1;
			UIObject.instance.playerSpikesBlock.Show();	
		}
	}
	
		
	/// <summary>
	/// A NaN in position, rotation or velocity destroys the rigidbody and respawns the car;
	/// FixedUpdate then adds a fresh rigidbody with the saved mass.
	/// </summary>
	void CheckBug(){
		if(float.IsNaN(_cloneTransform.position.x) || float.IsNaN(_cloneTransform.rotation.eulerAngles.x) || float.IsNaN(_cloneRigidbody.velocity.x)){
			Destroy(_cloneRigidbody);
			Respawn();
		}
	}

	/// <summary>
	/// Ignores the local player's own entry. It copies the player onto the dialog's PlayerName
	/// component, which is then passed as the argument to FriendAdd and BanPlayer. Button listeners
	/// are cleared first so each click acts only on this player. Claims need 100 saved wins, and
	/// the ban button appears only for saved moderators.
	/// </summary>
	public void OpenFriendAdd(PlayerName player) {
		if (player.playerID != ObscuredPrefs.GetString ("PlayFabId")) {
			UIObject.instance.friendAdd.GetComponent<PlayerName> ().playerName = player.playerName;
			UIObject.instance.friendAdd.GetComponent<PlayerName> ().playerID = player.playerID;
			UIObject.instance.chatPanel.SetActive (false);
			UIObject.instance.friendAdd.SetActive (true);
			
			UIObject.instance.friendAddName.text = Localization.Get("FriendAddName") + player.playerName + "?";
			
			EventDelegate myEvent = new EventDelegate (this, "FriendAdd");
			EventDelegate.Parameter playerNameParam = new EventDelegate.Parameter (UIObject.instance.friendAdd.GetComponent<PlayerName>(), "player");
			myEvent.parameters.SetValue(playerNameParam, 0);
			UIObject.instance.friendAddButton.onClick.Clear ();
			UIObject.instance.friendAddButton.onClick.Add (myEvent);
			
			if(ObscuredPrefs.GetInt("totalwins") >= 100){
				UIObject.instance.openClaimButton.isEnabled = true;
			}else{
				UIObject.instance.openClaimButton.isEnabled = false;
			}
			
			if(ObscuredPrefs.GetBool("isModerator")){
				UIObject.instance.banUserButton.gameObject.SetActive(true);
				
				myEvent = new EventDelegate (this, "BanPlayer");
				playerNameParam = new EventDelegate.Parameter (UIObject.instance.friendAdd.GetComponent<PlayerName>(), "player");
				myEvent.parameters.SetValue(playerNameParam, 0);
				UIObject.instance.banUserButton.onClick.Clear ();
				UIObject.instance.banUserButton.onClick.Add (myEvent);
				
			}else{
				UIObject.instance.banUserButton.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Binds ClaimPlayer to the PlayerName component that OpenFriendAdd filled, so it must run
	/// after that.
	/// </summary>
	public void OpenClaimMenu(){
		UIObject.instance.friendAdd.SetActive(false);
		UIObject.instance.claimAdd.SetActive(true);
		
		EventDelegate myEvent = new EventDelegate (this, "ClaimPlayer");
		EventDelegate.Parameter playerNameParam = new EventDelegate.Parameter (UIObject.instance.friendAdd.GetComponent<PlayerName>(), "player");
		myEvent.parameters.SetValue(playerNameParam, 0);
		UIObject.instance.claimAddButton.onClick.Clear ();
		UIObject.instance.claimAddButton.onClick.Add (myEvent);
	}
	
	public void ClaimPlayer(PlayerName player){
		var request = new ExecuteCloudScriptRequest {
			FunctionName = "Claim",
			FunctionParameter = new {
				userId = player.playerID
			},
		};
		
		// Runs the "Claim" cloud script and parses its result as JSON. A true "ban" kicks the
		// matching room player through the view for the current mode; "claim" picks the sent or
		// not-sent message.
		PlayFabClientAPI.ExecuteCloudScript(request, result => {
			print(result.FunctionResult.ToString());
			UIObject.instance.friendAdd.SetActive(true);
			UIObject.instance.claimAdd.SetActive(false);
			
			JSONNode returnData = JSON.Parse(result.FunctionResult.ToString());
			
			if(returnData["ban"] != null){
				if(returnData["ban"].AsBool){
					UIObject.instance.friendAddName.text = Localization.Get("ClaimBan");
					foreach(PhotonPlayer p in PhotonNetwork.playerList){
						if(p.userId == player.playerID){
							// The RPC goes to one view per mode: 0 and 1 GameArcadeManager, 2
							// CrownView, 3 BombView, 4 and 5 FreeplayView, 6 BallView, 7
							// CarnageView.
							if(((int)PhotonNetwork.room.customProperties["mode"]) == 0 || ((int)PhotonNetwork.room.customProperties["mode"]) == 1){
								GameArcadeManager.instance.photonView.RPC ("KickBan", p);
							}
							if(((int)PhotonNetwork.room.customProperties["mode"]) == 2){
								CrownView.instance.photonView.RPC ("KickBan", p);
							}
							if(((int)PhotonNetwork.room.customProperties["mode"]) == 3){
								BombView.instance.photonView.RPC ("KickBan", p);
							}
							if(((int)PhotonNetwork.room.customProperties["mode"]) == 4 || ((int)PhotonNetwork.room.customProperties["mode"]) == 5){
								FreeplayView.instance.photonView.RPC ("KickBan", p);
							}
							if(((int)PhotonNetwork.room.customProperties["mode"]) == 6){
								BallView.instance.photonView.RPC ("KickBan", p);
							}
							if(((int)PhotonNetwork.room.customProperties["mode"]) == 7){
								CarnageView.instance.photonView.RPC ("KickBan", p);
							}
						}
					}
				}
			}
			
			if(returnData["claim"] != null){
				if(returnData["claim"].AsBool){
					UIObject.instance.friendAddName.text = Localization.Get("ClaimSent");
				}
			}
			
			if(returnData["claim"] != null){
				if(!returnData["claim"].AsBool){
					UIObject.instance.friendAddName.text = Localization.Get("ClaimNotSent");
				}
			}
		}, OnPlayfabError);
	}
	
	public void BanPlayer(PlayerName player){
		var request = new ExecuteCloudScriptRequest {
			FunctionName = "BanPlayer",
			FunctionParameter = new {
				userId = player.playerID
			},
		};
		// On a true "ban" result, modes 4 and 5 also announce the ban in chat, and the player
		// whose userId matches is kicked with the same mode mapping as ClaimPlayer.
		PlayFabClientAPI.ExecuteCloudScript(request, result => {
			UIObject.instance.OpenChat();
			
			JSONNode returnData = JSON.Parse(result.FunctionResult.ToString());
			if(returnData["ban"].AsBool){
				if(((int)PhotonNetwork.room.customProperties["mode"]) == 4 || ((int)PhotonNetwork.room.customProperties["mode"]) == 5){
					PhotonChat.Instance.SendBan(player.playerName);
				}
				foreach(PhotonPlayer p in PhotonNetwork.playerList){
					if(p.userId == player.playerID){
						if(((int)PhotonNetwork.room.customProperties["mode"]) == 0 || ((int)PhotonNetwork.room.customProperties["mode"]) == 1){
							GameArcadeManager.instance.photonView.RPC ("KickBan", p);
						}
						if(((int)PhotonNetwork.room.customProperties["mode"]) == 2){
							CrownView.instance.photonView.RPC ("KickBan", p);
						}
						if(((int)PhotonNetwork.room.customProperties["mode"]) == 3){
							BombView.instance.photonView.RPC ("KickBan", p);
						}
						if(((int)PhotonNetwork.room.customProperties["mode"]) == 4 || ((int)PhotonNetwork.room.customProperties["mode"]) == 5){
							FreeplayView.instance.photonView.RPC ("KickBan", p);
						}
						if(((int)PhotonNetwork.room.customProperties["mode"]) == 6){
							BallView.instance.photonView.RPC ("KickBan", p);
						}
						if(((int)PhotonNetwork.room.customProperties["mode"]) == 7){
							CarnageView.instance.photonView.RPC ("KickBan", p);
						}
					}
				}
			}
		}, OnPlayfabError);
	}

	public void FriendAdd(PlayerName player) {
		var request = new AddFriendRequest{
			FriendPlayFabId = player.playerID
		};
		// The chat announcement happens only when the friend entry was actually created, and only
		// in modes 4 and 5.
		PlayFabClientAPI.AddFriend(request, result => {
			if(result.Created){
				UIObject.instance.OpenChat();
				if(((int)PhotonNetwork.room.customProperties["mode"]) == 4 || ((int)PhotonNetwork.room.customProperties["mode"]) == 5){
					PhotonChat.Instance.SendFriendAdd(player.playerName);
				}
			}
		}, OnPlayfabError);
	}

	/// <summary>
	/// A banned account or a PlayFab service or server failure disconnects both Photon and the
	/// PhotonChat component on this object. Already being friends only changes the dialog text.
	/// </summary>
	void OnPlayfabError(PlayFabError error) {
		Debug.Log (error.Error + " : " + error.ErrorMessage);
		if (error.Error == PlayFabErrorCode.AccountBanned || error.Error == PlayFabErrorCode.ServiceUnavailable || error.Error == PlayFabErrorCode.InternalServerError) {
			PhotonNetwork.Disconnect();
			GetComponent<PhotonChat> ().Disconnect ();
		}
		if (error.Error == PlayFabErrorCode.UsersAlreadyFriends) {
			UIObject.instance.friendAddName.text = Localization.Get("FriendUsersAlreadyFriends");
		}
	}
	
	// ---------- START VK FUNCTIONING ---------- //
	// Click on button action (the posting process of the screenshot initiates)
	public void PostVK() {
		GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder().SetEventCategory("Screenshot").SetEventAction("PostVK").SetEventLabel("Start"));
		// The upload does not start here; Update starts it once the user is logged in, whether
		// already or after this Login call.
		postedVK = false;
		if (vkapi.isUserLoggedIn == false) {
			vkapi.Login();
		}
	}
	
	public void CloseShotMenu(){
		UIObject.instance.newScreenshot.SetActive(false);
	}
	
	// In order to upload the captured image to VK, we must first get the URL of the destination gallary/walloptional group on which the image will be posted
	// 1. Here we ask for the saving image address (IMAGE url where we can save our image on VK servers)
	void VKGetUploadURL(){
		// The chain runs OnVKGetUploadURL, then OnUpload, then OnSavePhoto, then OnWallPost. Each
		// of the first three returns early when the response carries error info, which leaves the
		// preview open.
		string url = "photos.getWallUploadServer?user_id=" + VkApi.currentToken.user_id;
		Action<VkResponseRaw, object[]> callback = OnVKGetUploadURL;
		vkapi.Call(url, callback);
	}
	
	// 2. Here we actually got the destination url
	void OnVKGetUploadURL(VkResponseRaw e, params object[] s){
		if(e.ei != null){
			print(e.ei.error_msg);
			return;
		}
		JSONNode obj = JSON.Parse(e.text);
		// The upload address sits under "response", unlike the upload reply read in OnUpload.
		string url = (string)obj["response"]["upload_url"];
		// Now we have both SCREENSHOT image data AND upload url. We must send it to the server so our image will be uploaded into our gallery/wall! GO!
		vkapi.UploadToserverCall(url, OnUpload, tempTexture.EncodeToJPG(), "newPhoto.jpg" , "image/jpg");
	}
	
	// 3. Here we are waiting for the response about our actual screenshot uploading and then saving into the gallery. If it was successful, then here we will get the unique IMAGE link, by which we will save it into our gallery/wall
	void OnUpload(VkResponseRaw e, params object[] s){
		if(e.ei != null){
			print(e.ei.error_msg);
			return;
		}
		JSONNode obj = JSON.Parse(e.text);
		// The photo, server and hash values from the upload reply are passed back unchanged to
		// save the photo on the wall.
		string url = "photos.saveWallPhoto?user_id=" + VkApi.currentToken.user_id + "&photo=" + (string)obj["photo"] + "&server=" + (string)obj["server"] + "&hash=" + (string)obj["hash"];
		vkapi.Call(url, OnSavePhoto);
	}
	
	// 4. If all good then we're here and ready to post our screenshot image into our gallery/wall. Profit!
	void OnSavePhoto(VkResponseRaw e, params object[]s){
		if(e.ei != null){
			print(e.ei.error_msg);
			return;
		}
		JSONNode obj = JSON.Parse(e.text);
		// The attachment is built from the user id and the id of the first saved photo, in the
		// form photo<owner>_<id>.
		string url = "wall.post?owner_id=" + VkApi.currentToken.user_id + "&friends_only=0&attachments=photo" + VkApi.currentToken.user_id + "_" + (string)obj["response"][0]["id"] + "&message=Играю в Russian Rider Online.\nСкачать можно на Android: https://download.example/android\nНа iOS: https://download.example/ios";
		vkapi.Call(url, OnWallPost);
	}
	
	// 5. If we saved this image to our gallery/wall then we're here, close the message form and we're done! Hooray!
	void OnWallPost(VkResponseRaw e, params object[]s){
		// Logs the finished event and hides the preview.
		GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder().SetEventCategory("Screenshot").SetEventAction("PostVK").SetEventLabel("Done"));
		CloseShotMenu();
	}
	
	// This function looking if there was an error while uploading the screenshot or not.
	bool doesResponseContainsError(string resp){
		JSONNode obj = JSON.Parse(resp);
		// Only a top-level "error" key counts as an error.
		if(obj["error"] != null){
			Debug.Log(obj["error"]);
			return true;
		}
		return false;
	}
	// ----------- END VK FUNCTIONING ----------- //
	
	
	public void AskForExit(){
		// Hides the driving controls while the exit prompt is open. In modes 0, 1, 2, 3 and 6 it
		// also shows the no-money warning.
		UIObject.instance.controller.SetActive(false);
		UIObject.instance.exitMenu.SetActive(true);
		if(PhotonNetwork.inRoom){
			if(((int)PhotonNetwork.room.customProperties["mode"]) == 0 || ((int)PhotonNetwork.room.customProperties["mode"]) == 1 || ((int)PhotonNetwork.room.customProperties["mode"]) == 2 || ((int)PhotonNetwork.room.customProperties["mode"]) == 3 || ((int)PhotonNetwork.room.customProperties["mode"]) == 6){
				UIObject.instance.noMoneyLabel.SetActive(true);
			}
		}
	}
	
	public void DontExit(){
		UIObject.instance.controller.SetActive(true);
		UIObject.instance.exitMenu.SetActive(false);
	}
	
	public void ExitGame(){
		if(PlayFab.PlayFabClientAPI.IsClientLoggedIn()){
			// Distance is reported as an int, totalDistance times 100 truncated. Local totals grow
			// only in the success callback.
			int dist = (int)(totalDistance * 100);
			var request = new ExecuteCloudScriptRequest {
				FunctionName = "StatUpdate",
				FunctionParameter = new {
					statname = "distance",
					eventname = "distance",
					distamount = dist
				},
			};
			
			PlayFabClientAPI.ExecuteCloudScript(request, distresult => {
				ObscuredPrefs.SetInt("totaldistance", ObscuredPrefs.GetInt("totaldistance") + dist);
				ObscuredPrefs.SetInt("monthdistance", ObscuredPrefs.GetInt("monthdistance") + dist);
				}
			, error => {
				Debug.Log(error.ErrorMessage);
			});
			
			// Leaving mode 3 while holding the bomb before the round ends adds to an exit counter.
			// The wait before mode 3 is playable again is 30 seconds per counted exit, so the
			// third exit gives 90 seconds. A reset time one day ahead is stored and an event is
			// written.
			if(PhotonNetwork.inRoom && ((int)PhotonNetwork.room.customProperties["mode"]) == 3 && (PhotonNetwork.player == BombView.instance.bombOwner) && !BombView.instance.ended){
				ObscuredPrefs.SetInt("exitmode3", ObscuredPrefs.GetInt("exitmode3") + 1);
				// DateTime values are stored as longs through ToBinary.
				ObscuredPrefs.SetLong("cooldownmode3", DateTime.Now.AddSeconds(30 * ObscuredPrefs.GetInt("exitmode3")).ToBinary());
				ObscuredPrefs.SetLong("resetmode3", DateTime.Now.AddDays(1).ToBinary());
				WriteClientPlayerEventRequest bombevent = new WriteClientPlayerEventRequest();
				bombevent.EventName = "bomb_exit";
				PlayFabClientAPI.WritePlayerEvent(bombevent, result => {}, error => {Debug.Log(error.ErrorMessage);}, null, null);
			}
		}
		
		if (PhotonNetwork.inRoom) {
			PhotonNetwork.LeaveRoom (true);
		}

		// An interstitial is shown with the saved chance (default 0.4), but only when one is
		// loaded and ads have not been switched off; otherwise the Garage scene loads at once.
		if ((UnityEngine.Random.value < ObscuredPrefs.GetFloat("interstitialChance", 0.4f)) &&
			Appodeal.isLoaded(Appodeal.INTERSTITIAL) && 
			!ObscuredPrefs.GetBool("donateadsoff")) {
			// Callbacks are registered just before showing, so onInterstitialShown reaches this
			// instance and Update performs the scene load.
			Appodeal.setInterstitialCallbacks(this);
			Appodeal.show (Appodeal.INTERSTITIAL);
		} else {
			if (PhotonNetwork.connected){
				PhotonNetwork.isMessageQueueRunning = false;
			}
			SceneManager.LoadScene("Garage");
		}
	}
	
	public void onInterstitialLoaded(bool isPrecache){
	}
	
	public void onInterstitialFailedToLoad(){
	}
	
	/// <summary>
	/// Only sets the flag; the Garage scene load happens in Update.
	/// </summary>
	public void onInterstitialShown(){
        interstitialShown = true;
	}
	
	public void onInterstitialClosed(){
		
	}
	
	public void onInterstitialClicked(){
	}
	
	public void onInterstitialExpired(){
	}
	
	/// <summary>
	/// Recomputed each physics step and true only in mode 5 while grounded at or above speedLimit.
	/// </summary>
	[HideInInspector]
	public ObscuredBool speeding;

	/// <summary>
	/// Drift state: side is 0 before the first slide, then +1 or -1. The multiplier runs 0 to 5.
	/// There is a total score, a score since the last side switch, and the real time of the last
	/// scored frame, all cleared by DriftFail.
	/// </summary>
	private sbyte drift_side;
	private byte drift_coef;
	private float drift_score;
	private float drift_score_this_side;
	private float drift_last_change;
}
