/*
 * Fills an end-of-song results panel of Unity UI Text fields from the values passed to
 * UpdateScoreUI. The difficulty and song-count labels come from the current difficulty held by
 * InfoController. Scores are formatted with digit grouping, and distance and count values are
 * shown as plain integers. The language refresh runs before the restart label's "RESTART"
 * placeholder is replaced with the restart key's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinalScoreUI : MonoBehaviour
{
    public Text difficulty;
    public Text mulitplier;
    public Text percent;
    public Text score;
    public Text startScore;
    public Text distance;
    public Text distanceSlid;
    public Text distanceWall;
    public Text enemies;
    public Text obstacles;
    public Text songCount;

    public Text restart;

    public void UpdateScoreUI(float mult, float p, double s, double ss, int dis, int disSlid, int disWall, int e, int ob, bool failed)
    {
        switch (InfoController.instance.difficulty)
        {
            case (int)BulletDifficulty.Easy:
                difficulty.text = "Played on Easy";
                songCount.text = "Songs Beat on Easy: +1";
                break;
            case (int)BulletDifficulty.Normal:
                difficulty.text = "Played on Normal";
                songCount.text = "Songs Beat on Normal: +1";
                break;
            case (int)BulletDifficulty.Hard:
                difficulty.text = "Played on Hard";
                songCount.text = "Songs Beat on Hard: +1";
                break;
            case (int)BulletDifficulty.Insane:
                difficulty.text = "Played on Insane";
                songCount.text = "Songs Beat on Insane: +1";
                break;
            default:
                difficulty.text = "Played on Custom";
                songCount.text = string.Empty;
                break;
        }

        // A failed run clears the song-count line even after a difficulty case has filled it.
        songCount.text = failed ? string.Empty : songCount.text;

        // The percentage is rounded to a whole number first, so p = 0.876 shows "88% : x0.88".
        percent.text = "Finished Song " + Mathf.RoundToInt((p * 100)) + "% : x" + Mathf.RoundToInt((p * 100)) / 100f;
        mulitplier.text = "Score Multiplied by x" + (mult);

        string startString = ss.ToString("N2");
        // Dropping ".00" hides the decimals only for whole values, so 1234.5 still shows
        // "1,234.50".
        startScore.text = startString.Replace(".00", string.Empty);

        string displayString = s.ToString("N2");
        score.text = string.Empty;
        // Copies characters up to the first '.', which truncates rather than rounds: "1,234.99"
        // shows "1,234".
        for (int i = 0; i < displayString.Length; i++)
        {
            if (displayString[i] != '.')
                score.text += displayString[i];
            else
                break;
        }

        distance.text = dis + "";
        distanceSlid.text = disSlid + "";
        distanceWall.text = disWall + "";
        enemies.text = e + "";
        obstacles.text = ob + "";

        // The check runs after UpdateLanguage, so it sees the restart text as that refresh leaves
        // it.
        LanguageController.instance.UpdateLanguage();
        if (restart.text.Contains("RESTART"))
            restart.text = restart.text.Replace("RESTART", KeyController.instance.restartSong.ToString().ToUpper());
    }
}
