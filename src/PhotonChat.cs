/*
 * Makes one ChatClient in Awake and publishes ban and friend notices as text to the channel named
 * after the current room. A room must be joined before sending.
 */
using ExitGames.Client.Photon.Chat;
using UnityEngine;

public class PhotonChat : MonoBehaviour {
	public static PhotonChat Instance;

	public ChatClient chatClient;

	void Awake () {
		Instance = this;
		chatClient = new ChatClient();
	}

	public void SendBan (string playerName) {
		chatClient.PublishMessage(PhotonNetwork.room.name, playerName + " was banned");
	}

	public void SendFriendAdd (string playerName) {
		chatClient.PublishMessage(PhotonNetwork.room.name, playerName + " is now my friend");
	}

	public void Disconnect () {
		chatClient.Disconnect();
	}
}
