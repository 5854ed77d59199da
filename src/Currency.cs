/*
 * Currency kinds stored as a byte: Normal is 0 and Battle is 1.
 */
using UnityEngine;

public enum Currency : byte
{
    Normal,
    Battle
}
