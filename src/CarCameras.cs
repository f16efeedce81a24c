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
}
