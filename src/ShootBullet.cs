/*
 * Holds a shot's point, kill flag and player ids, which are -1 until set.
 */
using UnityEngine;

public class ShootBullet{
    public Vector3 Point;
    public bool Kill = false;
    public int PlayerId = -1;
    public int TargetId = -1;
}
