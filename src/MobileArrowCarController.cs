/*
 * A CarController that adds left and right steering buttons.
 */
using UnityEngine;

public class MobileArrowCarController : CarController {
	public GUITexture steerLeftButton;
	public GUITexture steerRightButton;
}
