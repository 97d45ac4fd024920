using UnityEngine;
using UnityEngine.UI;

public class BossButton : MonoBehaviour
{
    public new Text name;
    public Image image;
    public int number;
    public int level;
    public int neededRank;
    public PlayMenu menu;
    // Shown while the player's rank is below neededRank, with the rank it unlocks at.
    public GameObject locked;
    public Text tillrank;

    //Call in onClick of the button
    public void Click()
    {
        menu.ChooseBoss(number, level);
        SFXController.instance.PlayButtonSFX();
    }
}
