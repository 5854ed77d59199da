/*
 * Holds one participant's state in a local room: identity, team, weapon, money, score and
 * transform. SetSettings binds the record to its room and builds its shot mask. GetResult turns
 * the score into a ResultData row, and KillPlayer, which bots override, only clears the spawned
 * flag.
 */
using UnityEngine;
using SimpleDatas;

public class LocalServerPlayer
{
    public LocalServerRoom room;

    public string nickname = "localPlayer";

    /// <summary>
    /// Four slots: the first holds weapon 0, and -1 marks an empty slot.
    /// </summary>
    public int[] weaponInInventory = new int[4] { 0, -1, -1, -1 };

    public int id;

    public int team;

    public int weaponId;

    public int skinId;

    public int rankId;

    public int weaponGroup;

    public int money;

    public int health = 100;

    public int kills;

    public int deaths;

    public int earnedExp;

    public int earnedGold;

    public int[] weaponsInventory;

    public int[][] weaponUpgradeLegend;

    public float lastKills;

    public UnityEngine.Vector2 position = UnityEngine.Vector2.zero;

    public UnityEngine.Vector2 direction = UnityEngine.Vector2.zero;

    public bool isMe;

    public bool isSpawned;

    public bool inShop;

    public int shootMask;

    public virtual void SetSettings(int id, int team, Vector2 position, int money, LocalServerRoom _room)
    {

        this.room = _room;
        this.id = id;
        this.team = team;
        this.position = position;
        this.money = money;
        // The mask leaves out the player's own team layer, windows and waypoints, so a shot ray
        // can stop on enemies and on all other layers.
        int layerplayer = LayerMask.NameToLayer("Team" + team);
        int layerWindow = LayerMask.NameToLayer("Windows");
        int layerWaypoint = LayerMask.NameToLayer("Waypoints");
        this.shootMask = CreateLayerMask(true, layerplayer, layerWindow, layerWaypoint);
    }

    public virtual void KillPlayer()
    {
        isSpawned = false;
    }

    /// <summary>
    /// Sets one bit per layer, then inverts the mask when excluding. Layers 8 and 9 give 0x300, and
    /// inverting it selects every layer except those two.
    /// </summary>
    int CreateLayerMask(bool aExclude, params int[] aLayers)
    {
        int mask = 0;
        foreach (int i in aLayers)
            mask |= 1 << i;
        if (aExclude)
            mask = ~mask;
        return mask;
    }
    
    public ResultData GetResult()
    {
        // The human gets the account UID and bots get their numeric id as text, which lets
        // LocalServer.OnBattleEnd find the user's own row.
        string uid = this.isMe ? DataManager.User.UID : this.id.ToString();
        return new ResultData()
        {
            UID = uid,
            Name = this.nickname,
            Kills = this.kills,
            LastKills = this.lastKills,
            Deaths = this.deaths,
            GoldReward = this.earnedGold,
            Exp = this.earnedExp,
            Team = (BattleTeam)this.team
        };
    }
}
