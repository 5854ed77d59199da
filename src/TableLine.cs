/*
 * Shows one scoreboard row: ClearInfo blanks it with dashes and hides the team marker for an empty
 * slot, UpdateInfo shows a player's nick, kills, deaths and team colour, and both set the position
 * number and the row background's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableLine : MonoBehaviour
{
    public Text Nick;
    public Text Deaths;
    public Text Kills;
    public Image Team;
    public Text Pos;


    public void  ClearInfo(int pos, float alpha)
    {
        Nick.text = "-";
        Deaths.text = "-";
        Kills.text = "-";
        Team.gameObject.SetActive(false);
        Pos.text = pos.ToString();
        // The Image is the one on the row's own object.
        GetComponent<Image>().color = new Color(1,1,1,alpha);
    }

    public void SetFont(Font fnt)
    {
        Nick.font = fnt;
        Deaths.font = fnt;
        Kills.font = fnt;
        Pos.font = fnt;
    }
    public void UpdateInfo(BattlePlayer player, Color team, int pos, float alpha)
    {
        Team.gameObject.SetActive(true);
        Nick.text = player.Nick;
        Deaths.text = player.Deaths.ToString();
        Kills.text = player.Kills.ToString();
        Team.color = team;
        Pos.text = pos.ToString();
        GetComponent<Image>().color = new Color(1, 1, 1, alpha);
    }
}
