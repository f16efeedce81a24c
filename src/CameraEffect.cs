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

	void Update () {
		Vector3 settled = Vector3.Lerp(offset, Vector3.zero, Time.deltaTime * 10f);
		transform.localPosition += settled - offset;
		offset = settled;
	}
}
