/*
 * Shared base for the mode views, with one static instance per subclass set in Awake. Players
 * announce readiness through the PlayerReady RPC. Once every player in the room is on the ready
 * list, the master starts the round, which gameStarted guards so it happens once. Every client
 * then marks the spawner and all four controllers of its own car as started. Subclasses override
 * RoundStarted and use GiveToOne and CountHolder to hand out and track a held item.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ModeView<T> : Photon.MonoBehaviour where T : ModeView<T> {
	public static T instance;

	public List<LerpCar> listCars = new List<LerpCar>();
	public ObscuredBool ended = false;

	/// <summary>
	/// Player IDs. A repeated call adds nothing, and nothing here removes an ID.
	/// </summary>
	List<int> readyPlayers = new List<int>();

	protected void Awake () {
		instance = (T)this;
	}

	public void AddToListCars (LerpCar car) {
		if (!listCars.Contains(car)) {
			listCars.Add(car);
		}
	}

	public void CallPlayerReady () {
		photonView.RPC("PlayerReady", PhotonTargets.AllBuffered, PhotonNetwork.player.ID);
	}

	[PunRPC]
	public void PlayerReady (int playerId) {
		if (!readyPlayers.Contains(playerId)) {
			readyPlayers.Add(playerId);
		}
		foreach (PhotonPlayer p in PhotonNetwork.playerList) {
			if (!readyPlayers.Contains(p.ID)) {
				return;
			}
		}
		GameObject clone = CarSpawner.instance.clone;
		// RoundStarted runs only on the master and only before gameStarted is set, so a later
		// PlayerReady hands out nothing again.
		if (PhotonNetwork.isMasterClient && !CarSpawner.instance.gameStarted) {
			RoundStarted();
		}
		CarSpawner.instance.gameStarted = true;
		clone.GetComponent<MobileArrowCarController>().gameStarted = true;
		clone.GetComponent<MobileCarController>().gameStarted = true;
		clone.GetComponent<WheelCarController>().gameStarted = true;
		clone.GetComponent<PhotonCarConroller>().gameStarted = true;
	}

	protected virtual void RoundStarted () {
	}

	// The master client hands the crown or bomb to one player of the room, on every client alike.
	protected void GiveToOne (string rpc) {
		PhotonPlayer[] players = PhotonNetwork.playerList;
		photonView.RPC(rpc, PhotonTargets.AllBuffered, players[Random.Range(0, players.Length)]);
	}

	// Only the holder's car shows the mark, and it adds each frame to its time with the crown or bomb.
	protected void CountHolder (PhotonPlayer holder, System.Func<LerpCar, GameObject> mark) {
		foreach (LerpCar car in listCars) {
			bool holds = car.photonView.owner == holder;
			mark(car).SetActive(holds);
			if (holds) {
				car.timeWithCrown += Time.deltaTime;
			}
		}
	}

	[PunRPC]
	public void KickBan () {
		PhotonNetwork.LeaveRoom();
		SceneManager.LoadScene("Garage");
	}

	public void CallEnd () {
		photonView.RPC("End", PhotonTargets.All);
	}

	[PunRPC]
	public void End () {
		ended = true;
	}
}
