/*
 * Gathers the race HUD's references for other code, reached through the static instance that Awake
 * sets. RaceScene starts the friend, claim, exit and screenshot panels hidden. OpenChat hides the
 * friend and claim panels and shows the chat. If more than one UIObject wakes, instance holds the
 * last one.
 */
using UnityEngine;

public class UIObject : MonoBehaviour {
	public static UIObject instance;

	public UILabel speedLabel;
	public PlayerSpikesBlock playerSpikesBlock;
	public DriftUI driftUI;
	public PointsMenu pointsMenu;

	public GameObject friendAdd;
	public UILabel friendAddName;
	public UIButton friendAddButton;
	public UIButton openClaimButton;
	public UIButton banUserButton;
	public UIButton claimAddButton;
	public GameObject claimAdd;
	public GameObject chatPanel;
	public GameObject controller;
	public GameObject exitMenu;
	public GameObject noMoneyLabel;
	public GameObject newScreenshot;
	public UITexture screenshotTexture;
	public Camera uiCam;

	public Texture setTouchThrottle;
	public Texture setTouchBrake;
	public Texture setTouchHandbrake;
	public Texture setTouchLeft;
	public Texture setTouchRight;
	public Texture setAxThrottle;
	public Texture setAxBrake;
	public Texture setAxHandbrake;
	public Texture setWheelThrottle;
	public Texture setWheelBrake;
	public Texture setWheelHandbrake;
	public GUITexture setWheelWheel;

	void Awake () {
		instance = this;
	}

	public void OpenChat () {
		friendAdd.SetActive(false);
		claimAdd.SetActive(false);
		chatPanel.SetActive(true);
	}
}
