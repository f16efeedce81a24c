/*
 * Writes one plate number and one region string into TextMesh components on front and rear plate
 * objects, and hides those plates again. Each side is updated only when both its number object and
 * its region object are assigned, so a car with no rear plate is skipped without error.
 */
using UnityEngine;

public class Plates : MonoBehaviour
{
	public GameObject plateF;

	public GameObject plateFReg;

	public GameObject plateR;

	public GameObject plateRReg;

	public void ShowPlates(string number, string region)
	{
		if (this.plateF != null && this.plateFReg != null)
		{
			this.plateF.SetActive(true);
			this.plateF.GetComponent<TextMesh>().text = number;
			this.plateFReg.GetComponent<TextMesh>().text = region;
		}
		if (this.plateR != null && this.plateRReg != null)
		{
			this.plateR.SetActive(true);
			this.plateR.GetComponent<TextMesh>().text = number;
			this.plateRReg.GetComponent<TextMesh>().text = region;
		}
	}

	/// <summary>
	/// Only the two number objects are deactivated here; the region objects keep whatever active
	/// state they had.
	/// </summary>
	public void HidePlates()
	{
		if (this.plateF != null)
		{
			this.plateF.SetActive(false);
		}
		if (this.plateR != null)
		{
			this.plateR.SetActive(false);
		}
	}
}
