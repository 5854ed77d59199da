/// <summary>
/// Kinds of battle pickups, sent as a byte. They count from 1: BattleItem shows type 1 with its
/// first sprite.
/// </summary>
public enum BattleItemType
{
    money = 1,
    medpack = 2
}
