/*
 * Builds the player profile from a server dictionary using decode helpers. RefreshUserRankStats
 * and RefreshUserTasks reuse these helpers to update parts of the profile from UTF-8 JSON bytes.
 * It derives a win percentage and a favourite weapon, and asks DataManager for rank progress and
 * skin abilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class UserClass
{
	public string UID;

	public string DisplayName;

	public int Money;

	public int CurrentRank;

	public int Exp;

	public int SkinId;

	public int[] Skins;

	public int noAds;

	public int KillStat;

	public int DeathStat;

	public int WinStat;

	public int LoseStat;

	public int MaxKillStat;

	public int WorldStat;

	public int PercStat;

	public int FavWeaponStat = 1;

	public DateTime LastTaskUpgradeTime;

	public int[] WeaponsInventory;

	public int[][] WeaponUpgradeLegend;

	public Dictionary<string, object> WeaponsStatistic;

	public bool[] Ranks;

	public TaskClass[] Tasks;

	public UserClass(Dictionary<string, object> data)
	{
		this.UID = Convert.ToString(data["uid"]);
		// The anonymous UID is stored only when none is saved yet, so the first profile's uid is
		// the one kept.
		string anonymousUID = SettingsManager.GetAnonymousUID();
		if (string.IsNullOrEmpty(anonymousUID))
		{
			SettingsManager.SetAnonymousUID(this.UID);
		}
		this.DisplayName = Convert.ToString(data["name"]);
		this.noAds = Convert.ToInt32(data["noAds"]);
		this.SkinId = Convert.ToInt32(data["skinId"]);
		this.DecodeCurrentUserExp(data["exp"]);
		this.DecodeCurrentUserGold(data["money"]);
		this.DecodeCurrentUserRank(data["currentRank"]);
		this.DecodeUserRanksData(data["ranks"]);
		this.DecodeWeaponsInventory(data["weaponsInventory"]);
		this.DecodeUserTasksData(data["tasks"]);
		this.DecodeLastTaskUpdate(data["lastTaskUpdate"]);
		// These "as" casts give null when the value is not the exact array or dictionary type.
		this.Skins = data["skins"] as int[];
		this.WeaponUpgradeLegend = data["weaponUpgradeLegend"] as int[][];
		this.KillStat = Convert.ToInt32(data["kills"]);
		this.DeathStat = Convert.ToInt32(data["deaths"]);
		this.WinStat = Convert.ToInt32(data["wins"]);
		this.LoseStat = Convert.ToInt32(data["loss"]);
		this.MaxKillStat = Convert.ToInt32(data["maxkills"]);
		this.WeaponsStatistic = data["weaponsUsed"] as Dictionary<string, object>;
		// When "rate" is not integer text, the world stat is 0.
		if (!int.TryParse(data["rate"].ToString(), out this.WorldStat))
		{
			this.WorldStat = 0;
		}
		if (this.WinStat <= 0)
		{
			this.PercStat = 0;
		}
		else
		{
			// With 3 wins and 1 loss, 3/4*100 gives 75. With 1 win and 199 losses the result
			// truncates to 0, and the clamp lifts it to 1, so any player with a win shows at least
			// 1%.
			this.PercStat = Mathf.Clamp((int)((float)this.WinStat / (this.LoseStat + this.WinStat) * 100f), 1, 100);
		}
		// The weapon id (key of weaponsUsed) with the highest use count.
		this.FavWeaponStat = Convert.ToInt32(this.WeaponsStatistic.OrderBy(w => Convert.ToInt32(w.Value)).Last().Key);
		AchivManager.SetLeaderBoardScore("LEADERBOARD_ID_PLACEHOLDER", this.KillStat, (bool result) => {
		});
		if (this.noAds > 0)
		{
			AdManager.DisableAds();
		}
	}

	public void DecodeUserRanksData(object value)
	{
		// Entry i corresponds to rank index i. CheckRankHaveNotOpenedChest relies on that when it
		// indexes with CurrentRank.
		Dictionary<string, object>[] ranks = value as Dictionary<string, object>[];
		this.Ranks = new bool[ranks.Length];
		for (int i = 0; i < ranks.Length; i++)
		{
			this.Ranks[i] = Convert.ToBoolean(ranks[i]["isOpen"]);
		}
	}

	public void DecodeCurrentUserRank(object value)
	{
		this.CurrentRank = Convert.ToInt32(value);
	}

	public void DecodeCurrentUserExp(object value)
	{
		this.Exp = Convert.ToInt32(value);
	}

	public void DecodeWeaponsInventory(object value)
	{
		this.WeaponsInventory = value as int[];
	}

	public void DecodeCurrentUserGold(object value)
	{
		this.Money = Convert.ToInt32(value);
	}

	/// <summary>
	/// DateTime.Parse reads the server's text in the invariant culture, whatever the device's.
	/// </summary>
	public void DecodeLastTaskUpdate(object value)
	{
		this.LastTaskUpgradeTime = DateTime.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Tasks is sized again whenever the list's length changes; otherwise later lists overwrite by
	/// index.
	/// </summary>
	public void DecodeUserTasksData(object value)
	{
		Dictionary<string, object>[] tasks = value as Dictionary<string, object>[];
		if (tasks == null)
		{
			return;
		}
		int length = tasks.Length;
		if (this.Tasks == null || this.Tasks.Length != length)
		{
			this.Tasks = new TaskClass[length];
		}
		for (int i = 0; i < length; i++)
		{
			this.Tasks[i] = new TaskClass(tasks[i]);
		}
	}

	/// <summary>
	/// The result is true when the current rank gives a weapon or skin (a non-negative id) and that
	/// rank's isOpen flag is still false.
	/// </summary>
	public bool CheckRankHaveNotOpenedChest()
	{
		RankClass rank = DataManager.Ranks[this.CurrentRank];
		if ((rank.WeaponIdReward >= 0 || rank.SkinReward >= 0) && !this.Ranks[this.CurrentRank])
		{
			return true;
		}
		return false;
	}

	public void RefreshUserRankStats(byte[] bb)
	{
		// All four keys must be present. Exp and the tasks are left unchanged.
		Dictionary<string, object> data = JsonFx.Json.JsonReader.Deserialize(Encoding.UTF8.GetString(bb)) as Dictionary<string, object>;
		this.DecodeCurrentUserRank(data["currentRank"]);
		this.DecodeUserRanksData(data["ranks"]);
		this.DecodeCurrentUserGold(data["money"]);
		this.DecodeWeaponsInventory(data["weaponsInventory"]);
	}

	public void RefreshUserTasks(byte[] bb)
	{
		Dictionary<string, object> data = JsonFx.Json.JsonReader.Deserialize(Encoding.UTF8.GetString(bb)) as Dictionary<string, object>;
		// "tasks" is required, while "lastTaskUpdate" and "money" are applied only if present.
		this.DecodeUserTasksData(data["tasks"]);
		object lastTaskUpdate;
		if (data.TryGetValue("lastTaskUpdate", out lastTaskUpdate))
		{
			this.DecodeLastTaskUpdate(lastTaskUpdate);
		}
		object money;
		if (data.TryGetValue("money", out money))
		{
			this.DecodeCurrentUserGold(money);
		}
	}

	/// <summary>
	/// Returns progress through the current rank as a fraction. If the current rank needs 100, the
	/// next needs 300 and Exp is 200, the result is (200-100)/(300-100) = 0.5. At the last rank it
	/// returns 1, and the result is not clamped.
	/// </summary>
	public float GetExpirienceInPercents()
	{
		if (this.CurrentRank + 1 >= DataManager.Ranks.Count)
		{
			return 1f;
		}
		float exp = (float)this.Exp - DataManager.GetRankStats(this.CurrentRank).RequiredExp;
		return exp / (DataManager.GetNextRankStats(this.CurrentRank).RequiredExp - DataManager.GetRankStats(this.CurrentRank).RequiredExp);
	}

	public int[] GetAbilitysId()
	{
		// Abilities follow the equipped SkinId, not the owned Skins array.
		return DataManager.GetSkinSettings(this.SkinId).AbilitysId;
	}
}
