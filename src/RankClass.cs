/*
 * Immutable rank definition read from a dictionary of server fields. Its color comes from an RGB
 * integer array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RankClass
{
	public readonly int Id;

	public readonly string Name;

	public readonly int RequiredExp;

	public readonly int GoldReward;

	public readonly int WeaponIdReward;

	public readonly int SkinReward;

	public readonly bool isOpen;

	public readonly Color RankColor;

	public RankClass(Dictionary<string, object> data)
	{
		this.Id = Convert.ToInt32(data["_id"]);
		this.Name = Convert.ToString(data["name"]);
		this.RequiredExp = Convert.ToInt32(data["requiredExp"]);
		this.GoldReward = Convert.ToInt32(data["goldReward"]);
		this.WeaponIdReward = Convert.ToInt32(data["weaponIdReward"]);
		this.SkinReward = Convert.ToInt32(data["skinReward"]);
		this.isOpen = Convert.ToBoolean(data["isOpen"]);
		this.RankColor = this.PharseColor(data["color"] as int[]);
	}

	/// <summary>
	/// Needs at least three elements in the range 0–255, and alpha is left at 1. For example,
	/// {255,128,0} gives roughly (1, 0.502, 0).
	/// </summary>
	private Color PharseColor(int[] rgb)
	{
		return new Color(rgb[0] / 255f, rgb[1] / 255f, rgb[2] / 255f);
	}
}
