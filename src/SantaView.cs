/*
 * Runs a networked Santa pickup. Ten seconds after start, the master client asks a PlayFab cloud
 * script whether to drop Santa. If the answer is yes, it picks a drop delay, shares it with the
 * other clients, and later spawns Santa on everyone at a random child of spawnGroup. A catch hides
 * Santa locally and on the other clients, and a successful cloud call then adds one gem in
 * ObscuredPrefs.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using PlayFab.ClientModels;
using SimpleJSON;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class SantaView : Photon.MonoBehaviour
{
	private void Awake()
	{
		// Without a spawn group there are no spawn points, so the component disables itself and
		// Update never runs.
		if (!this.spawnGroup)
		{
			enabled = false;
			return;
		}
		List<Transform> list = new List<Transform>(this.spawnGroup.GetComponentsInChildren<Transform>());
		// GetComponentsInChildren also returns spawnGroup's own Transform as the first element.
		// Removing it leaves only the child spawn points.
		list.RemoveAt(0);
		this.spawns = list.ToArray();
	}

	private void Start()
	{
		// AskSanta is called once, not repeatedly.
		Invoke("AskSanta", 10f);
	}

	private void AskSanta()
	{
		if (PhotonNetwork.connected && PhotonNetwork.isMasterClient && PlayFabClientAPI.IsClientLoggedIn())
		{
			if ((int)PhotonNetwork.room.customProperties["mode"] == 2 || (int)PhotonNetwork.room.customProperties["mode"] == 3 || (int)PhotonNetwork.room.customProperties["mode"] == 6 || (int)PhotonNetwork.room.customProperties["mode"] == 7)
			{
				ExecuteCloudScriptRequest executeCloudScriptRequest = new ExecuteCloudScriptRequest
				{
					FunctionName = "DropSanta"
				};
				PlayFabClientAPI.ExecuteCloudScript(executeCloudScriptRequest, delegate(ExecuteCloudScriptResult result)
				{
					JSONNode jsonnode = JSON.Parse(result.FunctionResult.ToString());
					if (jsonnode["spawn"] != null && jsonnode["spawn"].AsBool)
					{
						// The integer Random.Range excludes its upper bound, so the delay is 60 to
						// 179.
						this.timeSpawn = UnityEngine.Random.Range(60, 180);
						// The master keeps its own timeSpawn locally and sends it only to the
						// other clients.
						this.photonView.RPC("SetTimeSanta", PhotonTargets.Others, (int)this.timeSpawn);
					}
				}, delegate(PlayFabError error)
				{
					Debug.Log(error.ErrorMessage);
				}, null, null);
			}
		}
	}

	public void Catch()
	{
		this.santaCaught = true;
		this.animation.Stop();
		this.santa.SetActive(false);
		this.sound.clip = this.santaCatchSound;
		this.sound.Play();
		this.photonView.RPC("CatchSanta", PhotonTargets.Others);
		if (PlayFabClientAPI.IsClientLoggedIn())
		{
			ExecuteCloudScriptRequest executeCloudScriptRequest = new ExecuteCloudScriptRequest
			{
				FunctionName = "CatchSanta"
			};
			PlayFabClientAPI.ExecuteCloudScript(executeCloudScriptRequest, delegate(ExecuteCloudScriptResult result)
			{
				// The gem is added only after the cloud call succeeds. On an error it is logged
				// and nothing is added.
				ObscuredPrefs.SetInt("gemcount", ObscuredPrefs.GetInt("gemcount", 0) + 1);
			}, delegate(PlayFabError error)
			{
				Debug.Log(error.ErrorMessage);
			}, null, null);
		}
		GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder().SetEventCategory("Event").SetEventAction("Santa").SetEventLabel("Catch"));
	}

	[PunRPC]
	public void SetTimeSanta(int t)
	{
		this.timeSpawn = t;
	}

	[PunRPC]
	public void SpawnSanta(int pos)
	{
		this.santaSpawned = true;
		transform.position = this.spawns[pos].position;
		transform.rotation = this.spawns[pos].rotation;
		this.santa.SetActive(true);
		this.animation.Play();
		this.sound.clip = this.santaDropSound;
		this.sound.Play();
	}

	[PunRPC]
	public void CatchSanta()
	{
		this.santaCaught = true;
		this.animation.Stop();
		this.santa.SetActive(false);
	}

	private void Update()
	{
		// Time counts from scene start, so the spawn delay is measured from then and not from when
		// the delay arrived.
		this.time += Time.deltaTime;
		// A timeSpawn of 0 means no drop has been scheduled.
		if (this.timeSpawn == 0)
		{
			return;
		}
		if (!this.santaSpawned && this.time >= this.timeSpawn && PhotonNetwork.connected && PhotonNetwork.isMasterClient)
		{
			// The flag is set before the RPC so that later frames do not send it again.
			// AllViaServer also delivers the RPC to the master, so the master runs SpawnSanta too.
			this.santaSpawned = true;
			this.photonView.RPC("SpawnSanta", PhotonTargets.AllViaServer, UnityEngine.Random.Range(0, this.spawns.Length));
			GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder().SetEventCategory("Event").SetEventAction("Santa").SetEventLabel("Spawn"));
		}
	}

	private bool santaCaught;

	private bool santaSpawned;

	public GameObject santa;

	public Animation animation;

	public Transform spawnGroup;

	public AudioClip santaDropSound;

	public AudioClip santaCatchSound;

	public AudioSource sound;

	private Transform[] spawns;

	private ObscuredInt timeSpawn = 0;

	private ObscuredFloat time = 0f;
}
