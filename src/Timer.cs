/*
 * Counts myTimer down to zero each frame, shows it as minutes and seconds, and deactivates Menu
 * once it reaches zero. Start adds pointTime once.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
	private void Update()
	{
		if (this.myTimer > 0f)
		{
			// Clamping at 0 keeps the label from going negative on the last frame.
			this.myTimer = Mathf.Max(this.myTimer - Time.deltaTime, 0f);
			int minutes = Mathf.FloorToInt(this.myTimer / 60f);
			// For example, 75.4 gives 1 minute and 15 seconds, shown as "1:15".
			int seconds = Mathf.FloorToInt(this.myTimer - minutes * 60);
			this.myLabel.text = string.Format("{0:0}:{1:00}", minutes, seconds);
		}
		if (this.myTimer <= 0f)
		{
			// Once the timer is at zero, this runs again every frame.
			this.Menu.SetActive(false);
		}
	}

	private void Start()
	{
		this.myTimer += this.pointTime;
		Debug.Log("+ 15 sec");
	}

	public GameObject point;

	public UILabel myLabel;

	public GameObject Menu;

	public float myTimer = 20f;

	public float pointTime = 15f;
}
