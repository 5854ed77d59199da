/*
 * Plain data for one item in a local room: id, type, position, value, and a flag set once it has
 * been added to the battle.
 */
using UnityEngine;

public class LocalServerItem
{
    public int id;
    public BattleItemType type;
    public Vector2 position;
    public bool isSpawned;
    public int value;

    public LocalServerItem(int id, BattleItemType type, Vector2 position, int value)
    {
        this.id = id;
        this.type = type;
        this.position = position;
        this.value = value;
    }
}
