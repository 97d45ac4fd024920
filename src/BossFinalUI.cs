/*
 * Shows the end-of-boss-fight panel: SetUI switches between the won and failed objects, and
 * UpdateScoreUI fills the text fields from the passed numbers and the difficulty held by
 * InfoController.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossFinalUI : MonoBehaviour {
	public GameObject won;
	public GameObject fail;

	public Text difficulty;
	public Text mulitplier;
	public Text startScore;
	public Text elapsed;
	public Text averageMulti;
	public Text score;

	public void SetUI(bool failed){
		won.SetActive (!failed);
		fail.SetActive (failed);
	}

	public void UpdateScoreUI(float mult, float avg, double startS, float e, double finalScore){
		// Values outside 0 to 3 leave the difficulty text as it was.
		switch (InfoController.instance.difficulty) {
		case 0:
			difficulty.text = "Played on Easy";
			break;
		case 1:
			difficulty.text = "Played on Normal";
			break;
		case 2:
			difficulty.text = "Played on Hard";
			break;
		case 3:
			difficulty.text = "Played on Insane";
			break;
		default:
			break;
		}
		mulitplier.text = "Score Multiplied by x" + mult;
		averageMulti.text = "x"+ avg;
		startScore.text = InfoController.noDecimal(startS.ToString("N2"));
		// Rounds to two decimals, for example 12.3456 becomes 1235, then 12.35 s.
		elapsed.text = "Time Elapsed: "+Mathf.RoundToInt(e*100)/100f +" s";
		score.text = InfoController.noDecimal(finalScore.ToString("N2"));
	}
}
