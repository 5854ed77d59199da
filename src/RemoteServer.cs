/*
 * Connects the battle to the network. SubscribeController registers one handler per server
 * procedure on a shared SWNetController and then connects. The handlers decode fixed-offset byte
 * packets with BitConverter and pass the values to static BattleController methods, and the action
 * methods pack client requests into small byte arrays. The connect packet is read in two steps:
 * OnConnect takes the room header and loads the map, then WorldSet reads players and items from
 * the same buffer once the map is ready. OnSync stays idle until both isPlayerConnected and the
 * local player's entry are true, and it answers each sync it accepts with that sync's timestamp.
 */
using System;
using System.Collections;
using System.Text;
using System.Linq;
using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;
using UnityEngine.Events;

using Network;

/// <summary>
/// Класс побочных действий            абстрактного рендера пакетов комманд
/// опирается на основные данные       комманд, получаемых по сети.
/// 
/// Сама логика отрисовки,              и скисания плеером - абстрактные,
/// меняется оследствии на рендер нужной реальности, и какие-либо операции
/// получаемые от сервера как результат действий
/// </summary>

public class RemoteServer : ConnectionBridge
{
    /// <summary>
    /// Set by SubscribeController, and every send and stop in this class goes through it, so
    /// SubscribeController must run before any of them.
    /// </summary>
    private static SWNetController battleNet;

    /// <summary>
    /// True from OnConnect until OnDisconnect, Clear or UnSubscribeController. OnSync ignores
    /// packets while it is false.
    /// </summary>
    public bool isPlayerConnected = false;

    /// <summary>
    /// The handlers are registered before Connect, so packets that arrive right after connecting
    /// already have a handler.
    /// </summary>
    public override void SubscribeController(SWNetController netController, RoomData room, int mapId = -1)
    {
        battleNet = netController;
        
        battleNet.Subscribe((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_CONNECT, OnConnect);
        battleNet.Subscribe((byte)StatePackageType.START, (byte)ProcedureType.SERVER_PLAYER_OUT, OnPlayerOut);
        battleNet.Subscribe((byte)StatePackageType.START, (byte)ProcedureType.SERVER_END_BATTLE, OnBattleEnd);
        battleNet.Subscribe((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_SERVER_SYNC, OnSync);
        battleNet.Subscribe((byte)StatePackageType.START, (byte)ProcedureType.SERVER_ITEM_SPAWN, OnItemSpawn);
        battleNet.Subscribe((byte)StatePackageType.START, (byte)ProcedureType.SERVER_ITEM_PICKUP, OnItemPickup);
        battleNet.Subscribe((byte)StatePackageType.START, (byte)ProcedureType.SERVER_MESSAGE, OnMessage);
        battleNet.Subscribe((byte)StatePackageType.START, (byte)ProcedureType.SERVER_END_BATTLE_REWARD, OnRewardMessage);
        battleNet.Subscribe((byte)StatePackageType.START, (byte)ProcedureType.SERVER_PLAYER_SHOP, OnPlayerInShop);
        battleNet.Subscribe((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_BUY_WEAPON, OnUpgradeWeapon);

        battleNet.Subscribe((byte)StatePackageType.START, (byte)ProcedureType.SERVER_USER_EMOJI, OnUserSendEmoji);
        battleNet.Subscribe((byte)StatePackageType.START, (byte)ProcedureType.SERVER_USER_KILL_INFO, OnUserGetKillInfo);

        // Cleared before connecting, so a flag left true from an earlier battle cannot let OnSync
        // through before the new OnConnect.
        isPlayerConnected = false;
        battleNet.OnDisconnect += OnDisconnect;

        // The room's hash travels with the connection as a key-value pair.
        battleNet.Connect(room.Ip, room.Port, "wss://battle.example", new KeyValuePair<string, string>("hash", room.Hash));
    }

    public override void UnSubscribeController()
    {
        isPlayerConnected = false;

        battleNet.Stop();
    }

    public override void Clear()
    {
        isPlayerConnected = false;
    }

    /// <summary>
    /// groupId goes out as one byte, so only 0–255 survive the cast. The first byte of the reply is
    /// passed to callback.
    /// </summary>
    public override void BuyWeapon(int groupId, Action<int> callback)
    {
        battleNet.Send((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_BUY_WEAPON, new byte[] { (byte)groupId }, (bb) =>
        {
            callback(bb[0]);
        });
    }

    /// <summary>
    /// Sends the group and current id as two single bytes, and the reply's first byte goes to
    /// callback.
    /// </summary>
    public override void UpgradeWeapon(int groupId, int currentId, Action<int> callback)
    {
        battleNet.Send((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_UPGRADE_WEAPON, new byte[] { (byte)groupId, (byte)currentId }, (bb) =>
        {
            callback(bb[0]);
        });
    }

    /// <summary>
    /// Sends the group and current id as two bytes under CLIENT_BUY_WEAPON, and the reply's first
    /// byte goes to callback.
    /// </summary>
    public override void ChangeWeapon(int groupId, int currentId, Action<int> callback)
    {
        battleNet.Send((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_BUY_WEAPON, new byte[] { (byte)groupId, (byte)currentId }, (bb) =>
        {
            callback(bb[0]);
        });
    }

    public override void ReloadWeapon()
    {
        // The cast gives the null callback a type, so the call binds to the Send overload that
        // takes a UnityAction<byte[]>.
        battleNet.Send((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_RELOAD_WEAPON, (UnityAction<byte[]>)null);
    }

    public override void LocalPlayerShoot()
    {
        battleNet.Send((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_PLAYER_SHOOT, (UnityAction<byte[]>)null);
    }

    public override void SendAxis(Vector2 position, Vector2 direction, Action<Vector2, Vector2> callback)
    {
        // Sixteen bytes hold four floats: position x at 0, position y at 4, direction x at 8 and
        // direction y at 12.
        var package = new byte[4 * 4];

        Buffer.BlockCopy(BitConverter.GetBytes(position.x), 0, package, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(position.y), 0, package, 4, 4);

        Buffer.BlockCopy(BitConverter.GetBytes(direction.x), 0, package, 8, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(direction.y), 0, package, 12, 4);

        battleNet.Send((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_MOVE, package, ((bb) =>
        {
            // The reply is decoded with the same four-float layout as the request, and the
            // server's position and direction go to callback.
            var pos = new Vector2(BitConverter.ToSingle(bb, 0), BitConverter.ToSingle(bb, 4));
            var dir = new Vector2(BitConverter.ToSingle(bb, 8), BitConverter.ToSingle(bb, 12));
            callback(pos, dir);
        }));
    }

    public override void SendUserEmoji(int emojiIndex)
    {
        // The emoji index is sent as a 4-byte int.
        var package = new byte[4];

        Buffer.BlockCopy(BitConverter.GetBytes(emojiIndex), 0, package, 0, 4);

        battleNet.Send((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_USER_EMOJI, package);
    }

    public override void ShowBattleResultAndEndGame(float serverTime, int roomId)
    {
        // This request goes through SWGateway.Main and not battleNet. The reply gets serverTime
        // prepended as 4 bytes so that it matches OnBattleEnd's layout of a float time followed by
        // JSON text.
        SWGateway.Main.Send((byte)StatePackageType.START, (byte)ProcedureType.SERVER_END_BATTLE_REWARD, BitConverter.GetBytes(roomId), ((bb) =>
        {
            var timePack = BitConverter.GetBytes(serverTime);
            var full = new byte[timePack.Length + bb.Length];

            Buffer.BlockCopy(timePack, 0, full, 0, timePack.Length);
            Buffer.BlockCopy(bb, 0, full, timePack.Length, bb.Length);

            OnBattleEnd(0, full);
        }));
    }

    public override void Respawn(int weaponGroup)
    {
        // The weapon group goes out as a single byte and no reply is handled.
        battleNet.Send((byte)StatePackageType.START, (byte)ProcedureType.SERVER_PLAYER_SPAWN, new byte[] { (byte)weaponGroup });
    }

    public override void Shopping(bool value, Action<bool> callback)
    {
        // BattleUI.inShop changes at once, before the server answers.
        BattleUI.inShop = value;

        battleNet.Send((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_SERVER_SHOP_STATE, new byte[] { (byte)(value ? 1 : 0) }, ((bb) =>
        {
            // Only a reply byte of 1 counts as accepted. On any other value, neither the blinking
            // nor callback runs.
            var resultFlag = bb[0] == 1;

            if (resultFlag)
            {
                // true starts the endless blink, and false stops it and runs the timed blink.
                BattleController.localPlayer.BlinkWhileShoping(value);

                if (callback != null)
                {
                    callback(resultFlag);
                }
            }
        }));
    }

    #region Server Commands

    public void OnDisconnect()
    {
        isPlayerConnected = false;

        // If the local player had not entered, the disconnect is only logged.
        if (BattleController.localPlayerIsEntered == false)
        {
            Debug.Log("Disconnect by end:Show end table");
        }
        else
        {
            // With 5 or fewer seconds left, for example 3, the disconnect is treated as the end of
            // the battle and results are shown. With 60 left, the player is sent back to the main
            // screen instead.
            var lowTimeDisconnect = 5;
            if (BattleController.TimeLeft <= lowTimeDisconnect)
            {
                BattleController.localPlayerIsEntered = false;
                BattleController.ShowBattleResultAndEndGame();
            }
            else
            {
                BattleController.ShowAdsAndLoadMain();
            }
        }
    }

    /// <summary>
    /// Header layout: server time as a float at 0, red and blue kills at bytes 4 and 5, kill cost
    /// at 6–9, money pickup at 10–13 and the map id at byte 14. WorldSet reads on from byte 15.
    /// </summary>
    public void OnConnect(byte m, byte[] bytes)
    {
        battleNet.Send((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_SERVER_UPDATE_WORLD, BitConverter.GetBytes(DataManager.User.WorldStat), (cb) =>
        {

        });

        isPlayerConnected = true;

        // The server time at connect and the local realtime are stored together in
        // BattleController.
        BattleController.connectServerTime = BitConverter.ToSingle(bytes, 0);
        BattleController.connectLocalTime = Time.realtimeSinceStartup;

        battleNet.Ready = true;

        // Each team's kill count is one byte, so it ranges from 0 to 255.
        var redCompleteKills = bytes[4];
        var blueCompleteKills = bytes[5];
        var killCost = BitConverter.ToInt32(bytes, 6);
        var moneyPickUp = BitConverter.ToInt32(bytes, 10);

        var room = new RoomData
        {
            KillCost = killCost,
            MoneyPickUp = moneyPickUp,
            TeamKillCount = new int[]
            {
                redCompleteKills,
                blueCompleteKills
            }
        };

        BattleController.SetMapData(DataManager.Maps[bytes[14]]);
        BattleController.SetRoomData(room);

        // World state is parsed only in the map-loaded callback, so players and items are added
        // after the map exists.
        BattleController.LoadMap(bytes[14], mapSettings =>
        {
            LoadBattleState(bytes);
        });
    }

    public void LoadBattleState(byte[] bytes)
    {
        // WorldSet runs as a coroutine on BattleController.instance, which lets it wait one second
        // before the battle starts.
        BattleController.instance.StartCoroutine(WorldSet(bytes));
    }

    public void OnItemSpawn(byte b, byte[] bb)
    {
        // Layout: time float at 0, item id at 4, x and y floats at 8 and 12, and a type byte at
        // 16.
        var time = BitConverter.ToSingle(bb, 0);
        var id = BitConverter.ToInt32(bb, 4);
        var pos = new Vector3(BitConverter.ToSingle(bb, 8), BitConverter.ToSingle(bb, 12));
        var type = bb[16];

        BattleController.AddItem(id, type, pos);
    }

    public void OnItemPickup(byte b, byte[] bb)
    {
        // Layout: time at 0, item id at 4, a type byte at 8 and the count as an int right after it
        // at 9.
        var time = BitConverter.ToSingle(bb, 0);
        var id = BitConverter.ToInt32(bb, 4);
        var type = bb[8];
        var count = BitConverter.ToInt32(bb, 9);

        BattleController.PickItem(id, type, count);
    }

    public void OnMessage(byte b, byte[] bb)
    {
        // A type byte followed by a 4-byte id.
        var type = bb[0];
        var id = BitConverter.ToInt32(bb, 1);

        BattleController.OnMessage(type, id);
    }

    public void OnPlayerOut(byte b, byte[] bb)
    {
        // A time float followed by the id of the player who left.
        var time = BitConverter.ToSingle(bb, 0);
        var pId = BitConverter.ToInt32(bb, 4);

        BattleController.OnPlayerOut(pId);
    }

    public void OnBattleEnd(byte b, byte[] bytes)
    {
        // The first 4 bytes are a time float, and the rest of the packet is UTF-8 JSON with team0,
        // team1, players and winTeam keys.
        var time = BitConverter.ToSingle(bytes, 0);
        var jsonString = Encoding.UTF8.GetString(bytes, 4, bytes.Length - 4);

        var json = JsonReader.Deserialize(jsonString) as Dictionary<string, object>;

        var result = new BattleResult
        {
            RedTeamKills = Convert.ToInt32(json["team0"]),
            BlueTeamKills = Convert.ToInt32(json["team1"]),
            List = new List<ResultData>()
        };

        var players = json["players"] as Dictionary<string, object>[];

        foreach (var player in players)
        {
            var info = new ResultData
            {
                UID = Convert.ToString(player["uid"]),
                Name = Convert.ToString(player["name"]),
                Kills = Convert.ToInt32(player["kills"]),
                Deaths = Convert.ToInt32(player["deaths"]),
                LastKills = Convert.ToSingle(player["lastKills"]),
                Exp = Convert.ToInt32(player["battleExp"]),
                Team = (BattleTeam)Convert.ToInt32(player["team"]),
                GoldReward = Convert.ToInt32(player["goldReward"]),
            };

            // The entry whose uid matches the current user becomes MyResult. If no entry matches,
            // MyResult is never assigned here.
            if (DataManager.User.UID == info.UID)
            {
                result.MyResult = info;
            }

            result.List.Add(info);
        }

        result.List.Distinct();

        var winTeamId = Convert.ToInt32(json["winTeam"]);

        BattleController.OnBattleEnd(result, winTeamId);
    }

    public void OnRewardMessage(byte b, byte[] bb)
    {
        // A time float followed by the reward count as an int.
        var time = BitConverter.ToSingle(bb, 0);
        var count = BitConverter.ToInt32(bb, 4);

        BattleController.OnRewardMessage(count);
    }

    public void OnUserSendEmoji(byte b, byte[] bb)
    {
        // Layout: time, sender id, then emoji index, each 4 bytes.
        var time = BitConverter.ToSingle(bb, 0);
        var id = BitConverter.ToInt32(bb, 4);
        var emojiIndex = BitConverter.ToInt32(bb, 8);
        BattleController.OnUserSendEmoji(id, emojiIndex);
    }

    public void OnUserGetKillInfo(byte b, byte[] bb)
    {
        var time = BitConverter.ToSingle(bb, 0);
        var id = BitConverter.ToInt32(bb, 4);
        var kills = BitConverter.ToInt32(bb, 8);
        // The fourth int is a flag, and only the value 1 counts as a kill.
        var isKill = BitConverter.ToInt32(bb, 12) == 1;
        BattleController.OnUserGetKillInfo(time, id, kills, isKill);
    }

    public void OnPlayerInShop(byte b, byte[] bb)
    {
        // Layout: time, player id, then the shop state as an int, which is forwarded unchanged.
        var time = BitConverter.ToSingle(bb, 0);
        var uid = BitConverter.ToInt32(bb, 4);
        var isShop = BitConverter.ToInt32(bb, 8);

        BattleController.OnPlayerInShop(uid, isShop);
    }

    public void OnUpgradeWeapon(byte b, byte[] bb)
    {
        // Layout: time, player id, then the weapon level.
        var time = BitConverter.ToSingle(bb, 0);
        var uid = BitConverter.ToInt32(bb, 4);
        var weaponLevel = BitConverter.ToInt32(bb, 8);

        BattleController.OnUpgradeWeapon(uid, weaponLevel);
    }

    public void OnSync(byte b, byte[] bb)
    {
        // Packets are dropped, with no echo, until the local player has entered and OnConnect has
        // run.
        if (!BattleController.localPlayerIsEntered || !isPlayerConnected)
        {
            return;
        }

        // Header: time at 0, then four count bytes. The sections after it follow in that order,
        // and a running cursor walks through them, so any size mismatch shifts every record after
        // it.
        var time = BitConverter.ToSingle(bb, 0);
        var newPlayersCount = bb[4];
        var respawnPlayersCount = bb[5];
        var aliveCount = bb[6];
        var bulletsCount = bb[7];

        var cnt = 8;

        // New player record: 4-byte id, then skin, rank, team and name-length bytes, then the
        // name. A 3-byte name makes an 11-byte record.
        for (int i = 0; i < newPlayersCount; i++)
        {
            var id = BitConverter.ToInt32(bb, cnt);
            cnt += 4;

            var skinId = bb[cnt++];
            var rankId = bb[cnt++];
            var teamId = bb[cnt++];
            var nameLen = bb[cnt++];

            var nameStr = Encoding.UTF8.GetString(bb, cnt, nameLen);
            cnt += nameLen;

            // The cursor has already moved past this record, so skipping the local player keeps
            // the records that follow aligned.
            if (id == BattleController.localPlayer.Id)
            {
                continue;
            }

            BattleController.AddPlayer(id, teamId, nameStr, skinId, rankId, 0, 0);
        }

        // Respawn record: id (4), position (8), direction (8), weapon byte (1) and 2 padding
        // bytes, 23 bytes in all.
        for (int i = 0; i < respawnPlayersCount; i++)
        {
            var id = BitConverter.ToInt32(bb, cnt);
            cnt += 4;

            var pos = new Vector2(BitConverter.ToSingle(bb, cnt), BitConverter.ToSingle(bb, cnt + 4));
            cnt += 8;

            var dir = new Vector2(BitConverter.ToSingle(bb, cnt), BitConverter.ToSingle(bb, cnt + 4));
            cnt += 8;

            var wId = bb[cnt++];

            cnt += 2; //padding

            BattleController.RespawnPlayer(time, id, pos, dir, wId);
        }

        // Alive record: id (4), six floats for position, direction and velocity (24) and a 16-bit
        // health (2), 30 bytes in all.
        for (int i = 0; i < aliveCount; i++)
        {
            var id = BitConverter.ToInt32(bb, cnt);
            cnt += 4;

            var newPosX = BitConverter.ToSingle(bb, cnt);
            cnt += 4;
            var newPosY = BitConverter.ToSingle(bb, cnt);
            cnt += 4;
            var newDirX = BitConverter.ToSingle(bb, cnt);
            cnt += 4;
            var newDirY = BitConverter.ToSingle(bb, cnt);
            cnt += 4;
            var velX = BitConverter.ToSingle(bb, cnt);
            cnt += 4;
            var velY = BitConverter.ToSingle(bb, cnt);
            cnt += 4;

            var health = BitConverter.ToInt16(bb, cnt);
            cnt += 2;

            var newPos = new Vector2(newPosX, newPosY);
            var newDir = new Vector2(newDirX, newDirY);
            var velocity = new Vector2(velX, velY);

            BattleController.SetPlayerTransformAndHealth(time, id, velocity, newPos, newDir, health);
        }

        // Bullet group: a type byte that is skipped, player id (4), weapon value read as a float
        // (4) and a shot-count byte. Each shot then takes 13 bytes, so a group with 2 shots is 10
        // + 26 = 36 bytes.
        for (int i = 0; i < bulletsCount; i++)
        {
            cnt += 1; // 1 byte for shoot packet type

            var pId = BitConverter.ToInt32(bb, cnt);
            cnt += 4;

            var wId = BitConverter.ToSingle(bb, cnt);
            cnt += 4;

            var shootsCount = bb[cnt++];

            var shotsList = new List<ShootBullet>();

            for (int j = 0; j < shootsCount; j++)
            {
                var shot = new ShootBullet { PlayerId = pId, TargetId = BitConverter.ToInt32(bb, cnt) };
                cnt += 4;
                shot.Point = new Vector2(BitConverter.ToSingle(bb, cnt), BitConverter.ToSingle(bb, cnt + 4));
                cnt += 8;
                // The kill flag counts only when the byte is 1.
                shot.Kill = bb[cnt++] == 1;

                shotsList.Add(shot);
            }

            BattleController.DrawBullets(pId, wId, shotsList);
        }

        // Reset on every accepted sync.
        BattleController.PlayerLatencyTimer = 0;

        // Echoes this packet's time back to the server.
        battleNet.Send((byte)StatePackageType.START, (byte)ProcedureType.CLIENT_SERVER_SYNC, BitConverter.GetBytes(time));
    }
    #endregion

    #region Actions

    /// <summary>
    /// Reads the rest of the OnConnect buffer: self id at 15–18, the byte at 19 passed to AddSelf,
    /// money at 20–23, player count at 24 and room id at 25, with player records starting at 26.
    /// </summary>
    public IEnumerator WorldSet(byte[] bytes)
    {
        DataManager.RefreshWeaponsAbilitys();

        BattleController.AddSelf(BitConverter.ToInt32(bytes, 15), bytes[19], 0, 0);

        var money = BitConverter.ToInt32(bytes, 20);
        var playersCount = bytes[24];

        BattleController.Room.Id = bytes[25];

        int cnt = 26;

        // Player record: id (4), three vectors (24), seven single bytes for kills, deaths, live
        // flag, skin, weapon, rank and team, a name length, then the name. That is 36 bytes plus
        // the name.
        for (int i = 0; i < playersCount; i++)
        {
            int id = BitConverter.ToInt32(bytes, cnt);
            cnt += 4;

            Vector2 posInitial = new Vector2(BitConverter.ToSingle(bytes, cnt), BitConverter.ToSingle(bytes, cnt + 4));
            cnt += 8;

            Vector2 posTarget = new Vector2(BitConverter.ToSingle(bytes, cnt), BitConverter.ToSingle(bytes, cnt + 4));
            cnt += 8;

            Vector2 dirTarget = new Vector2(BitConverter.ToSingle(bytes, cnt), BitConverter.ToSingle(bytes, cnt + 4));
            cnt += 8;

            byte kill = bytes[cnt++];
            byte death = bytes[cnt++];

            bool live = bytes[cnt++] == 1;

            byte skinNumber = bytes[cnt++];
            byte weaponId = bytes[cnt++];
            byte rank = bytes[cnt++];
            byte playerTeam = bytes[cnt++];

            byte nameLen = bytes[cnt++];

            string nick = Encoding.UTF8.GetString(bytes, cnt, nameLen);
            cnt += nameLen;

            // The cast requires AddPlayer to return a RemotePlayer here; otherwise it throws.
            var player = (RemotePlayer)BattleController.AddPlayer(id, playerTeam, nick, skinNumber, rank, kill, death);

            if (live)
            {
                // Passing false skips the invulnerability blink for players who were already
                // alive. The weapon is set and movement is eased from the initial toward the
                // target position.
                player.SpawnPlayer(BattleController.connectServerTime, posInitial, dirTarget, false);
                player.SetWeapon(weaponId);
                player.AddOtherMove(BattleController.connectServerTime, posInitial, posTarget, dirTarget);
            }
        }

        // Both item counts sit before the two item lists. Each item record is an id (4), a point
        // (8) and a type byte, 13 bytes in all.
        byte moneyCount = bytes[cnt++];
        byte hillsCount = bytes[cnt++];

        for (int i = 0; i < moneyCount; i++)
        {
            int id = BitConverter.ToInt32(bytes, cnt);
            cnt += 4;

            Vector3 point = new Vector3(BitConverter.ToSingle(bytes, cnt), BitConverter.ToSingle(bytes, cnt + 4));
            cnt += 8;

            byte type = bytes[cnt++];

            BattleController.AddItem(id, type, point);
        }

        for (int i = 0; i < hillsCount; i++)
        {
            int id = BitConverter.ToInt32(bytes, cnt);
            cnt += 4;

            Vector3 point = new Vector3(BitConverter.ToSingle(bytes, cnt), BitConverter.ToSingle(bytes, cnt + 4));
            cnt += 8;

            byte type = bytes[cnt++];

            BattleController.AddItem(id, type, point);
        }

        // Waits one second after the world is built before the battle starts with the money from
        // the header.
        yield return new WaitForSeconds(1);

        BattleController.BattleStart(money);

        bytes = null;
    }
    #endregion
}
