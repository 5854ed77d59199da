/// <summary>
/// One kill in battle, with the team kill counts after it and the money the killer earns.
/// </summary>
public class BattleKill
{
    public int TargetId;
    public int KillerId;
    public BattlePlayer Target;
    public BattlePlayer Killer;
    public bool LocalPlayer;
    public int[] Kills;
    public int Price;
}
