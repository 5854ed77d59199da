using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// WeaponClass's rules as the game reads them: the weapons decoded by DataManager, the stats of the
/// user's upgrade level, the shop card's bars and upgrade info, and the skin's abilities.
/// </summary>
[Collection("Game statics")]
public class WeaponTests
{
    const string Weapons = @"[
      { ""Id"": 0, ""Name"": ""Pistol"", ""Group"": 0, ""Level"": 1, ""Priority"": 1, ""UpgradesCount"": 2, ""Stats"": [
        { ""Damage"": 10, ""Ammo"": 12, ""AttackSpeed"": 0.5, ""ReloadTime"": 1.5, ""Pellet"": 1, ""Range"": 8, ""Seek"": 6.5, ""MoveSpeed"": 4,
          ""MoneyPrice"": 100, ""UpgradePrice"": 0, ""GoldPrice"": 500, ""SpecialPrice"": """" },
        { ""Damage"": 15, ""Ammo"": 12, ""AttackSpeed"": 0.5, ""ReloadTime"": 1.5, ""Pellet"": 1, ""Range"": 8, ""Seek"": 6.5, ""MoveSpeed"": 4,
          ""MoneyPrice"": 100, ""UpgradePrice"": 250, ""GoldPrice"": 500, ""SpecialPrice"": """" } ] },
      { ""Id"": 1, ""Name"": ""Rifle"", ""Group"": 2, ""Level"": 1, ""Priority"": 3, ""UpgradesCount"": 2, ""Stats"": [
        { ""Damage"": 20, ""Ammo"": 30, ""AttackSpeed"": 0.2, ""ReloadTime"": 2, ""Pellet"": 1, ""Range"": 10, ""Seek"": 7, ""MoveSpeed"": 3.5,
          ""MoneyPrice"": 400, ""UpgradePrice"": 0, ""GoldPrice"": 900, ""SpecialPrice"": """" },
        { ""Damage"": 20, ""Ammo"": 40, ""AttackSpeed"": 0.1, ""ReloadTime"": 2, ""Pellet"": 1, ""Range"": 10, ""Seek"": 7, ""MoveSpeed"": 3.5,
          ""MoneyPrice"": 400, ""UpgradePrice"": 300, ""GoldPrice"": 900, ""SpecialPrice"": """" } ] }
    ]";

    static void DecodeUser(string inventory, int skinId)
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "weapontests");
        Directory.CreateDirectory(Application.persistentDataPath);
        var json = @"{ ""uid"": ""u1"", ""name"": ""Tester"", ""noAds"": 0, ""skinId"": " + skinId + @", ""exp"": 0, ""money"": 0,
            ""currentRank"": 0, ""ranks"": [ { ""isOpen"": true } ], ""weaponsInventory"": " + inventory + @",
            ""tasks"": [ { ""id"": 1, ""isFinished"": false, ""isLooked"": false, ""currentResult"": 0, ""target"": 5, ""reward"": 10 } ],
            ""lastTaskUpdate"": """ + System.DateTime.Now + @""", ""skins"": [ 0 ], ""weaponUpgradeLegend"": [ [0], [0], [1], [1] ],
            ""kills"": 0, ""deaths"": 0, ""wins"": 0, ""loss"": 0, ""maxkills"": 0, ""weaponsUsed"": { ""0"": 1 }, ""rate"": 0 }";
        DataManager.DecodeUser(Encoding.UTF8.GetBytes(json));
    }

    [Fact]
    public void ShopReadsTheStatsOfTheUsersUpgradeLevel()
    {
        DataManager.DecodeWeapons(Weapons);
        DecodeUser("[0, -1]", 0);
        var pistol = DataManager.GameWeapons[0];

        // The battle shop's card: the bars against the best top-level weapon (damage 20, ammo 40,
        // attack speed 0.1), the upgrade's price and what it gives.
        Assert.Equal(new float[] { 20, 40, 0.1f }, DataManager.GetMaximalWeaponsParametrs());
        Assert.Equal(new[] { 0.5f, 0.3f, 0.2f }, pistol.GetWeaponParametrs());
        Assert.Equal(10, pistol.ActualStats().Damage);
        Assert.Equal(250, pistol.UpgradeStats().UpgradePrice);
        Assert.Equal(new[] { "+5", "$damage" }, pistol.GetUpgradedParametrInfo());

        // As BattleUI.ClickUpgradeWeapon raises the level after the server agrees.
        DataManager.User.WeaponsInventory[0] = Mathf.Clamp(DataManager.User.WeaponsInventory[0] + 1, 0, pistol.UpgradesCount - 1);
        Assert.Equal(15, pistol.ActualStats().Damage);
        Assert.Equal(250, pistol.ActualStats().UpgradePrice);
        Assert.Null(pistol.GetUpgradedParametrInfo());

        // A weapon not owned (-1) reads its first level.
        Assert.Equal(30, DataManager.GameWeapons[1].ActualStats().Ammo);
    }

    [Fact]
    public void SkinAbilitiesChangeTheStatsAfterRefresh()
    {
        DataManager.DecodeWeapons(Weapons);
        DataManager.DecodeSkins(@"[ { ""_id"": 0, ""name"": ""Base"", ""isDisplayedInShop"": true, ""isDisplayed"": true, ""abilitysId"": [1, 2],
            ""specialprice"": """", ""goldprice"": 0 } ]");
        DataManager.DecodeAbilitys(@"[ { ""_id"": 1, ""name"": ""Damage"", ""isActivated"": true, ""value"": 1.5 },
            { ""_id"": 2, ""name"": ""ReloadTime"", ""isActivated"": false, ""value"": 0.5 } ]");
        DecodeUser("[0, 0]", 0);

        // As the servers do before a battle's players are made.
        DataManager.RefreshWeaponsAbilitys();

        var rifle = DataManager.GameWeapons[1];
        Assert.Equal(30, rifle.ActualStats().Damage);
        Assert.Equal(2f, rifle.ActualStats().ReloadTime);
        // The data itself keeps its values.
        Assert.Equal(20, rifle.Stats[0].Damage);
    }
}
