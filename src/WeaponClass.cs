using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A weapon of the game data. The weapons file is a JSON array of:
/// <code>
/// {
///   "Id": 1,                  // key of DataManager.GameWeapons and of the user's weaponsInventory
///   "Name": "Pistol",
///   "Group": 0,               // 0..3, the battle shop's four groups
///   "Level": 1,               // 1..3, the tier inside the group (the gold shop's roulettes)
///   "Priority": 1,            // order in the gold shop; higher first
///   "UpgradesCount": 3,       // the number of Stats entries; upgrade levels are 0..UpgradesCount-1
///   "Stats": [                // one entry per upgrade level, from level 0
///     { "Damage": 10, "Ammo": 12, "AttackSpeed": 0.4, "ReloadTime": 1.5, "Pellet": 1,
///       "Range": 8, "Seek": 6.5, "MoveSpeed": 4.0,
///       "MoneyPrice": 100,      // battle money to buy the weapon in battle
///       "UpgradePrice": 0,      // battle money to reach this level from the one before
///       "GoldPrice": 500,       // gold to buy the weapon in the gold shop
///       "SpecialPrice": "" }    // non-empty: not sold for gold
///   ]
/// }
/// </code>
/// The stats in use are those of the user's upgrade level of the weapon (weaponsInventory: below 0
/// not owned, which reads level 0), changed by the active abilities of the user's skin: an
/// ability whose name is a stat's name ("Damage", "Ammo", "AttackSpeed", "ReloadTime", "Pellet",
/// "Range", "Seek", "MoveSpeed") multiplies that stat by its value.
/// </summary>
public class WeaponClass
{
	public readonly int Id;

	public readonly int Group;

	public readonly int Level;

	public readonly string Name;

	public readonly int Priority;

	public readonly int UpgradesCount;

	public readonly WeaponStats[] Stats;

	private readonly List<AbilityClass> _abilitys = new List<AbilityClass>();

	/// <summary>
	/// Every key must exist; a missing one throws KeyNotFoundException.
	/// </summary>
	public WeaponClass(Dictionary<string, object> data)
	{
		this.Id = Convert.ToInt32(data["Id"]);
		this.Name = Convert.ToString(data["Name"]);
		this.Group = Convert.ToInt32(data["Group"]);
		this.Level = Convert.ToInt32(data["Level"]);
		this.Priority = Convert.ToInt32(data["Priority"]);
		this.UpgradesCount = Convert.ToInt32(data["UpgradesCount"]);
		this.Stats = (data["Stats"] as Dictionary<string, object>[]).Select(s => new WeaponStats(s)).ToArray();
	}

	/// <summary>
	/// The stats at the user's upgrade level of this weapon.
	/// </summary>
	public WeaponStats ActualStats()
	{
		return this.ApplyAbilitys(this.Stats[this.UpgradeLevel()]);
	}

	/// <summary>
	/// The stats of the next upgrade level; at the top level, the top level's.
	/// </summary>
	public WeaponStats UpgradeStats()
	{
		return this.ApplyAbilitys(this.Stats[Math.Min(this.UpgradeLevel() + 1, this.Stats.Length - 1)]);
	}

	/// <summary>
	/// What the next upgrade gives, as { change, localisation key }, e.g. { "+5", "$damage" }: the
	/// first stat that changes, in the order damage, ammo, attack speed, reload time, pellets,
	/// range, seek, move speed. Null at the top level or when no stat changes.
	/// </summary>
	public string[] GetUpgradedParametrInfo()
	{
		var now = this.ActualStats();
		var next = this.UpgradeStats();
		var changes = new[]
		{
			new KeyValuePair<float, string>(next.Damage - now.Damage, "$damage"),
			new KeyValuePair<float, string>(next.Ammo - now.Ammo, "$ammo"),
			new KeyValuePair<float, string>(next.AttackSpeed - now.AttackSpeed, "$attackspeed"),
			new KeyValuePair<float, string>(next.ReloadTime - now.ReloadTime, "$reloadtime"),
			new KeyValuePair<float, string>(next.Pellet - now.Pellet, "$pellet"),
			new KeyValuePair<float, string>(next.Range - now.Range, "$range"),
			new KeyValuePair<float, string>(next.Seek - now.Seek, "$seek"),
			new KeyValuePair<float, string>(next.MoveSpeed - now.MoveSpeed, "$movespeed")
		};
		foreach (var change in changes)
		{
			if (Mathf.Abs(change.Key) > 0.0001f)
			{
				return new[] { (change.Key > 0 ? "+" : "") + change.Key.ToString("0.##"), change.Value };
			}
		}
		return null;
	}

	/// <summary>
	/// The shop card's three bars, each 0..1 against the best weapon of the game at its top level:
	/// damage, ammo and fire rate (the shortest AttackSpeed fills the bar).
	/// </summary>
	public float[] GetWeaponParametrs()
	{
		var max = DataManager.GetMaximalWeaponsParametrs();
		var stats = this.ActualStats();
		return new float[] { stats.Damage / max[0], stats.Ammo / max[1], max[2] / stats.AttackSpeed };
	}

	/// <summary>
	/// Takes the activated abilities of the user's current skin; call it again after the skin
	/// changes.
	/// </summary>
	public void CheckAbilitys()
	{
		this._abilitys.Clear();
		if (DataManager.User == null || DataManager.User.GetAbilitysId() == null)
		{
			return;
		}
		foreach (var abilityId in DataManager.User.GetAbilitysId())
		{
			var ability = DataManager.GetAbilitySettings(DataManager.User.SkinId, abilityId);
			if (ability != null && ability.isActivated)
			{
				this._abilitys.Add(ability);
			}
		}
	}

	private int UpgradeLevel()
	{
		var inventory = DataManager.User != null ? DataManager.User.WeaponsInventory : null;
		if (inventory == null)
		{
			return 0;
		}
		return Mathf.Clamp(inventory[this.Id], 0, this.Stats.Length - 1);
	}

	private WeaponStats ApplyAbilitys(WeaponStats stats)
	{
		if (this._abilitys.Count == 0)
		{
			return stats;
		}
		var changed = stats.Copy();
		foreach (var ability in this._abilitys)
		{
			switch (ability.Name)
			{
				case "Damage": changed.Damage = Mathf.RoundToInt(changed.Damage * ability.Value); break;
				case "Ammo": changed.Ammo = Mathf.RoundToInt(changed.Ammo * ability.Value); break;
				case "AttackSpeed": changed.AttackSpeed *= ability.Value; break;
				case "ReloadTime": changed.ReloadTime *= ability.Value; break;
				case "Pellet": changed.Pellet = Mathf.RoundToInt(changed.Pellet * ability.Value); break;
				case "Range": changed.Range = Mathf.RoundToInt(changed.Range * ability.Value); break;
				case "Seek": changed.Seek *= ability.Value; break;
				case "MoveSpeed": changed.MoveSpeed *= ability.Value; break;
			}
		}
		return changed;
	}
}
