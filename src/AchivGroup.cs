/// <summary>
/// The battle events an achievement counts, as the int "group" of the achievements data.
/// </summary>
public enum AchivGroup
{
    Kill = 0,
    Die = 1,
    Series = 2,
    BattleEnd = 3
}
