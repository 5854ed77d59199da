/*
 * Runs a battle against an in-process LocalServerRoom in place of a network connection.
 * SubscribeController wires the room's events to the handlers here and loads the map. Only once
 * the map has loaded does the room connect. OnConnect then records timing, map and room data, and
 * WorldSet creates players and items and starts the battle. Outgoing actions pass the local
 * player's Id to the room. OnSync turns each state update into calls on BattleController, but only
 * while the static isPlayerConnected flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleDatas;

public class LocalServer : ConnectionBridge
{
    /// <summary>
    /// Static, so every instance shares it. Only OnConnect sets it true; subscribing,
    /// unsubscribing, Clear and OnDisconnect reset it to false.
    /// </summary>
    public static bool isPlayerConnected = false;
    static SWNetController battleNet;
    LocalServerRoom localServer;

    public override void SubscribeController(SWNetController netController, RoomData room, int mapId)
    {
        battleNet = netController;

        // Создание локального сервера
        localServer = new LocalServerRoom();
        // Every handler is assigned before Connect runs in the map-load callback, so the room's
        // first events, OnConnect among them, already have targets.
        localServer.OnConnect = OnConnect;
        localServer.OnItemSpawn = OnItemSpawn;
        localServer.OnItemPickup = OnItemPickup;
        localServer.OnMessage = OnMessage;
        localServer.OnPlayerOut = OnPlayerOut;
        localServer.OnBattleEnd = OnBattleEnd;
        localServer.OnRewardMessage = OnRewardMessage;
        localServer.OnUserSendEmoji = OnUserSendEmoji;
        localServer.OnUserGetKillInfo = OnUserGetKillInfo;
        localServer.OnPlayerInShop = OnPlayerInShop;
        localServer.OnUpgradeWeapon = OnUpgradeWeapon;
        localServer.OnSync = OnSync;

        // Cleared until OnConnect, so any OnSync arriving before the connection completes is
        // ignored.
        isPlayerConnected = false;

        // Connect needs the loaded MapSettings, so it is deferred to the map-load callback and
        // does not run inside this method.
        BattleController.LoadMap(mapId, delegate (MapSettings mapSettings)
        {
            localServer.Connect(room, mapSettings);
        });
    }

    public override void UnSubscribeController()
    {
        isPlayerConnected = false;
    }

    public override void Clear()
    {
        isPlayerConnected = false;
    }

    public override void BuyWeapon(int groupId, Action<int> callback)
    {
        // Buying passes -1 as the current weapon id. ChangeWeapon calls the same room method with
        // the real currentId, so that argument alone tells a new purchase from a swap.
        localServer.BuyWeapon(BattleController.localPlayer.Id, groupId, -1, callback);
    }

    public override void UpgradeWeapon(int groupId, int currentId, Action<int> callback)
    {
      localServer.UpgradeWeapon(BattleController.localPlayer.Id, groupId, currentId, callback);
    }

    public override void ChangeWeapon(int groupId, int currentId, Action<int> callback)
    {
        localServer.BuyWeapon(BattleController.localPlayer.Id, groupId, currentId, callback);
    }

    public override void ReloadWeapon()
    {
        localServer.ReloadWeapon();
    }

    public override void LocalPlayerShoot()
    {
        localServer.LocalPlayerShoot(BattleController.localPlayer.Id);
    }

    public override void SendAxis(Vector2 position, Vector2 direction, Action<Vector2, Vector2> callback)
    {
        localServer.SendAxis(BattleController.localPlayer.Id, position, direction, callback);
    }

    public override void SendUserEmoji(int emojiIndex)
    {
        localServer.SendUserEmoji(BattleController.localPlayer.Id, emojiIndex);
    }

    public override void ShowBattleResultAndEndGame(float serverTime, int roomId)
    {
        localServer.ShowBattleResultAndEndGame(serverTime, roomId);
    }

    public override void Respawn(int weaponGroup)
    {
        localServer.Respawn(BattleController.localPlayer.Id, weaponGroup);
    }

    public override void Shopping(bool value, Action<bool> callback)
    {
        // The UI flag changes at once, before the room answers. The blink waits for the room's
        // callback.
        BattleUI.inShop = value;

        localServer.Shopping(BattleController.localPlayer.Id, value, delegate (bool val) {
            // The blink uses the requested value, while the caller's callback receives the value
            // the room returned.
            BattleController.localPlayer.BlinkWhileShoping(value);
            if (callback != null)
            {
                callback(val);
            }
        });
    }

    public void OnDisconnect()
    {
        isPlayerConnected = false;
        // If the local player never entered or has already left, the end table is taken to be
        // showing and nothing more happens.
        if (!BattleController.localPlayerIsEntered)
        {
            Debug.Log("Disconnect by end:Show end table");
            return;
        }

        // With TimeLeft at 3 the battle result is shown. With TimeLeft at 30 the game goes to ads
        // and then the main screen.
        int leftTimeToDisconnect = 5;
        if (BattleController.TimeLeft <= leftTimeToDisconnect)
        {
            // The flag is cleared before showing results, so a second OnDisconnect takes the early
            // return above.
            BattleController.localPlayerIsEntered = false;
            BattleController.ShowBattleResultAndEndGame();
        }
        else
        {
            BattleController.ShowAdsAndLoadMain();
        }
    }

    public void OnConnect(float serverTime, RoomData roomData, MapSettings mapData, LocalServerState serverState)
    {
        isPlayerConnected = true;
        // reset server time
        BattleController.connectServerTime = 0f;
        // Server time zero is paired with the current real time, giving one reference point for
        // connection timing.
        BattleController.connectLocalTime = Time.realtimeSinceStartup;
        BattleController.SetMapData(mapData);
        BattleController.SetRoomData(roomData);
        // Runs after map and room data are set, because WorldSet places players and items on that
        // map.
        WorldSet(serverState);
    }

    public void OnItemSpawn(int itemId, int itemType, Vector3 pos)
    {
        BattleController.AddItem(itemId, itemType, pos);
    }

    public void OnItemPickup(int itemId, int itemType, int playerId)
    {
        BattleController.PickItem(itemId, itemType, playerId);
    }

    public void OnMessage(byte alertId, int parameter)
    {
        BattleController.OnMessage(alertId, parameter);
    }

    public void OnPlayerOut(int uid)
    {
        BattleController.OnPlayerOut(uid);
    }

    public void OnBattleEnd(BattleResult result, int winTeam)
    {
        // Only the human's result carries DataManager.User.UID; bots get their numeric id as text
        // from GetResult. If nothing matches, MyResult keeps its previous value.
        foreach (ResultData rd in result.List)
        {
            if (DataManager.User.UID == rd.UID)
            {
                result.MyResult = rd;
                break;
            }
        }

        result.List.Distinct();

        BattleController.OnBattleEnd(result, winTeam);
    }

    public void OnRewardMessage(int reward)
    {
        BattleController.OnRewardMessage(reward);
    }

    public void OnUserSendEmoji(int uid, int emoji)
    {
        BattleController.OnUserSendEmoji(uid, emoji);
    }

    public void OnUserGetKillInfo(float eventTime, int killerId, int playerId, bool headshot)
    {
        BattleController.OnUserGetKillInfo(eventTime, killerId, playerId, headshot);
    }

    public void OnPlayerInShop(int uid, int shopState)
    {
        BattleController.OnPlayerInShop(uid, shopState);
    }

    public void OnUpgradeWeapon(int uid, int weaponId)
    {
        BattleController.OnUpgradeWeapon(uid, weaponId);
    }

    public void OnSync(float serverTime, LocalServerState serverState)
    {

        // Syncs are ignored until the local player has entered and OnConnect has run.
        if (!BattleController.localPlayerIsEntered || !isPlayerConnected)
        {
            return;
        }

        LocalServerPlayer localServerPlayer;
        // Every entry except the local player is passed to AddPlayer, with kills and deaths given
        // as 0.
        for (int i = 0; i < serverState.entries.Count; i++)
        {
            localServerPlayer = serverState.entries[i];
            if (localServerPlayer.id != BattleController.localPlayer.Id)
            {
                BattleController.AddPlayer(localServerPlayer.id, localServerPlayer.team, localServerPlayer.nickname, localServerPlayer.skinId, localServerPlayer.rankId, 0, 0, false);
            }
        }

        for (int i = 0; i < serverState.spawns.Count; i++)
        {
            localServerPlayer = serverState.spawns[i];
            // The byte cast keeps only the low eight bits of weaponId, so ids above 255 wrap.
            BattleController.RespawnPlayer(serverTime, localServerPlayer.id, localServerPlayer.position, localServerPlayer.direction, (byte)localServerPlayer.weaponId);
        }

        for (int i = 0; i < serverState.users.Count; i++)
        {
            localServerPlayer = serverState.users[i];
            // Unspawned users get no transform update, so a dead player's last position is never
            // moved; only the dead local player's state still goes out, so its respawn shop opens.
            if (!localServerPlayer.isSpawned)
            {
                if (localServerPlayer.isMe)
                    BattleController.SetPlayerTransformAndHealth(serverTime, localServerPlayer.id, Vector2.zero, localServerPlayer.position, localServerPlayer.direction, (short)localServerPlayer.health);
                continue;
            }
            // Only spawned users reach this line, and their health is cast to short.
            BattleController.SetPlayerTransformAndHealth(serverTime, localServerPlayer.id, Vector2.zero, localServerPlayer.position, localServerPlayer.direction, (short)localServerPlayer.health);

            // A user at zero health or below is marked dead on the room's own record. lastKills is
            // stamped with the room's ServerTime. For bots, KillPlayer also stops their AI and may
            // schedule a respawn.
            if(localServerPlayer.health <= 0f)
            {
                localServerPlayer.KillPlayer();
                localServerPlayer.lastKills = localServer.ServerTime;
            }
        }

        for (int i = 0; i < serverState.shoots.Count; i++)
        {
            var shoot = serverState.shoots[i];
            // Each shot in the state is drawn as bullets, tagged with the time it was fired.
            BattleController.DrawBullets(shoot.playerId, shoot.serverTime, shoot.bullets);
        }

        // Reset on every processed sync; ignored syncs leave it running.
        BattleController.PlayerLatencyTimer = 0f;

    }

    public void WorldSet(LocalServerState serverState)
    {

        // Weapon abilities are refreshed before any player is created.
        DataManager.RefreshWeaponsAbilitys();

        for (int i = 0; i < serverState.users.Count; i++)
        {
            var player = serverState.users[i];
            // create a player
            if (player.isMe)
            {
                BattleController.AddSelf(player.id, player.team, player.kills, player.deaths);
            }
            else
            {
                // The result is cast to RemotePlayer, so any other returned type throws an
                // InvalidCastException.
                RemotePlayer remote = (RemotePlayer)BattleController.AddPlayer(player.id, player.team, player.nickname, player.skinId, player.rankId, player.kills, player.deaths, false);
                // Only a player not yet spawned is placed. Its weapon is set and one movement
                // sample is seeded, all at connectServerTime, which OnConnect has set to zero.
                if (!remote.isSpawned)
                {

                    remote.connectionType = ServerType.local;
                    remote.SpawnPlayer(BattleController.connectServerTime, player.position, player.direction, false);                    
                    remote.SetWeapon(player.weaponId);
                    remote.AddOtherMove(BattleController.connectServerTime, player.position, player.direction, player.direction);
                }

            }
        }

        // sync items       
        for (int i = 0; i < serverState.items.Count; i++)
        {

            var item = serverState.items[i];

            if (!item.isSpawned)
            {
                BattleController.AddItem(item.id, (int)item.type, item.position);
                // The flag on the room's own item marks it as already added, so a later WorldSet
                // on the same state skips it.
                item.isSpawned = true;
            }
        }

        // start battle
        BattleController.BattleStart(serverState.moneyOnRoundStart);
    }
}
