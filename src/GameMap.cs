/*
 * ScriptableObject holding a map id and a jagged array of integer tiles.
 */
using UnityEngine;

public class GameMap : ScriptableObject
{
    public int Id;
    public int[][] Tiles;
}
