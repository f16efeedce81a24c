/*
 * Stores a room's name, password and mode number as plain public fields.
 */
using UnityEngine;

public class RoomName : MonoBehaviour
{
	public string roomName;

	public string roomPass;

	public int roomMode;
}
