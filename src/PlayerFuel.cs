/*
 * Drives a fuel gauge: it shows the gauge sprite, turns a needle and sets a fill amount in
 * proportion to fuel over maxfuel, and tints the tank icon red below 5 fuel.
 */
using UnityEngine;

public class PlayerFuel : MonoBehaviour
{
	public GameObject sprite;

	public UISprite background;

	public UISprite tank;

	public Transform pivotArrow;

	public void Show(float fuel, float maxfuel)
	{
		this.sprite.SetActive(true);
		Quaternion localRotation = this.pivotArrow.localRotation;
		// The needle angle runs linearly from -70 degrees when empty to +70 when full. For
		// example, with maxfuel 40 and fuel 10: (10 - 20) * 140 / 40 = -35.
		localRotation.eulerAngles = new Vector3(0f, 180f, Mathf.Clamp((fuel - maxfuel / 2f) * 140f / maxfuel, -70f, 70f));
		// The fill is mapped into 0.1..0.9 rather than 0..1. For example, half fuel gives 0.5 *
		// 0.8 + 0.1 = 0.5.
		this.background.fillAmount = Mathf.Clamp(fuel / maxfuel * 0.8f + 0.1f, 0.1f, 0.9f);
		this.pivotArrow.localRotation = localRotation;
		if (fuel < 5f)
		{
			this.tank.color = Color.red;
		}
		else
		{
			this.tank.color = Color.white;
		}
	}
}
