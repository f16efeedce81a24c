/*
 * Records a weapon's owning player and the part that moves.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
	public PhotonPlayer owner;
	public GameObject movingPart;
}
