/*
 * Caches the sprites, weapon sounds and options window prefab that a battle needs, in static
 * dictionaries filled by SWBundleManager callbacks or taken from MainResources. LoadResources
 * resets a table of named load tasks and starts every load, and each load's completion calls
 * CheckReady with its own key. Ready turns true only once every task key is marked, so callers
 * should wait for it before using the getters. The getters read the caches directly: most throw
 * KeyNotFoundException for an unknown id, while GetWeaponSound returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class BattleResources
{
    static bool _ready;
    /// <summary>
    /// One completion flag per load key, rebuilt on every LoadResources call.
    /// </summary>
    static Dictionary<string, bool> _tasks;
    static Dictionary<int, Sprite[]> _skins;
    static Dictionary<int, Sprite> _ranks_battle;
    static Dictionary<int, Sprite> _weapons_battle;
    static Dictionary<int, Sprite> _weapons_battleshop;
    /// <summary>
    /// Weapon id, then clip name suffix, to clip; unlike the other caches it is not reset by
    /// LoadResources.
    /// </summary>
    static Dictionary<int, Dictionary<string, AudioClip>> _weapons_sound;
    static GameObject _optWin;

    public static bool Ready
    {
        get
        {
            return _ready;
        }
    }

    public static void LoadResources()
    {
        _ready = false;
        _skins = new Dictionary<int, Sprite[]>();
        _ranks_battle = new Dictionary<int, Sprite>();
        _weapons_battle = new Dictionary<int, Sprite>();
        _weapons_battleshop = new Dictionary<int, Sprite>();
        _tasks = new Dictionary<string, bool>()
        {
            {"skins_battle",false},
            {"weapons_battle",false},
            {"weapons_battleshop",false},
            {"weapons_sound",false},
            {"options_win",false},
            {"ranks_battle",false},
        };

        // Sprite names must parse as integers: a sprite named "12" is stored under id 12, and a
        // non-numeric name or a repeated id throws, so this task is never marked.
        SWBundleManager.LoadResources<Sprite>("weapons_battle", true, (Sprite[] ss)=>
        {
            foreach (Sprite s in ss)
            {
                var id = int.Parse(s.name);

                _weapons_battle.Add(id,s);
            }

            CheckReady("weapons_battle");
        });

        // Sounds are loaded once per process and kept across battles; renaming clips below would
        // break a second parse, so this branch only reports the task done once they have arrived;
        // until then the pending load's callback reports it.
        if (_weapons_sound == null)
        {
            _weapons_sound = new Dictionary<int, Dictionary<string, AudioClip>>();
            
            SWBundleManager.LoadResources<AudioClip>("weapons_sound", false , (AudioClip[] ss) =>
            {
                foreach (AudioClip s in ss)
                {
                    // A clip named "7_shot" is stored under id 7 with key "shot"; for "7_a_b" the
                    // key is "b", since only the first and last parts are used.
                    var parts = s.name.Split(new char[] { '_' });
                    var id = int.Parse(parts.First());
                    s.name = parts.Last();

                    if (!_weapons_sound.ContainsKey(id))
                    {
                        _weapons_sound.Add(id, new Dictionary<string, AudioClip>());
                    }

                    _weapons_sound[id].Add(s.name,s);
                }

                CheckReady("weapons_sound");
            });
        }
        else if (_weapons_sound.Count > 0)
        {
            CheckReady("weapons_sound");
        }

        SWBundleManager.LoadResources<Sprite>("ranks_battle", true, (Sprite[] ss) =>
        {
            foreach (Sprite s in ss)
            {
                var id = int.Parse(s.name);

                _ranks_battle.Add(id, s);
            }

            CheckReady("ranks_battle");
        });

        // Both of these sources are taken as MainResources holds them now, so their tasks complete
        // at once.
        _weapons_battleshop = MainResources.BattleShopWeapons;
        CheckReady("weapons_battleshop");
        
        _skins = MainResources.SkinsBattle;
        CheckReady("skins_battle");

        SWBundleManager.LoadResource<GameObject>("options_win", true, (go)=> 
        {
            _optWin = go;
            CheckReady("options_win");
        });
    }
 
    /// <summary>
    /// Any pending flag keeps Ready false: after five of the six keys are marked, the one still
    /// false decides the result.
    /// </summary>
    public static void CheckReady(string key)
    {
        _tasks[key] = true;
        if(_tasks.Any(s=>!s.Value))
            _ready = false;
        else
            _ready = true;
    }

    /// <summary>
    /// Loads the "battlesplash" prefab and passes it to cb when the load completes.
    /// </summary>
    public static void GetSplash(int val, UnityAction<GameObject> cb)
    {
        SWBundleManager.LoadResource<GameObject>("battlesplash", true, cb);
    }

    /// <summary>
    /// Looks for a sprite named part, underscore, team (for example "body_1") in this skin, then in
    /// the first skin in the dictionary; an unknown skinId throws before the fallback is reached.
    /// </summary>
    public static Sprite GetSkinPart(string part, int skinId, int team)
    {
        return _skins[skinId].FirstOrDefault(s => s.name == part + '_' + team) ?? _skins.First().Value.FirstOrDefault(s => s.name == part + '_' + team);
    }

    public static Sprite GetSkinPart(string part, int skinId, string suffics)
    {
        return _skins[skinId].FirstOrDefault(s => s.name == part + '_' + suffics) ?? _skins.First().Value.FirstOrDefault(s => s.name == part + '_' + suffics);
    }

    public static Sprite GetWeapon(int id)
    {
        return _weapons_battle[id];
    }

    public static Sprite GetWeaponImage(int id)
    {
        return _weapons_battleshop[id];
    }

    public static GameObject GetOptionsWin()
    {
        return _optWin;
    }

    public static Sprite GetRankImage(int id)
    {
        return _ranks_battle[id];
    }

    /// <summary>
    /// Returns null instead of throwing when the id or the key is absent.
    /// </summary>
    public static AudioClip GetWeaponSound(int id, string key)
    {
        AudioClip clip = null;

        if (_weapons_sound.ContainsKey(id) && _weapons_sound[id].ContainsKey(key))
        {
            clip = _weapons_sound[id][key];
        }
        
        return clip;
    }
}
