/*
 * Reports the local player's car body touching the Santa trigger to SantaView, at most once.
 */
using UnityEngine;

public class SantaCollider : MonoBehaviour
{
	private bool collided;

	public SantaView santaView;

	private void OnTriggerEnter(Collider other)
	{
		// Only the car owned by this client counts, so each client reports only its own catch.
		if (!this.collided && other.tag == "carBody" && other.GetComponent<ColliderDetector>() != null && other.GetComponent<ColliderDetector>().photonView.isMine)
		{
			this.collided = true;
			this.santaView.Catch();
		}
	}
}
