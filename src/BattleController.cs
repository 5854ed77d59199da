/*
 * Runs one battle scene as a static hub. Callers pick a RemoteServer or LocalServer bridge and a
 * room with ConnectToNetworkBattle or ConnectToLocalBattle before the scene's Awake. Awake resets
 * all static state, waits for battle resources and then subscribes the scene's SWNetController to
 * that bridge. Network callbacks then feed spawns, movement, shots, kills, items and alerts into
 * the static Players, Items and pool collections, and the class raises static events that UI and
 * other listeners subscribe to. LateUpdate drives the round clock from ServerTime and watches a
 * latency timer. BattleStop hides players and unsubscribes from the bridge whether the battle
 * ends, the main server drops or the player leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityTools.Localization;

public class BattleController : MonoBehaviour
{
	/// <summary>
	/// Keys into DataManager.Settings; Awake divides both values by 1000 so they compare against
	/// PlayerLatencyTimer, which sums Time.deltaTime seconds.
	/// </summary>
	private const string LatencyMaxTimeKeyString = "LatencyMaxTime";
    private const string DisconnectMaxTimeKeyString = "DisconnectMaxTime";
    /// <summary>
    /// Counts LateUpdate frames, not incidents: any three frames with the timer over
    /// LatencyMaxTime, even non-consecutive, show the bad-connection warning.
    /// </summary>
    private const int PlayerLatencyTimes = 3;
    /// <summary>
    /// World-unit radius around the team's respawn point inside which CheckShopZone reports the
    /// shop as available.
    /// </summary>
    private const float ShopZoneDistance = 9.5f;
    private const float ShopShowTime = 2.0f;
    /// <summary>
    /// Remote players are shown this many seconds behind ServerTime.
    /// </summary>
    private const float InterpolationInc = 0.1f;
    /// <summary>
    /// Minimum seconds after the local player's death before the shop and ads may open.
    /// </summary>
    private const float RespawnDelayTimeInSeconds = 2.0f;

    public static BattleController instance;

    //Game managers
    public static ConnectionBridge connectionBridge;

    /// <summary>
    /// ServerTime is derived from this pair of local and server clock readings.
    /// </summary>
    public static float connectLocalTime;
    public static float connectServerTime;
    public static float TimeLeft;
   
    public static CurrentPlayer localPlayer;
    /// <summary>
    /// Gates LateUpdate; only BattleStart sets it to true.
    /// </summary>
    public static bool localPlayerIsEntered;
    public static bool localPlayerIsSpawned;

    private static float lastDieTime = 0f;

    public static RoomData Room;
    public static MapSettings Map;
    /// <summary>
    /// Grows by Time.deltaTime every entered frame and is never lowered in this class; it is public
    /// so other code can reset it.
    /// </summary>
    public static float PlayerLatencyTimer = 0f;
    private static int PlayerLatencyCount = 0;
    private static float LatencyMaxTime = 0f;
    private static float DisconnectMaxTime = 0f;
    
    public static float ServerTime
    {
        // Example: connectLocalTime 12, connectServerTime 100 and realtimeSinceStartup 15 give a
        // server time of 103.
        get { return Time.realtimeSinceStartup - connectLocalTime + connectServerTime; }
    }

    public static float RemotePlayersTime
    {
        get { return ServerTime - InterpolationInc; }
    }
	
    [Header("Prefabs")]
    public GameObject prefPlayerLocal;
    public GameObject prefPlayerRemote;
    public SpriteAnimBack ContactSprite;
    public BattleItem prefBattleItem;

    [Header("System")]
    public Transform ItemsPool;

    [Header("Game graphics")]
    public Sprite[] WallFrames;
    public Sprite[] DamagedFrames;

    /// <summary>
    /// Players holds present players by id. outPlayers keeps players who left, so bullets that
    /// arrive later can still resolve shooter and target.
    /// </summary>
    private static readonly Dictionary<int, BattlePlayer> Players = new Dictionary<int, BattlePlayer>();
    private static readonly Dictionary<int, BattlePlayer> outPlayers = new Dictionary<int, BattlePlayer>();

    /// <summary>
    /// Pool of deactivated remote-player GameObjects that AddPlayer reuses before instantiating new
    /// ones.
    /// </summary>
    private static readonly List<GameObject> Reserved = new List<GameObject>();
    /// <summary>
    /// Pool of contact effects; each effect returns here when its animation completes.
    /// </summary>
    private static readonly List<SpriteAnimBack> ContactSpriteCache = new List<SpriteAnimBack>();
    private static readonly Dictionary<int, Transform> Items = new Dictionary<int, Transform>();
    /// <summary>
    /// Maps kill-series length to an achievement index: 2 kills give 1, 3 give 2, 5 give 3 and 10
    /// give 4. Other lengths award nothing.
    /// </summary>
    private static readonly Dictionary<int, int> achivKillIndexes = new Dictionary<int, int>() { { 2, 1 }, { 3, 2 }, { 5, 3 }, { 10, 4 } };
    private static int achivKillsCount = 0;
    private const float achivKillSeconds = 10f;
    /// <summary>
    /// Start time of the current kill series; -1 means no series has begun.
    /// </summary>
    private static float achivKillTime = -1f;

    /// <summary>
    /// All of these are static, so they outlive the scene; ResetGame sets every one to null when a
    /// new battle scene wakes.
    /// </summary>
    public static event UnityAction<BattlePlayer, Vector2, int> OnSelfSpawn;
    public static event UnityAction<BattlePlayer[]> OnSpawn;
    public static event UnityAction<BattleKill, Dictionary<int, BattlePlayer>> OnKill;
    public static event UnityAction<BattlePlayer[]> OnChangeOnline;
    public static event UnityAction<int> OnRewarded;
    public static event UnityAction<float, float> OnTick;
    public static event UnityAction<BattleResult> OnEndInfo;
    public static event UnityAction<int, int> OnShoot;
    public static event UnityAction<int, float> OnReload;
    public static event UnityAction<int, int> OnAlertRecived;
    public static event UnityAction<BattlePlayer, int> OnShop;
    public static event UnityAction<bool> OnShopAvailable;


    private void Awake()
    {
		// If the loader has not run, the scene hands off to the Loading scene and initialises
		// nothing.
		if (!SWLoadManager.Inited)
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene((int)Scenes.Loading);
			return;
		}

		instance = this;

		LatencyMaxTime = DataManager.Settings[LatencyMaxTimeKeyString] / 1000f;
		DisconnectMaxTime = DataManager.Settings[DisconnectMaxTimeKeyString] / 1000f;
		
        // ResetGame clears only this class's events, so the gateway subscription is added
        // explicitly; BattleStop removes it again.
        SWGateway.Main.OnDisconnect += OnMainServerDisconnect;
        ResetGame();

        // connectionBridge and Room must already be set by a ConnectTo... call. Subscription waits
        // in PrepareFight until battle resources are ready.
        instance.StartCoroutine(PrepareFight(
            () => connectionBridge.SubscribeController(instance.GetComponent<SWNetController>(), Room, 6)));
    }

    private void LateUpdate()
    {
        if (!localPlayerIsEntered) return;
        float serverTime = ServerTime;
        TimeLeft = Map.RoundTime - serverTime;
        // The round runs one second past zero. The flag is cleared first so the next frame returns
        // early and the result is requested only once.
        if (TimeLeft <= -1.0f) // break battle
        {
            localPlayerIsEntered = false;
            ShowBattleResultAndEndGame();
        }

        if (PlayerLatencyTimer > LatencyMaxTime)
        {
            // The count is not cleared when latency recovers; it resets only once the warning is
            // shown.
            PlayerLatencyCount++;
        }

        if (PlayerLatencyCount >= PlayerLatencyTimes)
        {
            BattleUI.instance.ShowBadConnection(true);
            PlayerLatencyCount = 0;
        }

        // In the frame the round ends with TimeLeft below -1, the exit button is also shown.
        if (PlayerLatencyTimer > DisconnectMaxTime || TimeLeft < -1.0f)
        {
            BattleUI.instance.ShowBadConnection(true);
            BattleUI.instance.ShowExitButton(true);
        }
        else
        {
            BattleUI.instance.ShowExitButton(false);
        }

        if (OnTick != null) OnTick(serverTime, TimeLeft);

        // Added after the checks, so this frame's comparisons use the time accumulated up to the
        // previous frame.
        PlayerLatencyTimer += Time.deltaTime;
    }

    public static void SetFire(bool val)
    {
        localPlayer.PlayerFire(val);
    }

    public static void LocalPlayerReload()
    {
        // Shows the reload label for the weapon's reload time, and OnReload reports the full
        // magazine that will be restored.
        localPlayer.ReloadText.Init("Reload", localPlayer.Weapon.ActualStats().ReloadTime, false);
        if (OnReload != null) OnReload(localPlayer.Weapon.ActualStats().Ammo, localPlayer.Weapon.ActualStats().ReloadTime);
    }

    public static void ConnectToNetworkBattle(RoomData room)
    {
        // Must run before the battle scene loads, since Awake subscribes through connectionBridge
        // and Room.
        connectionBridge = new RemoteServer();
        Room = room;
    }

    public static void ConnectToLocalBattle(RoomData room)
    {
        connectionBridge = new LocalServer();
        Room = room;
    }


    private static void OnMainServerDisconnect()
    {
        // Unsubscribes first so a repeated disconnect cannot re-enter. BattleStop's own
        // unsubscribe is then a no-op.
        SWGateway.Main.OnDisconnect -= OnMainServerDisconnect;
        SWGateway.Main.Stop();
        BattleStop();
        UnityEngine.SceneManagement.SceneManager.LoadScene((int)Scenes.Authorisation);     
    }


    private void OnDisable()
    {
        if (instance != null)
        {
            // Stopping coroutines also stops PrepareFight, so the bridge is never subscribed if
            // the scene disables before resources are ready.
            instance.StopAllCoroutines();
        }

        try
        {
            AdManager.HideBanner();
        }
        catch (Exception e)
        {
            Debug.Log("Intersitial exception at: " + e);
        }
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        AudioManager.MuteAll(!hasFocus);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        AudioManager.MuteAll(pauseStatus);
    }

    #region Spawn/Entered players
    /// <summary>
    /// A known id is only re-initialised. A new remote player comes from the front of Reserved or a
    /// fresh instance. The local player uses prefPlayerLocal's own component without instantiating
    /// it. OnChangeOnline receives a snapshot array of all current players.
    /// </summary>
    public static BattlePlayer AddPlayer(int id, int team, string nick, int skin, int rank, int kills, int deaths, bool mine = false)
    {
        BattlePlayer player;

        if (Players.ContainsKey(id))
        {
            player = Players[id];
        }
        else
        {
            if (!mine)
                if (Reserved.Count > 0)
                {
                    GameObject resObj = Reserved[0];
                    Reserved.RemoveAt(0);
                    player = resObj.GetComponent<RemotePlayer>();
                }
                else player = Instantiate(instance.prefPlayerRemote).GetComponent<RemotePlayer>();
            else
                player = instance.prefPlayerLocal.GetComponent<CurrentPlayer>();

            Players.Add(id, player);
        }

        player.Init(id, skin, rank, team, nick, kills, deaths);
        if (OnChangeOnline != null) OnChangeOnline(Players.Values.ToArray());
        return player;
    }

    public static void AddSelf(int id, int team, int kills, int deaths)
    {
        // Local identity fields come from the signed-in user rather than from the server message.
        localPlayer = (CurrentPlayer)AddPlayer(id, team, DataManager.User.DisplayName, DataManager.User.SkinId, DataManager.User.CurrentRank, kills, deaths, true);
    }
    #endregion

    public static void RemovePlayer(int id)
    {
        if (!Players.ContainsKey(id)) return;
        BattlePlayer bp = Players[id];
        Players.Remove(id);
        // The object is deactivated and pooled, not destroyed, so a later AddPlayer can reuse it
        // for another id.
        bp.gameObject.SetActive(false);

        Reserved.Add(bp.gameObject);
        // The same id leaving again replaces its earlier entry.
        outPlayers[id] = bp;
    }


    #region Kill / Items

    public static void KillPlayer(int targetId, int killerId, BattlePlayer target, BattlePlayer killer)
    {
        // The killer's team score rises before OnKill fires, so listeners see the updated counts.
        Room.TeamKillCount[killer.TeamId]++;
        killer.KillUp();
        
        if (targetId == localPlayer.Id)
        {
            localPlayerIsSpawned = false;
            AchivManager.AchivHandle(AchivGroup.Die);
        }
        
        if (killerId == localPlayer.Id)
        {     
            AchivManager.AchivHandle(AchivGroup.Kill, killer.Weapon.Group, killer.Weapon.Id, localPlayer.Kills);          

            // The first kill of a series sets the start time, so the check below counts it as 1.
            if (achivKillTime < 0)
                achivKillTime = Time.realtimeSinceStartup;
                        
            // The window is measured from the series' first kill. Example: kills at 0 s, 4 s and 9
            // s make 3 (index 2); a kill at 12 s is more than 10 s after the start, so it restarts
            // the series at 1.
            if (Time.realtimeSinceStartup - achivKillTime <= achivKillSeconds)
            {
                achivKillsCount++;
            }
            else
            {
                achivKillsCount = 1;
                achivKillTime = Time.realtimeSinceStartup;
            }

            if (achivKillIndexes.ContainsKey(achivKillsCount))
            {
                AchivManager.AchivHandle(AchivGroup.Series, achivKillIndexes[achivKillsCount]);
            }
        }
        
        // Listeners get the live Players dictionary, not a copy, along with the room's kill price.
        if (OnKill != null)
            OnKill(new BattleKill
            {
                TargetId = targetId,
                KillerId = killerId,
                Target = target,
                Killer = killer,
                LocalPlayer = target == localPlayer,
                Kills = Room.TeamKillCount,
                Price = Room.KillCost,
            }, Players);
    }


    public static void AddItem(int id, int type, Vector3 pos)
    {
        // A duplicate id is ignored, so repeated spawn messages create only one item.
        if (Items.ContainsKey(id)) return;

        BattleItem bit = Instantiate(instance.prefBattleItem);
        bit.Init(id, type, pos);
        Items.Add(id, bit.transform);
    }

    public static void RemoveItem(int id)
    {
        // Items[id] throws if the id is absent; PickItem checks first.
        BattleItem bit = Items[id].GetComponent<BattleItem>();
        bit.DestroySelf();
        Items.Remove(id);
    }

    public static void PickItem(int id, int _itemType, int playerId)
    {
        // The item disappears for everyone, but its effect applies only when the picker is the
        // local player.
        if (!Items.ContainsKey(id)) return;
        RemoveItem(id);

        if (!Players.ContainsKey(playerId) || playerId != localPlayer.Id) return;

        BattleItemType itemType = (BattleItemType)_itemType;

        switch (itemType)
        {
            case BattleItemType.money:
                {
                    BattleUI.AddMoney(Room.MoneyPickUp);
                    BattleUI.logPanel.AddLogPickUpItem(LanguageManager.Get("$youget"), Room.MoneyPickUp + "$", false);
                    break;
                }
            case BattleItemType.medpack:
                {
                    // The medpack sets health to a fixed 100 rather than adding to it. Item types
                    // other than money and medpack are removed without any effect.
                    Players[playerId].SetHealth(100);
                    BattleUI.logPanel.AddLogPickUpItem(LanguageManager.Get("$youget"), LanguageManager.Get("$medpack"), true);
                    break;
                }
        }
    }
    #endregion

    public static void CreateBulletsContact(IEnumerable<ShootBullet> bullets)
    {
        foreach (ShootBullet bullet in bullets)
        {
            // A positive TargetId means a player was hit and uses the damage frames; otherwise the
            // wall frames are used.
            var frames = (bullet.TargetId > 0) ? instance.DamagedFrames : instance.WallFrames;
            SpriteAnimBack effect;
            if (ContactSpriteCache.Count > 0)
            {
                effect = ContactSpriteCache[0];
                ContactSpriteCache.RemoveAt(0);
            }
            else effect = Instantiate(instance.ContactSprite.gameObject).GetComponent<SpriteAnimBack>();

            if (bullet.TargetId > 0 && Players.ContainsKey(bullet.TargetId))
                effect.transform.position = Players[bullet.TargetId].transform.position;
            else effect.transform.position = bullet.Point;
            // The animation callback returns the effect to the pool when it completes.
            effect.Animate(frames, sab =>  ContactSpriteCache.Add(sab));

            BattlePlayer target = null;
            BattlePlayer killer = null;
            // Falls back to players who already left, so a kill is still recorded when the shooter
            // or target disconnected mid-flight.
            if (!Players.TryGetValue(bullet.TargetId, out target))
                outPlayers.TryGetValue(bullet.TargetId, out target);
            if (!Players.TryGetValue(bullet.PlayerId, out killer))
                outPlayers.TryGetValue(bullet.PlayerId, out killer);

            // Unity's bool conversion treats both null and destroyed players as missing, and such
            // bullets skip the kill.
            if (!target || !killer) continue;
            if (bullet.Kill) KillPlayer(bullet.TargetId, bullet.PlayerId, target, killer);
        }
    }

    public static void RefreshPlayerWeapon(int weaponId)
    {
        localPlayer.SetWeapon(weaponId);
    }

    private static void CheckShopZone(Vector2 position)
    {
        if (OnShopAvailable == null)
            return;

        // Example: respawn at (0,0) and position (6,7) give a distance of about 9.22, which is
        // within 9.5, so the shop is available.
        var pos = (position - Map.RespawnPoints[localPlayer.TeamId].ToVector());
        OnShopAvailable(pos.magnitude <= ShopZoneDistance);
    }

    public static void ShowAdsAndLoadMain()
    {
        // Players are hidden and the bridge unsubscribed before the splash starts loading the Main
        // scene.
        BattleStop();

        BattleResources.GetSplash(1, sp =>
        {
          var splash = Instantiate(sp).GetComponent<BattleSplash>();
          splash.Load((int)Scenes.Main, () =>
          {
              try
              {
                  // Ads are skipped when disabled and on desktop players; otherwise loading
                  // continues after the interstitial closes.
                  if (AdManager.AdsDisable || Application.platform == RuntimePlatform.OSXPlayer
                      || Application.platform == RuntimePlatform.WindowsPlayer)
                  {
                      if (splash.OnContinueLoad != null)
                          splash.OnContinueLoad();
                  }
                  else
                  {
                      AdManager.ShowInterstitial(() =>
                      {
                          if (splash.OnContinueLoad != null)
                              splash.OnContinueLoad();
                      });
                  }
              }
              catch (Exception e)
              {
                  // Any ad exception still calls OnContinueLoad, so an ad failure does not stop
                  // the scene load.
                  Debug.Log("Intersitial exception at: " + e);
                  if (splash.OnContinueLoad != null)
                      splash.OnContinueLoad();
              }
          });
        });
    }

    public static void SetRoomData(RoomData roomData)
    {
        // Copies only three fields into the existing Room, which must already be set; its other
        // fields are kept.
        Room.KillCost = roomData.KillCost;
        Room.MoneyPickUp = roomData.MoneyPickUp;
        Room.TeamKillCount = roomData.TeamKillCount;

        // The BattleKill carries only kill counts because UpdateTopInfo is used here just to
        // refresh the scoreboard.
        BattleKill bk = new BattleKill
        {
            Kills = Room.TeamKillCount
        };

        BattleUI.UpdateTopInfo(bk);
    }

    public static void SetMapData(MapSettings mapData)
    {
        Map = mapData;
        TimeLeft = mapData.RoundTime;
    }

    public static void LoadMap(int mapId, Action<MapSettings> callback)
    {
        Debug.Log("h: " + mapId);
        // The bundle resource name is "map" plus the id, for example "map3". Init runs on the
        // spawned map before the callback receives its settings.
        SWBundleManager.LoadResource<GameObject>("map" + mapId, true, obj =>
       {
            GameObject map = Instantiate(obj);
            map.SetActive(true);
            map.isStatic = true;

            MapSettings mapData = map.GetComponent<MapSettings>();
            mapData.Init();
            callback(mapData);
        });
    }
	
    public static void RespawnPlayer(float serverTime, int playerId, Vector2 pos, Vector2 dir, byte weaponId)
    {
        // Respawns for unknown ids are ignored. The weapon is set before spawning so the spawn
        // uses the right stats.
        if (!Players.ContainsKey(playerId)) return;

        var sp = Players[playerId];

        #region Weapons & Ammo

        sp.SetWeapon(weaponId);

        #endregion

        sp.SpawnPlayer(serverTime, pos, dir.normalized, true);

        if (OnSpawn != null) OnSpawn(Players.Values.ToArray());

        if (playerId != localPlayer.Id) return;

        // The remaining steps run only for the local player: remote players are reset, the camera
        // zoom follows the weapon's Seek stat, and the position is sent.
        ResetPlayers();

        Camera.main.GetComponent<BattleCam>().OrthoSize = localPlayer.Weapon.ActualStats().Seek;

        if (OnSelfSpawn != null) OnSelfSpawn(sp, dir, localPlayer.Weapon.ActualStats().Ammo);

        // Set before SendAxis so the first position goes out right after spawning.
        localPlayerIsSpawned = true;
        SendAxis(pos, dir);
    }

    public static void SetPlayerTransformAndHealth(float serverTime, int playerId, Vector2 axis, Vector2 position, Vector2 direction, short health)
    {
        BattlePlayer player;
        if (!Players.TryGetValue(playerId, out player))
            return;
        
        player.SetHealth(health);
        // Die runs only on the transition from spawned to dead; the local player's lastDieTime
        // starts its respawn delay.
        if (player.isSpawned && health <= 0)
        {
            player.Die();
            if (playerId == localPlayer.Id)
                lastDieTime = Time.realtimeSinceStartup;
        }

        // A dead local player gets the shop after the delay, but only if the shop is closed and
        // Deaths is above zero. Example: death at 30.0 s shows it from 32.0 s on. The dead
        // player's object is hidden on every update.
        if (!player.isSpawned)
        {
            if (playerId == localPlayer.Id && 
                !BattleUI.instance.Shop.gameObject.activeInHierarchy &&
                localPlayer.Deaths > 0 && 
                Time.realtimeSinceStartup - lastDieTime >= RespawnDelayTimeInSeconds)
            {
                BattleUI.ShowShopAndAds();
            }

            player.gameObject.SetActive(false);
        }
        else
        {
            if (playerId == localPlayer.Id)
            {
                // The local player's position only updates shop availability; remote players queue
                // the move for interpolated playback.
                CheckShopZone(position);
            }
            else if (Players.ContainsKey(playerId))
            {
                RemotePlayer rp = (RemotePlayer)Players[playerId];
                rp.AddOtherMove(serverTime, position, axis, direction);
            }                 
        }
    }

    public static void DrawBullets(int playerId, float shootTime, List<ShootBullet> bullets)
    {          
        // Remote shots are queued for that player's playback; the local player's contacts and
        // kills are drawn at once.
        if (playerId != localPlayer.Id)
        {
            if(Players.ContainsKey(playerId))
            {
                RemotePlayer rp = (RemotePlayer)Players[playerId];
                rp.AddOtherFires(shootTime, bullets);
            }
        }           
        else
        {
            CreateBulletsContact(bullets);
        }
    }

    public static void HideSplashScreen()
    {
        // A BattleSplash must exist in the scene, because FindObjectOfType returns null otherwise.
        FindObjectOfType<BattleSplash>().Hide(true);
    }

    private void ResetGame()
    {
        // Static fields survive scene reloads, so every flag, event and registry from the previous
        // battle is cleared here.
        localPlayerIsSpawned = false;
        localPlayerIsEntered = false;
        OnKill = null;
        OnSelfSpawn = null;
        OnSpawn = null;
        OnTick = null;
        OnShoot = null;
        OnReload = null;
        OnAlertRecived = null;
        OnShop = null;
        OnShopAvailable = null;
        OnChangeOnline = null;
        OnRewarded = null;
        OnEndInfo = null;
        Items.Clear();
        Players.Clear();
        Reserved.Clear();
        outPlayers.Clear();
        ContactSpriteCache.Clear(); 
    }

    public static void BattleStart(int startMoney)
    {
        BattleUI.SetMoney(startMoney);
        // Entering starts LateUpdate's clock and latency checks; the first respawn uses weapon
        // group 0.
        localPlayerIsEntered = true;
        Respawn(0);
        HideSplashScreen();
        GoogleAnalytics.Log(StatEventGroup.UsersActions, "UserEnterInBattle", "UserEnterInBattle", 1);
        AudioManager.GenerateNextTrack();
    }
    private static void BattleStop()
    {
        // Players are only hidden here; the registries are cleared by ResetGame when the next
        // battle scene wakes.
        foreach (KeyValuePair<int, BattlePlayer> kp in Players)
        {
            kp.Value.gameObject.SetActive(false);
        }

        localPlayerIsEntered = false;
        localPlayerIsSpawned = false;

        BattleUI.BattleStop();
        
        SWGateway.Main.OnDisconnect -= OnMainServerDisconnect;
        connectionBridge.UnSubscribeController();
    }

    public static void ResetPlayers()
    {
        // Every entry except the local player is cast to RemotePlayer.
        foreach (KeyValuePair<int, BattlePlayer> bp in Players)
        {
            if (bp.Value == localPlayer) continue;
            RemotePlayer rp = (RemotePlayer)bp.Value;
            rp.ResetPlayer();
        }
    }

    #region Link to Network
    public static void ReEnter()
    {
        // Flags MainController to re-enter a battle once the Main scene loads.
        MainController.ReEnter = true;
        ShowAdsAndLoadMain();
    }

    public static void FightEndQuit()
    {
        AudioManager.PlayAmbient(false);
        ShowAdsAndLoadMain(); 
    }

    public static void BuyWeapon(int groupId, Action<int> callback)
    {
        connectionBridge.BuyWeapon(groupId, callback);
    }

    public static void UpgradeWeapon(int groupId, int currentId, Action<int> callback)
    {
        connectionBridge.UpgradeWeapon(groupId, currentId, callback);
    }

    public static void ChangeWeapon(int groupId, int currentId, Action<int> callback)
    {
        connectionBridge.ChangeWeapon(groupId, currentId, callback);
    }
    
    public static void ReloadWeapon()
    {
        // The server is told first, then the reload UI and then the local player's own reload.
        connectionBridge.ReloadWeapon();
        LocalPlayerReload();
        localPlayer.ReloadWeapon();
    }

    public static void LocalPlayerShoot(int existAmmo, int weaponAmmo)
    {
        connectionBridge.LocalPlayerShoot();
        if (OnShoot != null) OnShoot(existAmmo, weaponAmmo);
        // An empty magazine starts a reload automatically.
        if (existAmmo <= 0) LocalPlayerReload();
    }

    public static void SendAxis(Vector2 playerPosition, Vector2 playerDirection)
    {
        // Nothing is sent while the local player is dead; the server's reply callback is ignored.
        if (!localPlayer.isSpawned) return;

        connectionBridge.SendAxis(playerPosition, playerDirection, (pos, dir) => { });
    }

    public static void SendUserEmoji(int emojiIndex)
    {
        connectionBridge.SendUserEmoji(emojiIndex);
    }

    public static void ShowBattleResultAndEndGame()
    {
        // Sends the current server time and room id so the result can be determined.
        connectionBridge.ShowBattleResultAndEndGame(ServerTime, Room.Id);
    }

    public static void Respawn(int weaponGroup)
    {
        // The local player is placed at the team respawn point with movement cleared before the
        // server is asked to respawn.
        localPlayer.transform.position = Map.RespawnPoints[localPlayer.TeamId].ToVector();
        PlayerController.SetMovementAxis(Vector2.zero);
        connectionBridge.Respawn(weaponGroup);
    }

    public static void Shopping(bool value, Action<bool> callback)
    {
        connectionBridge.Shopping(value, callback);
    }
    #endregion

    #region Network Links

    public static void OnMessage(byte alertId, int parameter)
    {
        // Raised only when there is a listener; the byte alert id is widened to int.
        if (OnAlertRecived != null) OnAlertRecived(alertId, parameter);
    }

    public static void OnPlayerOut(int uid)
    {
        // RemovePlayer does not raise OnChangeOnline, so it is raised here.
        RemovePlayer(uid);

        if (OnChangeOnline != null)
            OnChangeOnline(Players.Values.ToArray());
    }

    public static void OnBattleEnd(BattleResult result, int winTeam)
    {
        BattleStop();

        if (OnEndInfo != null)
            OnEndInfo(result);

        // The achievement receives 1 for a win and 0 for a loss.
        bool isWinner = localPlayer.TeamId == winTeam;
        AchivManager.AchivHandle(AchivGroup.BattleEnd, isWinner ? 1 : 0);
    }

    public static void OnRewardMessage(int reward)
    {
        if (OnRewarded != null) OnRewarded(reward);
    }

    public static void OnUserSendEmoji(int uid, int emoji)
    {
        // Emojis from unknown players are dropped.
        if (!Players.ContainsKey(uid)) return;
        BattlePlayer player = Players[uid];
        player.ShowEmoji(
            BattleUI.emojiPanel.GetSprite(emoji),
            BattleUI.emojiPanel.EmojiTimeout);
    }

    public static void OnUserGetKillInfo(float eventTime, int killerId, int playerId, bool headshot)
    {
        // Both players must be present; a headshot also shows a marker at the victim's position.
        if (!Players.ContainsKey(killerId) || !Players.ContainsKey(playerId)) return;

        if (headshot)
        {
            BattleUI.ShowHeadShot(Players[playerId].transform.position);
        }
        BattleUI.logPanel.AddLogKillEvent(Players[killerId], Players[playerId]);
    }

    public static void OnPlayerInShop(int uid, int shopState)
    {
        if (!Players.ContainsKey(uid)) return;

        var target = Players[uid];
        // A shopState of 1 means in the shop; any other value means out of it. The loop applies
        // blinking only when the target is not the local player.
        var inShop = shopState == 1;

        foreach (var pair in Players)
        {
            if (pair.Value == localPlayer) continue;
            if (pair.Value == target)
            {
                target.BlinkWhileShoping(inShop);
                break;
            }
        }
    }

    /// <summary>
    /// As with the shop state, the weapon changes only when the target is not the local player.
    /// </summary>
    public static void OnUpgradeWeapon(int uid, int weaponId)
    {
        if (!Players.ContainsKey(uid)) return;

        var target = Players[uid];
        foreach (var pair in Players)
        {
            if (pair.Value == localPlayer) continue;
            if (pair.Value == target)
            {
                target.SetWeapon(weaponId);
                break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Polls once per frame end until battle resources are ready, then runs the callback once.
    /// </summary>
    private static System.Collections.IEnumerator PrepareFight(Action callback)
    {
        BattleResources.LoadResources();
        while (!BattleResources.Ready)
        {
            yield return new WaitForEndOfFrame();
        }

        callback();
    }
}
