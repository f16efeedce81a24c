/*
 * Switches a car's livery objects, plates and body height. Every skin method acts on
 * skins[selectedSkin]. Start sets selectedSkin from prefs only for the own car, outside build
 * index 1. Call RemoveSkin before changing selectedSkin, or the old livery's objects stay on.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CarSkin : MonoBehaviour {
	[Serializable]
	public class Skin {
		public GameObject[] objectsToEnable;
		public Plates plates;
	}

	public Skin[] skins;
	public int selectedSkin;
	public string obscuredSelectedSkin;
	public string obscuredSkinPrefix;
	public bool spawnObjects;
	public GameObject[] tempGO;
	public Transform body;
	public float defaultClearance;

	// The own car shows its stored skin in the race; LerpCar skins the other players' cars.
	void Start () {
		if (GetComponent<PhotonView>().isMine && SceneManager.GetActiveScene().buildIndex != 1) {
			// The key is selectedSkin plus obscuredSelectedSkin, for example selectedSkin0. A
			// missing key gives 0, the first livery.
			selectedSkin = ObscuredPrefs.GetInt("selectedSkin" + obscuredSelectedSkin);
			SetSkin();
		}
	}

	public void SetSkin () {
		foreach (GameObject element in skins[selectedSkin].objectsToEnable) {
			element.SetActive(true);
		}
	}

	public void RemoveSkin () {
		foreach (GameObject element in skins[selectedSkin].objectsToEnable) {
			element.SetActive(false);
		}
		if (skins[selectedSkin].plates != null) {
			skins[selectedSkin].plates.HidePlates();
		}
	}

	public void SetPlates (string number, string region) {
		if (skins[selectedSkin].plates != null) {
			skins[selectedSkin].plates.ShowPlates(number, region);
		}
	}

	public void ViewClearance (float clearance) {
		Vector3 p = body.localPosition;
		body.localPosition = new Vector3(p.x, clearance, p.z);
	}

	public void ViewDefaultClearance () {
		ViewClearance(defaultClearance);
	}
}
