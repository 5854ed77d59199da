/*
 * A serializable, mutable float pair that converts to and from Unity's Vector2.
 */
using System;
using UnityEngine;

[Serializable]
public class Vector
{
	public float X;

	public float Y;

	public Vector()
	{
		this.X = 0f;
		this.Y = 0f;
	}

	public Vector(float x, float y)
	{
		this.X = x;
		this.Y = y;
	}

	public Vector(Vector2 v)
	{
		this.X = v.x;
		this.Y = v.y;
	}

	public void FromVector(Vector2 v)
	{
		this.X = v.x;
		this.Y = v.y;
	}

	public Vector2 ToVector()
	{
		return new Vector2(this.X, this.Y);
	}
}
