using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after the score screen: the rank before and after the run or fight, and the score it
/// added.
/// </summary>
public class RankUI : MonoBehaviour
{
    public Text rankBefore;
    public Text rankAfter;
    public Text scoreGained;

    void OnEnable()
    {
        InfoController info = InfoController.instance;
        rankBefore.text = "Rank " + info.rankHolder;
        rankAfter.text = "Rank " + info.leaderboard.rank;
        scoreGained.text = "+" + InfoController.noDecimal((info.leaderboard.accumulativeScore - info.scoreHolder).ToString("N2"));
        LanguageController.instance.UpdateLanguage();
    }
}
