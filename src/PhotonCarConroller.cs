/*
 * A CarController that holds the current throttle, brake, steer and handbrake values.
 */
using UnityEngine;

public class PhotonCarConroller : CarController {
	public float nowThrottle;
	public float nowBrake;
	public float nowSteer;
	public float nowHandbrake;
}
