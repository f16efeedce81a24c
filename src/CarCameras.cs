using UnityEngine;

public class CarCameras : MonoBehaviour {
	public static CarCameras instance;

	public enum Cameras { SmoothLookAt, TouchPinch, LookAtBall }

	public Transform target;
	public float distance;
	public float distanceMin;
	public float distanceMax;
	public float yawAngle;
	public Cameras mycamera;

	void Awake () {
		instance = this;
	}

	// Every view follows the car the same way: distance behind it, turned by yawAngle around it, a little above, looking at it.
	void LateUpdate () {
		if (target == null) {
			return;
		}
		transform.position = target.position + Quaternion.Euler(0f, target.eulerAngles.y + yawAngle, 0f) * new Vector3(0f, 2f, -distance);
		transform.LookAt(target);
	}
}
