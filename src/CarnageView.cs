/*
 * The carnage view holds effect prefabs and a hit sound. AddPoints raises the receiving client's
 * own score.
 */
using UnityEngine;

public class CarnageView : ModeView<CarnageView> {
	public GameObject carOnFireParticle;
	public GameObject bulletSparks;
	public AudioClip minigunHitSound;
	public PhotonPlayer lastDamage;
	public float lastDamageTime;

	[PunRPC]
	public void AddPoints (int points) {
		PhotonNetwork.player.AddScore(points);
	}
}
