/*
 * Checks about every 10 seconds, while the client sits in a lobby or a room, that Photon server
 * time and device real time advance at about the same rate. If the ratio drifts, it logs a PlayFab
 * player event when logged in and disconnects. OnCheatDetection reports through a cloud script and
 * quits the app. Each Photon connection callback clears the stored server time and both
 * differences, so the next check only records a new baseline.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class SpeedhackDetector : MonoBehaviour
{
	private void OnJoinedLobby()
	{
		this.last_time_photon = 0.0;
		this.dif = 0f;
		this.dif_photon = 0.0;
	}

	private void OnConnectedToMaster()
	{
		this.last_time_photon = 0.0;
		this.dif = 0f;
		this.dif_photon = 0.0;
	}

	private void OnDisconnectedFromPhoton()
	{
		this.last_time_photon = 0.0;
		this.dif = 0f;
		this.dif_photon = 0.0;
	}

	private void OnJoinedRoom()
	{
		this.last_time_photon = 0.0;
		this.dif = 0f;
		this.dif_photon = 0.0;
	}

	private void OnLeftRoom()
	{
		this.last_time_photon = 0.0;
		this.dif = 0f;
		this.dif_photon = 0.0;
	}

	private void CheckTiming()
	{
		if (!PhotonNetwork.connected)
		{
			return;
		}
		if (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby && PhotonNetwork.connectionStateDetailed != ClientState.Joined)
		{
			return;
		}
		// The first check after a reset only stores the baseline, so dif_photon stays 0 and no
		// comparison is made.
		if (this.last_time_photon != 0.0)
		{
			this.dif_photon = PhotonNetwork.time - this.last_time_photon;
		}
		this.last_time_photon = PhotonNetwork.time;
		PhotonNetwork.FetchServerTimestamp();
		// The device interval comes from realtimeSinceStartup, which Time.timeScale does not
		// affect.
		this.dif = Time.realtimeSinceStartup - this.last_time_on_device;
		this.last_time_on_device = Time.realtimeSinceStartup;
		if (this.dif != 0f)
		{
			if (this.dif_photon > 0.0)
			{
				// The ratio of server interval to device interval must stay between 0.91 and 1.25.
				// For example, with dif 10, a dif_photon of 13 gives 1.3 and disconnects, and 9
				// gives 0.9 and also disconnects.
				if (this.dif_photon / this.dif > 1.25 || this.dif_photon / this.dif < 0.91f)
				{
					if (PlayFabClientAPI.IsClientLoggedIn())
					{
						Dictionary<string, object> dictionary = new Dictionary<string, object>();
						dictionary["speedhack_dif"] = this.dif + " | " + this.dif_photon;
						WriteClientPlayerEventRequest writeClientPlayerEventRequest = new WriteClientPlayerEventRequest
						{
							EventName = "player_speedhack",
							Body = dictionary
						};
						PlayFabClientAPI.WritePlayerEvent(writeClientPlayerEventRequest, delegate(WriteEventResponse result)
						{
						}, delegate(PlayFabError error)
						{
							Debug.Log(error.ErrorMessage);
						}, null, null);
					}
					// The disconnect happens whether or not the event could be logged.
					PhotonNetwork.Disconnect();
				}
			}
		}
	}

	public void OnCheatDetection()
	{
		// The cheat flag makes the report and the quit happen only once per session.
		if (!this.cheat)
		{
			this.cheat = true;
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				ExecuteCloudScriptRequest executeCloudScriptRequest = new ExecuteCloudScriptRequest
				{
					FunctionName = "GGDetected"
				};
				PlayFabClientAPI.ExecuteCloudScript(executeCloudScriptRequest, delegate(ExecuteCloudScriptResult result)
				{
				}, delegate(PlayFabError error)
				{
					Debug.Log(error.ErrorMessage);
				}, null, null);
			}
			// Quit is delayed by 0.5 s through Invoke, so the cloud request has that long to go
			// out.
			Invoke("Quit", 0.5f);
		}
	}

	private void Quit()
	{
		Application.Quit();
	}

	private void Awake()
	{
		// Each Awake overwrites instance, so the most recently loaded detector is the one
		// referenced.
		SpeedhackDetector.instance = this;
	}

	private void Start()
	{
		DontDestroyOnLoad(this);
		// The first check runs after 1 second, then every 10 seconds.
		InvokeRepeating("CheckTiming", 1f, 10f);
	}

	public static SpeedhackDetector instance;

	public float last_time_on_device;

	public double last_time_photon;

	public float dif;

	public double dif_photon;

	private bool cheat;
}
