/*
 * Holds one enemy a bot may engage, with its id, position, and distance from the bot.
 */
using UnityEngine;

public class NearTarget
{
    public int targetId;
    public float distance;
    public Vector2 targetPosition;
}
