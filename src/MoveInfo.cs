/*
 * Holds a position, an input axis and a direction; AddAxis sums input into Axis.
 */
using UnityEngine;

public struct MoveInfo {
	public Vector2 Pos;
	public Vector2 Axis;
	public Vector2 Dir;

	public void AddAxis(Vector2 ax)	{
		Axis += ax;
	}
}
