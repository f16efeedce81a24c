/*
 * Destroys its object on the first frame its AudioSource isn't playing.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {
	void Update () {
		if (!GetComponent<AudioSource>().isPlaying) {
			Destroy(gameObject);
		}
	}
}
