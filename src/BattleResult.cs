using System.Collections.Generic;

/// <summary>
/// The end of a battle: the team kills, every player's row and the local player's own row.
/// </summary>
public class BattleResult
{
    public ResultData MyResult;
    public int RedTeamKills;
    public int BlueTeamKills;
    public List<ResultData> List;
}
