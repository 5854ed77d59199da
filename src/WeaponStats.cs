using System;
using System.Collections.Generic;

/// <summary>
/// A weapon's stats at one upgrade step (one entry of the weapon's "Stats"). AttackSpeed and
/// ReloadTime are seconds, so less is faster; Seek is the camera size. UpgradePrice is the battle
/// money that buys this step from the one before, MoneyPrice buys the weapon in battle, GoldPrice
/// in the gold shop, and a non-empty SpecialPrice marks a weapon that gold does not buy.
/// </summary>
public class WeaponStats
{
    public int Damage;
    public int Ammo;
    public float AttackSpeed;
    public float ReloadTime;
    public int Pellet;
    public int Range;
    public float Seek;
    public float MoveSpeed;
    public int MoneyPrice;
    public int UpgradePrice;
    public int GoldPrice;
    public string SpecialPrice;

    public WeaponStats(Dictionary<string, object> data)
    {
        Damage = Convert.ToInt32(data["Damage"]);
        Ammo = Convert.ToInt32(data["Ammo"]);
        AttackSpeed = Convert.ToSingle(data["AttackSpeed"]);
        ReloadTime = Convert.ToSingle(data["ReloadTime"]);
        Pellet = Convert.ToInt32(data["Pellet"]);
        Range = Convert.ToInt32(data["Range"]);
        Seek = Convert.ToSingle(data["Seek"]);
        MoveSpeed = Convert.ToSingle(data["MoveSpeed"]);
        MoneyPrice = Convert.ToInt32(data["MoneyPrice"]);
        UpgradePrice = Convert.ToInt32(data["UpgradePrice"]);
        GoldPrice = Convert.ToInt32(data["GoldPrice"]);
        SpecialPrice = Convert.ToString(data["SpecialPrice"]);
    }

    public WeaponStats Copy()
    {
        return (WeaponStats)MemberwiseClone();
    }
}
