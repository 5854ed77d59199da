/// <summary>
/// The two teams, cast from the int team of the servers.
/// </summary>
public enum BattleTeam
{
    Red = 0,
    Blue = 1
}
