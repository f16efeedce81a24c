// Stand-in for PUN classic's network client and the Photon game server it talks to.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum ClientState { PeerCreated, ConnectedToMaster, JoinedLobby, Joined, Disconnected }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, AllViaServer }

public class Room {
	public string name;
	public Hashtable customProperties;
	public int playerCount { get { return PhotonNetwork.playerList.Length; } }
}

public class PhotonRpcCall {
	public PhotonView view;
	public string method;
	public PhotonTargets? targets;
	public PhotonPlayer target;
	public object[] args;
}

public static class PhotonNetwork {
	public static bool connected;
	public static Room room;
	public static PhotonPlayer player = new PhotonPlayer { isLocal = true };
	public static PhotonPlayer masterClient;
	public static double time;
	public static double clockRate = 1;
	public static ClientState connectionStateDetailed = ClientState.PeerCreated;
	public static bool isMessageQueueRunning = true;
	public static readonly List<PhotonRpcCall> rpcLog = new List<PhotonRpcCall>();
	static readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	static readonly List<GameObject> spawned = new List<GameObject>();
	static int lastViewID, lastActor;

	public static bool inRoom { get { return room != null; } }
	public static bool isMasterClient { get { return inRoom && masterClient == player; } }
	public static PhotonPlayer[] playerList { get { return players.ToArray(); } }

	static PhotonNetwork() {
		Engine.FrameEnded += () => time += Time.deltaTime * clockRate;
	}

	/// <summary>
	/// The group and data arguments are ignored and the object is only made locally, where PUN also
	/// has the server create it on the other clients.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null) {
		return InstantiateAs(player, prefabName, position, rotation);
	}

	/// <summary>
	/// Does nothing here, and time only grows by frame time times clockRate, where PUN syncs it
	/// with the server's clock.
	/// </summary>
	public static void FetchServerTimestamp() {
	}

	public static void LeaveRoom(bool becomeInactive = true) {
		CleanUp();
		connectionStateDetailed = ClientState.JoinedLobby;
		Engine.Broadcast("OnLeftRoom");
	}

	public static void Disconnect() {
		if (!connected) {
			return;
		}
		CleanUp();
		connected = false;
		connectionStateDetailed = ClientState.Disconnected;
		Engine.Broadcast("OnDisconnectedFromPhoton");
	}

	static void CleanUp() {
		foreach (GameObject go in spawned) {
			UnityEngine.Object.Destroy(go);
		}
		spawned.Clear();
		players.Clear();
		room = null;
		masterClient = null;
	}

	public static void Connect(string playerName, string userId) {
		player.name = playerName;
		player.userId = userId;
		connected = true;
		connectionStateDetailed = ClientState.ConnectedToMaster;
		Engine.Broadcast("OnConnectedToMaster");
		connectionStateDetailed = ClientState.JoinedLobby;
		Engine.Broadcast("OnJoinedLobby");
	}

	/// <summary>
	/// The local player always becomes actor 1 and master client here, where the server assigns
	/// both.
	/// </summary>
	public static void JoinRoom(string roomName, Hashtable customProperties) {
		room = new Room { name = roomName, customProperties = customProperties };
		player.ID = lastActor = 1;
		players.Add(player);
		masterClient = player;
		connectionStateDetailed = ClientState.Joined;
		Engine.Broadcast("OnJoinedRoom");
	}

	public static PhotonPlayer AddRemotePlayer(string name, string userId) {
		PhotonPlayer p = new PhotonPlayer { ID = ++lastActor, name = name, userId = userId };
		players.Add(p);
		return p;
	}

	public static GameObject InstantiateAs(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation) {
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefabName), position, rotation);
		foreach (PhotonView v in go.GetComponentsInChildren<PhotonView>(true)) {
			v.viewID = owner.ID * 1000 + ++lastViewID;
			v.creator = owner;
		}
		spawned.Add(go);
		return go;
	}

	public static void Reset() {
		spawned.Clear();
		players.Clear();
		room = null;
		masterClient = null;
		connected = false;
		player = new PhotonPlayer { isLocal = true };
		time = 0;
		clockRate = 1;
		connectionStateDetailed = ClientState.PeerCreated;
		isMessageQueueRunning = true;
		rpcLog.Clear();
		lastViewID = lastActor = 0;
	}
}
