using UnityEngine;

public class CameraEffect : MonoBehaviour {
	public static CameraEffect instance;

	Vector3 offset;

	void Awake () {
		instance = this;
	}

	public static void Shake (Vector3 kick) {
		instance.offset += kick;
		instance.transform.localPosition += kick;
	}

	// The shake comes off before the camera is placed each frame and goes back on after.
	void Update () {
		transform.localPosition -= offset;
		offset = Vector3.Lerp(offset, Vector3.zero, Time.deltaTime * 10f);
	}

	void LateUpdate () {
		transform.localPosition += offset;
	}
}
