/*
 * Fields for the points menu: its buttons, an on flag and an animation.
 */
using UnityEngine;

public class PointsMenu : MonoBehaviour {
	public GameObject shotBtm;
	public bool isOn;
	public Animation menuAnimation;
	public GameObject tcsBtn;
}
