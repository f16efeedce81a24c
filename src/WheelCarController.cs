/*
 * A CarController with a steering-wheel button and its own camera.
 */
using UnityEngine;

public class WheelCarController : CarController {
	public GUITexture wheelButton;
	public Camera cam;
}
