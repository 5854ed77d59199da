/*
 * Holds the game's static catalogues in memory. Each Decode method parses JSON text with JsonFx,
 * clears its dictionary and refills it, keying each object built from an entry by that object's
 * Id, so a repeat call replaces earlier data rather than merging. Lookups such as GetRankStats and
 * GetSkinSettings index those dictionaries directly, so the matching Decode call must have run
 * first. Settings holds integer values that other components read; GoldShopCard, for example,
 * reads its ad limits and card rewards from it. User is replaced as a whole by DecodeUser.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityTools;


public sealed class DataManager
{

    /// <summary>
    /// Source pool for GetAINickName; entries are used exactly as written, including any spaces.
    /// </summary>
    public static readonly string[] nicknames =
        {
            "Hellstaff", "Dominator", "Darkshaper", "AnnyMars", "Bloodray", "GAMER", "Skillet", "Bloodfire", "Kezan",
            "Ironfire", "Alien", "Blackbrand", "Topmen", "Alsantrius", "FEISKO", "Quemal", "Hellblade", "Juce ", "Azago",
            "Hellmaster", "iSlate", "Kerry", "Vikus", "AfinaS", "Reemiel", "Bliss", "OTANO", "Rageseeker", "Arador",
            "Gralinda", "Modar", "Arilak", "Arlana", "Beydar", "BoberMod", "Fesho", "Fomand", "Hi_Jacker", "Kamuro",
            "artman", "Briciraz", "Dalarin", "Groll", "Ishnllador", "Jugami", "Kison", "Velan", "Zacki", "Ahieones",
            "allegro", "anneli", "Arihelm", "Awene", "Bajinn", "Brakora", "Buzalas", "Datrim", "EXIBUZYW", "Kabandis",
            "Keath", "Kelerana", "Manris", "Tekasa", "Water", "Acebiolane", "Andromakus", "Arith", "Ballalune",
            "Ballazan", "Beabandis", "Beanisend", "Beardana", "caster", "Elizabeth", "Faulkree", "Frlas", "Golkree",
            "Miromice", "Nalme", "Nilador", "Qusserel", "Runemane", "Tantil", "Uyehuguita", "6snake6", "Adorardana",
            "Agalas", "Agalen", "Agarus", "Akinohn", "Akinozuru", "Anasius", "Arakus", "Arcanescar", "Arryar",
            "Arthunter", "Bandiri", "Bearus", "Beazezius", "Binar", "blac wolf", "blodrayne", "Brakree", "Bralore",
            "Brightfury", "Bukus", "Burisi", "Buriwield", "Butius", "Daizil", "Dibei", "Drelalak", "Dusar", "Erienan",
            "Faell", "Ferne", "Flocton", "Folsa", "Framokay", "Gaxaisvem", "Ghile", "Hucama", "Hugighma", "Kamick",
            "Lcena", "Llbery", "Manesenci", "Najinn", "Nightscar", "Pedar", "Sennnel", "Simple", "Tygolar", "xander",
            "Ygglune", "Abywis", "Adokelv", "Adoranin", "Adoraris", "Agagamand", "Agantrius", "Akinonris", "Akirg",
            "Akisame", "Alsath", "Altad", "Amarin", "Amhirishes", "Anaginn", "Anaragelv", "Anararius", "Anarasida",
            "Anardred", "Anarius", "Anayalore", "Andronrad", "Androrim", "Angana", "Anicasalar", "Araath", "Arashigore",
            "Arcanefist", "Ariurin", "Asyasya", "Atineda", "Auridora", "Authis", "avanger", "Barinirm", "Barit",
            "Beahelm", "Beazerdred", "Beranyle", "Berenn", "Berkohi", "BlackHaze", "Bladecliff", "Bludsong", "Bludworm",
            "Boraston", "Bragis", "Braswyn", "Breder", "Bremar", "Brialelis", "Broadraven", "Burgas", "Buridora",
            "Burilar", "Buzatus", "Celen", "Charyoll", "Clandratha", "Dagdalas", "Damdyagab", "Danrad", "Darkraven",
            "Debeme", "Delan", "Dellevar", "Der Bat", "Dorizius", "Fenrinos", "Flathan", "Gagas", "Gashakar", "Gathris",
            "Gavigamand", "Gavirus", "Gindian", "Goktilar", "Golkis", "Hanelynai", "Honeirsil", "inetserfer", "IWantYou",
            "Katius", "Khiceog", "Lightwind", "Llathidan", "Quellik", "Rocksmith", "Saberblade", "Sataxe", "Silly Dog",
            "tamada", "Ttexav", "Umdwyn", "Vispel", "Waiso", "Anarawield", "Anayajurus", "Anayanis", "Androwyn",
            "Aradwyn", "Arcanefire", "Ariseym", "Armin", "Balhala", "Ballardana", "Binthars", "BlessСhild", "Blueshaper"
        };

    public static readonly int[][] defaultUpgradeLegend =
        {
            new[] {1, 3, 8},
            new[] {9, 13, 16},
            new[] {20, 22, 26},
            new[] {29, 31, 35}
        };

    public const string Key_GoldCost = "goldCost";
    public const string Key_MoneyValue = "moneyValue";

    public static List<LocaleData> Locales = new List<LocaleData>();

    public static readonly Dictionary<int, SkinClass> Skins = new Dictionary<int, SkinClass>();

    public static readonly Dictionary<int, WeaponClass> GameWeapons = new Dictionary<int, WeaponClass>();

    public static readonly Dictionary<int, AbilityClass> Abilitys = new Dictionary<int, AbilityClass>();

    public static readonly Dictionary<int, RankClass> Ranks = new Dictionary<int, RankClass>();
    public static readonly Dictionary<int, MapSettings> Maps = new Dictionary<int, MapSettings>();

    /// <summary>
    /// Filled by DecodeSettings and read elsewhere with the indexer, which throws
    /// KeyNotFoundException for a missing key.
    /// </summary>
    public static readonly Dictionary<string, int> Settings = new Dictionary<string, int>();

    public static UserClass User;


    public delegate void MoneyEvent();

    public static MoneyEvent OnChangeMoney;

    public const int Promile = 1000;

    private static UnityAction<bool> _loadCallback;

    public static void DecodeSkins(string data)
    {
        Skins.Clear();
        // Expects the text to deserialize to an array of JSON objects; any other shape makes the
        // as-cast yield null and the loop throws. Two entries sharing an Id make Add throw after
        // the earlier entries are already stored.
        var jSkins = JsonReader.Deserialize(data) as Dictionary<string, object>[];
        foreach (var jSkin in jSkins)
        {
            var s = new SkinClass(jSkin);
            DataManager.Skins.Add(s.Id, s);
        }

    }

    public static void DecodeWeapons(string data)
    {
        GameWeapons.Clear();
        var jWeapons = JsonReader.Deserialize(data) as Dictionary<string, object>[];
        foreach (var jWeapon in jWeapons)
        {
            var w = new WeaponClass(jWeapon);
            GameWeapons.Add(w.Id, w);
        }

    }

    public static void DecodeRanks(string data)
    {
        Ranks.Clear();
        var jRanks = JsonReader.Deserialize(data) as Dictionary<string, object>[];
        foreach (var jRank in jRanks)
        {
            var r = new RankClass(jRank);
            Ranks.Add(r.Id, r);
        }
    }

    public static void DecodeMaps(string data)
    {
        DataManager.Maps.Clear();

        var jMaps = JsonReader.Deserialize(data) as Dictionary<string, object>[];
        foreach (var jMap in jMaps)
        {
            var m = new MapSettings(jMap);
            DataManager.Maps.Add(m.Id, m);
        }
    }

    public static void DecodeUser(byte[] bytes)
    {
        // The payload arrives as raw bytes, so it is read as UTF-8 text before being parsed as a
        // single JSON object.
        var json = Encoding.UTF8.GetString(bytes);
        var jUser = JsonReader.Deserialize(json) as Dictionary<string, object>;
        User = new UserClass(jUser);
    }

    public static void DecodeAbilitys(string data)
    {
        Abilitys.Clear();

        var jAbilitys = JsonReader.Deserialize(data) as Dictionary<string, object>[];
        foreach (var jAbility in jAbilitys)
        {
            var a = new AbilityClass(jAbility);
            DataManager.Abilitys.Add(a.Id, a);
        }
    }

    public static void DecodeSettings(string data)
    {
        Settings.Clear();

        // Unlike the catalogues, settings arrive as one JSON object; each value goes through
        // Convert.ToInt32, so a fractional number is rounded and a string that is not a number
        // throws.
        var jSettings = JsonReader.Deserialize(data) as Dictionary<string, object>;
        foreach (var keyValuePair in jSettings)
        {
            Settings.Add(keyValuePair.Key, Convert.ToInt32(keyValuePair.Value));
        }
    }

    /// <summary>
    /// Reads a 4-byte int at offset p in the platform's byte order and advances p past it, so
    /// consecutive calls walk a packed buffer: from p = 0, two calls read bytes 0–3 and 4–7 and
    /// leave p at 8.
    /// </summary>
    private static int DecodeInt(byte[] bytes, ref int p)
    {
        var d = BitConverter.ToInt32(bytes, p);
        p += sizeof(int);
        return d;
    }

    private static float DecodeFloat(byte[] bytes, ref int p)
    {
        var d = BitConverter.ToSingle(bytes, p);
        p += sizeof(float);
        return d;
    }

    public static string NumberFormatter(int number)
    {
        // The # placeholders print nothing for zero digits, so formatting 0 would leave only
        // spaces, which TrimStart removes to an empty string; zero is returned as "0" here
        // instead.
        if (number == 0)
        {
            return number.ToString();
        }

        // Groups digits in threes from the right and trims the unused leading positions, so
        // 1234567 gives "1 234 567"; digits beyond nine stay in the first group, so 1234567890
        // gives "1234 567 890".
        return string.Format("{0:### ### ###}", number).TrimStart();
    }

    public static float[] GetMaximalWeaponsParametrs()
    {
        // Each value comes from the last entry of a weapon's Stats; the extra 0 lets Max return 0
        // when there are no weapons instead of throwing on an empty sequence.
        var maxDamage = Enumerable.Concat(GameWeapons.Select(weapon => weapon.Value.Stats.Last().Damage), new[] {0}).Max();
        var maxAmmo = Enumerable.Concat(GameWeapons.Select(weapon => weapon.Value.Stats.Last().Ammo), new[] {0}).Max();
        // Attack speed is taken as a minimum, seeded with 999 so that no weapons yields 999; the
        // array is ordered damage, ammo, speed.
        var maxSpeed = Enumerable.Concat(GameWeapons.Select(weapon => weapon.Value.Stats.Last().AttackSpeed), new[] {999f}).Min(); //Min speed value in weapons

        return new float[] {maxDamage, maxAmmo, maxSpeed};
    }

    public static RankClass GetRankStats(int id)
    {
        return Ranks[id];
    }

    public static RankClass GetNextRankStats(int id)
    {
        // Relies on rank ids running from 0 to Count - 1, and clamps at the last rank: with five
        // ranks, both 3 and 4 return Ranks[4].
        return id + 1 < Ranks.Count ? Ranks[id + 1] : Ranks[Ranks.Count - 1];
    }

    public static SkinClass GetSkinSettings(int id)
    {
        return Skins[id];
    }

    public static AbilityClass GetAbilitySettings(int skinId, int abilityid)
    {

        // Stays null when the skin has no AbilitysId or does not list the ability; an unknown
        // skinId still throws from the Skins indexer.
        AbilityClass ability = null;

        if (GetSkinSettings(skinId).AbilitysId != null &&
            GetSkinSettings(skinId).AbilitysId.Contains(abilityid))
        {
            // First throws InvalidOperationException if the skin lists an id that Abilitys does
            // not contain.
            ability = Abilitys.First(f => f.Key == abilityid).Value;
        }

        return ability;
    }


    public static void RefreshWeaponsAbilitys()
    {
        foreach (var weapon in GameWeapons.Values)
        {
            weapon.CheckAbilitys();
        }
    }

    public static string GetAINickName()
    {
        // Random.Range with int arguments excludes the upper bound, so any index from 0 to Length
        // - 1 can be picked.
        return nicknames[UnityEngine.Random.Range(0, nicknames.Length)];
    }
}
