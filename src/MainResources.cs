/*
 * Loads the main menu's sprites and options window from asset bundles into static tables keyed by
 * integer ids parsed from sprite names, and offers lookups into them. Load starts five bundle
 * loads, each of which marks its entry in a task table, and the callback that finds every entry
 * done calls cb. Battle skin parts are grouped under their skin id with the id prefix cut from
 * their names, and GetSkinPart looks them up by part and team.
 */
using System.Collections.Generic;
using System.Linq;
using FacebookTools;
using UnityTools.Localization;
using Network;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;


public class MainResources
{
    public static readonly Dictionary<int, Sprite> Ranks = new Dictionary<int, Sprite>();
    public static readonly Dictionary<int, Sprite> Skins = new Dictionary<int, Sprite>();
    public static readonly Dictionary<int, Sprite[]> SkinsBattle = new Dictionary<int, Sprite[]>();

    public static readonly Dictionary<int, Sprite> GoldShopWeapons = new Dictionary<int, Sprite>();
    public static readonly Dictionary<int, Sprite> BattleShopWeapons = new Dictionary<int, Sprite>();
    
    static GameObject _optWin;

    /// <summary>
    /// All tables are cleared first so Load can run again when the menu is entered again;
    /// Dictionary.Add would throw on ids already present.
    /// </summary>
    public static void Load(UnityAction cb)
    {
        //Инициализация
        Ranks.Clear();
        GoldShopWeapons.Clear();
        BattleShopWeapons.Clear();
        Skins.Clear();
        SkinsBattle.Clear();
        Dictionary<string,bool> tasks = new Dictionary<string, bool>
        {
            {"ranks",false},
            {"skins",false},
            {"weaponsGoldShop",false},
            {"weaponsBattleShop",false},
            {"options_win",false}
        };
        //Загрузка
        SWBundleManager.LoadResources<Sprite>("weapons_goldshop", true, ss =>
        {
            // Every sprite name must be an integer, or int.Parse throws, and a repeated id makes
            // Add throw.
            foreach (var sp in ss)
            {
                var spName = sp.name;
                var index = int.Parse(spName);
                GoldShopWeapons.Add(index,sp);
            }
            tasks["weaponsGoldShop"] = true;
            if(tasks.Any(s => !s.Value))
                return;

            cb();
        });
        SWBundleManager.LoadResources<Sprite>("weapons_battleshop", true, ss =>
        {
            foreach (var sp in ss)
            {
                var spName = sp.name;
                var index = int.Parse(spName);
                BattleShopWeapons.Add(index, sp);
            }
            tasks["weaponsBattleShop"] = true;
            if (tasks.Any(s => !s.Value))
                return;

            cb();
        });
        SWBundleManager.LoadResources<Sprite>("ranks", true, ss =>
        {
            foreach (var sp in ss)
            {
                var spName = sp.name;
                var index = int.Parse(spName);
                Ranks.Add(index, sp);
            }
            tasks["ranks"] = true;
            if (tasks.Any(s => !s.Value))
                return;

            cb();
        });

        SWBundleManager.LoadResource<GameObject>("options_win",true, go =>
        {
            _optWin = go;
            tasks["options_win"] = true;
            if (tasks.Any(s => !s.Value))
                return;

            cb();
        });

        SWBundleManager.LoadResources<Sprite>("skins", true, ss =>
        {
            int temp = 0;
            // Only sprites named by a plain integer are skin previews; the others are battle parts
            // named id_part.
            var rootSkins = ss.Where(f => int.TryParse(f.name, out temp));
            foreach (var sp in rootSkins)
            {
                var spName = sp.name;
                var index = int.Parse(spName);
                //x_m
                var innerSkins = ss.Where(f => f.name.StartsWith(spName + '_')).ToArray();
                foreach (var skin in innerSkins)
                {
                    skin.name = skin.name.Remove(0,spName.Length + 1);
                }
                Skins.Add(index,sp);
                SkinsBattle.Add(index,innerSkins);
            }

            tasks["skins"] = true;
            if (tasks.Any(s => !s.Value))
                return;

            cb();
        });
    }

    public static void GetSplash(int val, UnityAction<GameObject> cb)
    {
        SWBundleManager.LoadResource<GameObject>("battlesplash", true, cb);
    }
    /// <summary>
    /// Returns null until the options_win load has called back.
    /// </summary>
    public static GameObject GetOptionsWin()
    {
        return _optWin;
    }
    /// <summary>
    /// These indexers throw KeyNotFoundException for ids with no sprite.
    /// </summary>
    public static Sprite GetRankSprite(int index)
    {
        return Ranks[index];
    }
    public static Sprite GetGoldShopWeaponsSprite(int index)
    {
        return GoldShopWeapons[index];
    }
    public static Sprite GetSkinPreview(int val)
    {
        return Skins[val];
    }

    /// <summary>
    /// Looks for a sprite named part_team, for example "body_1" for part "body" and team 1, among
    /// the skin's parts. If none matches, the same name is looked up in the first skin the
    /// dictionary enumerates, and the result is null when neither has it. An unknown skinId throws.
    /// </summary>
    public static Sprite GetSkinPart(string part, int skinId, int team)
    {
        var sprite = 
            SkinsBattle[skinId].FirstOrDefault(s => s.name == part + '_' + team) ??
            SkinsBattle.First().Value.FirstOrDefault(s => s.name == part + '_' + team);
        return sprite;
    }
}
