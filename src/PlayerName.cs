/*
 * Stores a player's display name and ID as two public strings, both set by the constructor.
 */
using UnityEngine;

public class PlayerName : MonoBehaviour
{
	public string playerName;

	public string playerID;

	public PlayerName(string pN, string pID)
	{
		this.playerName = pN;
		this.playerID = pID;
	}
}
