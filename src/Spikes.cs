/*
 * Removes a dropped spikes object after 5 seconds. If the body of a locally owned non-cop car
 * enters it first, it punctures that car's tires and removes itself at once.
 */
using System;
using UnityEngine;

public class Spikes : MonoBehaviour
{
	private float destructTimer = 5f;

	private void Update()
	{
		this.destructTimer -= Time.deltaTime;
		if (this.destructTimer <= 0f)
		{
			Destroy(gameObject);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		// The isMine check makes only the client that owns the car apply the puncture.
		if (other.tag == "carBody" && other.GetComponentInParent<PhotonView>() != null && other.GetComponentInParent<PhotonView>().isMine && !other.GetComponentInParent<LerpCar>().isCop)
		{
			other.GetComponentInParent<LerpCar>().TirePuncture();
			Destroy(gameObject);
		}
	}
}
