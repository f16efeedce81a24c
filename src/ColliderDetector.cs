/*
 * Returns the PhotonView found on this object or its parents, looked up on every read.
 */
using UnityEngine;

public class ColliderDetector : MonoBehaviour {
	public PhotonView photonView {
		get { return GetComponentInParent<PhotonView>(); }
	}
}
