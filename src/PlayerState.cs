/*
 * Player states with explicit values; 2 has no name.
 */
using UnityEngine;

public enum PlayerState
{
    None = 0,
    Shoot = 1,
    Death = 3
}
