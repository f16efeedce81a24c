/*
 * ShowCoef shows the multiplier, as "x3" for 3, and ShowScore writes the score. AnimateScore plays
 * the animation and hides the multiplier and combo marks.
 */
using UnityEngine;

public class DriftUI : MonoBehaviour {
	public UILabel coefLabel;
	public UILabel scoreLabel;
	public GameObject comboReady;
	public Animation scoreAnimation;

	public void ShowCoef (int coef) {
		coefLabel.gameObject.SetActive(true);
		coefLabel.text = "x" + coef;
	}

	public void ShowScore (int score) {
		scoreLabel.text = score.ToString();
	}

	public void ReadyForCombo () {
		comboReady.SetActive(true);
	}

	public void AnimateScore () {
		scoreAnimation.Play();
		coefLabel.gameObject.SetActive(false);
		comboReady.SetActive(false);
	}
}
