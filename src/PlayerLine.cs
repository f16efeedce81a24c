/*
 * Shows a single bar above a player that reports the first nonzero value among cop time, bandit
 * time and health. The bar is blue, red or green for those three cases, and its X scale gives the
 * fraction. The whole bar is hidden when all three are zero or negative.
 */
using UnityEngine;

public class PlayerLine : MonoBehaviour
{
	public GameObject pivot;

	public GameObject wanted;

	public Transform line;

	public float timeCop;

	public float timeBandit;

	public float hp;

	private Color blue = new Color(49f / 255f, 120f / 255f, 216f / 255f);

	private Color red = new Color(216f / 255f, 49f / 255f, 49f / 255f);

	private Color green = new Color(47f / 255f, 195f / 255f, 85f / 255f);

	public void Show()
	{
		// The order sets the priority: cop time hides bandit time and health, and bandit time
		// hides health.
		if (this.timeCop > 0f)
		{
			this.pivot.SetActive(true);
			this.line.GetComponent<SpriteRenderer>().color = this.blue;
			// A value of 10 or more gives a full bar. For example, timeCop 5 gives an X scale of
			// 0.5.
			this.line.localScale = new Vector3(Mathf.Clamp01(this.timeCop / 10f), 0.8f, 0.8f);
		}
		else if (this.timeBandit > 0f)
		{
			this.pivot.SetActive(true);
			this.line.GetComponent<SpriteRenderer>().color = this.red;
			this.line.localScale = new Vector3(Mathf.Clamp01(this.timeBandit / 10f), 0.8f, 0.8f);
		}
		else if (this.hp > 0f)
		{
			this.pivot.SetActive(true);
			this.line.GetComponent<SpriteRenderer>().color = this.green;
			// Health is scaled against 100, so hp 30 gives 0.3. The Z scale here is 0.9 instead of
			// 0.8.
			this.line.localScale = new Vector3(Mathf.Clamp01(this.hp / 100f), 0.8f, 0.9f);
		}
		else
		{
			this.pivot.SetActive(false);
		}
	}
}
