/// <summary>
/// One player's row of the end-of-battle table. LastKills is the server time of the player's last
/// kill; it breaks ties in kills.
/// </summary>
public class ResultData
{
    public string UID;
    public string Name;
    public int Kills;
    public int Deaths;
    public float LastKills;
    public int GoldReward;
    public int Exp;
    public BattleTeam Team;
}
