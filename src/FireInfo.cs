/*
 * Value-type record of one fire command: shot origin, direction and range, contact point, shooter
 * and target ids, damage, health, timing values and bullet count.
 */
using UnityEngine;

public struct FireInfo
{
    public FireCmdType CmdType;
    public Vector2 Pos;
    public Vector2 Direction;
    public float Range;
    public Vector2 ContactPoint;
    public int Shooter;
    public int Target;
    public int Damage;
    public int Hp;
    public float DownTime;
    public float UpTime;
    public float ReloadTime;
    public int BulletCount;
}
