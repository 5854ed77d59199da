/*
 * Serializable rectangle bounds given as four floats, with no behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class MapCollider
{
	public float Left;

	public float Right;

	public float Top;

	public float Bottom;

	public MapCollider()
	{
	}
}
