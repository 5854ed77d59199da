/*
 * Simulates a match server locally. Connect fills the shared LocalServerState with the local
 * player and five bots, then starts the Sync coroutine. Once per frame, Sync checks whether the
 * round has ended, reports the state through OnSync, spawns and hands out items, and then clears
 * the per-tick lists. Client calls such as SendAxis, BuyWeapon and LocalPlayerShoot write into the
 * same state, and shots cast rays that apply damage and count kills at once. Players are looked up
 * by list index, so each id must equal its position in users. Connect must run before the other
 * calls, since it sets mapSettings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityTools;
using UnityTools.Tools;

public class LocalServerRoom
{
	public MapSettings mapSettings;
	
	public const float spawnOffset = 1f;
    
    /// <summary>
    /// Captured when the room is constructed, so ServerTime counts seconds from then.
    /// </summary>
    public float serverStartTime = Time.realtimeSinceStartup;
    public float ServerTime => Time.realtimeSinceStartup - serverStartTime;

    /// <summary>
    /// Absolute ServerTime at which the round ends; Sync compares ServerTime against it on every
    /// tick.
    /// </summary>
    public float roomTime;
    public bool isRoomInit;
   	/// <summary>
   	/// Next id for a spawned item; it goes up by one per item, so item ids do not repeat within a
   	/// room.
   	/// </summary>
   	public int itemId = 0;
	/// <summary>
	/// A player closer than this distance to an item picks it up in CheckItems.
	/// </summary>
	public const float itemPickRange = 1f;
	public LocalServerState serverState = new LocalServerState();

	public System.Action<float, RoomData, MapSettings, LocalServerState> OnConnect;
	public System.Action<int, int, Vector3> OnItemSpawn;
	public System.Action<int, int, int> OnItemPickup;
	public System.Action<byte, int> OnMessage;
	public System.Action<int> OnPlayerOut;
	public System.Action<BattleResult, int> OnBattleEnd;
	public System.Action<int> OnRewardMessage;
	public System.Action<int, int> OnUserSendEmoji;
	public System.Action<float, int, int, bool> OnUserGetKillInfo;
	public System.Action<int, int> OnPlayerInShop;
	public System.Action<int, int> OnUpgradeWeapon;
	public System.Action<float, LocalServerState> OnSync;



	public void Connect(RoomData room, MapSettings map)
	{

		mapSettings = map;

		// Example: with a RoundTime of 300 and a ServerTime of 2, roomTime becomes 302.
		roomTime = ServerTime + mapSettings.RoundTime;

        // Sync's loop yields before it reads anything, so the users added below are in place
        // before its first tick.
        MonoTools.Coroutine(Sync());

        var player = new LocalServerPlayer() { isMe = true };
        serverState.users.Add(player);

        // Money items spawned later in CheckItems carry this reward.
        serverState.moneyPickReward = room.MoneyPickUp;

        // Получаем игрока лок
        player.nickname = DataManager.User.DisplayName;
        player.weaponsInventory = DataManager.User.WeaponsInventory;
        player.weaponUpgradeLegend = DataManager.User.WeaponUpgradeLegend;

        // The local player was just added, so this finds its own list index; that index becomes
        // the id, 0 when it is the only user.
        int playerId = serverState.users.FindIndex(f => f.nickname.Contains(player.nickname));

		// The local player joins team 0 at the first respawn point with the round's starting
		// money.
		player.SetSettings(playerId, 0, mapSettings.RespawnPoints[0].ToVector(), serverState.moneyOnRoundStart, this);

		// Bots fill the room to three a team (odd ids blue); each spawns before its AI starts.
		for (int id = 1; id < 6; id++)
		{
			var bot = CreateAiPlayer();
			bot.team = id % 2;
			serverState.users.Add(bot);
			// Respawn reads the bot's team and weapon fields, so it has to follow the team
			// assignment and the Add; it also sets bot.position, which SetSettings then receives.
			Respawn(id, 0);
			bot.SetSettings(id, bot.team, bot.position, serverState.moneyOnRoundStart, this);
		}

        OnConnect(Time.realtimeSinceStartup, room, map, serverState);
	}


	/// <summary>
	/// A non-negative currentId equips that weapon as given. A negative one raises the group's
	/// upgrade level by one, capped at the last entry of its legend row, and equips the weapon id
	/// stored there. Example: for a row of length 3, level 1 goes to 2 and row[2] is equipped; at
	/// level 2 it stays. The callback receives the equipped id.
	/// </summary>
	public void BuyWeapon(int playerId, int groupId, int currentId, System.Action<int> callback){
		var u = serverState.users[playerId];

        if (currentId >= 0) {
            u.weaponGroup = groupId;
            u.weaponId = currentId;
        } else {
            u.weaponGroup = groupId;
            int MaxLvl = u.weaponUpgradeLegend[groupId].Length;
            if (u.weaponInInventory[groupId] < MaxLvl - 1) {
                u.weaponInInventory[groupId]++;
            }

            u.weaponId = u.weaponUpgradeLegend[groupId][u.weaponInInventory[groupId]];
        }
        callback(u.weaponId);

	}

	/// <summary>
	/// Equips the given weapon without checking the legend or upgrade level, and passes the same id
	/// to the callback.
	/// </summary>
	public void UpgradeWeapon(int playerId, int groupId, int currentId, System.Action<int> callback){
		var u = serverState.users[playerId];
		u.weaponGroup = groupId;
		u.weaponId = currentId;
		callback(currentId);
	}

	public void ReloadWeapon(){
	}


	/// <summary>
	/// Every pellet is resolved at once through GetShootResult, so damage and kills land here,
	/// while the shot record only goes out at the next Sync.
	/// </summary>
	public void LocalPlayerShoot(int playerId)
	{
		var u = serverState.users[playerId];

		int pelletCount = DataManager.GameWeapons[u.weaponId].ActualStats().Pellet;
		int group = u.weaponGroup;
		var shootBullets = new List<ShootBullet>();

		float halfSize = -0.4f;
		// The origin moves 0.4 units perpendicular to the aim (the direction turned 90° and scaled
		// by -0.4), so rays leave from beside the player rather than its center.
		Vector3 offsetVector = (Vector3)u.position + (Quaternion.Euler(0, 0, 90) * (Vector3)u.direction.normalized * halfSize);

        // Group 1 with several pellets fans them 8° apart starting at -16°; five pellets go at
        // -16, -8, 0, 8 and 16 degrees.
        if (pelletCount > 1 && group == 1) {
            float start = -16;
            float angleStep = 8f;

            for (int i = 0; i < pelletCount; i++){
                Vector3 endPoint = offsetVector + (Quaternion.Euler(0, 0, start) * (Vector3)u.direction * DataManager.GameWeapons[u.weaponId].ActualStats().Range);
                // Only the normalized direction is passed on; GetShootResult applies the range
                // again.
                Vector3 dif = endPoint - offsetVector;
                var result = GetShootResult(u, offsetVector, dif.normalized, u.shootMask);
                shootBullets.Add(result);
                start += angleStep;
            }
        } else {
            // Otherwise every pellet follows the same ray, so each pellet can damage the same
            // target again.
            for (int i = 0; i < pelletCount; i++){
                var result = GetShootResult(u, offsetVector, u.direction.normalized, u.shootMask);
                shootBullets.Add(result);
            }
		
        }

        LocalServerShoot serverShoot = new LocalServerShoot(u.id, Time.realtimeSinceStartup, shootBullets);

		serverState.shoots.Add(serverShoot);
	}

	/// <summary>
	/// Stores the client's position and direction as given and passes both back to the callback.
	/// </summary>
	public void SendAxis(int playerId, Vector2 position, Vector2 direction, System.Action<Vector2, Vector2> callback)
	{
		serverState.users[playerId].position = position;
		serverState.users[playerId].direction = direction;
		callback(position, direction);
	}


	public void SendUserEmoji(int playerId, int emojiIndex)
	{
		OnUserSendEmoji(playerId, emojiIndex);
	}


	public void ShowBattleResultAndEndGame(float serverTime, int roomId)
	{
	}


	/// <summary>
	/// Puts the player at its team's respawn point moved by up to 1 unit on each axis, equips the
	/// weapon at its current upgrade level in the chosen group, and restores health to 100.
	/// </summary>
	public void Respawn(int playerId, int weaponGroup)
	{
		var u = serverState.users[playerId];

		Vector2 spawn = mapSettings.RespawnPoints[u.team].ToVector();

        spawn += new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));

		u.position = spawn;
		u.weaponGroup = weaponGroup;
		u.weaponId = u.weaponUpgradeLegend[weaponGroup][u.weaponInInventory[weaponGroup]];
		u.health = 100;
        u.isSpawned = true;

        // Listed only for the next OnSync, since Sync clears spawns right after it.
        serverState.spawns.Add(u);
	}


	public void Shopping(int playerId, bool value, System.Action<bool> callback)
	{
		serverState.users[playerId].inShop = value;
		callback?.Invoke(value);
	}



	/// <summary>
	/// Runs at each end of frame; once the round ends, the rest of that tick still runs (final
	/// OnSync, items, clearing) and then the loop stops.
	/// </summary>
	public IEnumerator Sync()
	{
		bool isSync = true;
		while (isSync)
		{
			yield return new WaitForEndOfFrame();
            // When the round ends, at its time or when a team reaches the map's max kills (the HUD's
            // kill bars), the final results go out before the last OnSync of this tick.
            if (roomTime <= ServerTime || serverState.users.GroupBy(f => f.team).Any(g => g.Sum(f => f.kills) >= mapSettings.MaxKills)) {
                isSync = false;

                // Team 0 counts as red and team 1 as blue, matching RedTeamKills and BlueTeamKills
                // below.
                int redTeamKills = serverState.users.Where(f => f.team == 0).Sum(f => f.kills);
                int blueTeamKills = serverState.users.Where(f => f.team == 1).Sum(f => f.kills);

                int winner = -1;
                // A tie goes to team 1: for 10 kills to 10, winner is 1.
                if (redTeamKills > blueTeamKills) {
                    winner = 0;
                } else {
                    winner = 1;
                }

                var resultList = new List<ResultData>();

                foreach (var u in serverState.users) {
                    resultList.Add(u.GetResult());
                }


                // The local player's result is found by using BattleController.localPlayer.Id as
                // an index into users.
                var result = new BattleResult() {
                    MyResult = serverState.users[BattleController.localPlayer.Id].GetResult(),
                    RedTeamKills = redTeamKills,
                    BlueTeamKills = blueTeamKills,
                    List = resultList
                };

                OnBattleEnd(result, winner);
            }

			// OnSync runs before the lists are cleared, so listeners see this tick's spawns and
			// shots exactly once.
			OnSync (ServerTime, serverState);

			CheckItems ();

			serverState.spawns.Clear ();
			serverState.entries.Clear ();
			serverState.shoots.Clear ();
		}
	}


	/// <summary>
	/// Casts a single ray for the weapon's range. A hit on a player that is spawned and alive takes
	/// damage; the shot that takes health to zero or below is the kill and counts for both.
	/// </summary>
	ShootBullet GetShootResult(LocalServerPlayer player, Vector2 position, Vector2 direction, int layerMask)
	{
		var hit = new RaycastHit2D();

		BattlePlayer hitPlayer = null;

		int range = DataManager.GameWeapons[player.weaponId].ActualStats().Range;
		
		// Without a hit, the bullet ends at full range along the direction.
		Vector2 bulletPoint = position + direction * range;

		// Stays -1 when the ray hits nothing or hits a collider without a BattlePlayer.
		int targetId = -1;

		bool kill = false;

		// The layer mask decides which colliders can stop the ray.
		hit = Physics2D.Raycast(position, direction, range, layerMask);

		if (hit)
		{
			bulletPoint = hit.point;
			hitPlayer = hit.collider.GetComponent<BattlePlayer>();
		}
		

		if (hitPlayer)
		{
			// BattlePlayer.Id is used as an index into users, so ids must match list positions.
			var target = serverState.users[hitPlayer.Id];
			
			targetId = target.id;
                
			if (target.isSpawned && target.health > 0) {
				target.health -= DataManager.GameWeapons[player.weaponId].ActualStats().Damage;
				kill = target.health <= 0;
				if (kill) { player.kills++; target.deaths++; OnUserGetKillInfo(ServerTime, player.id, target.id, false); }
			}
		}

		ShootBullet result = new ShootBullet () {
			Point = bulletPoint, PlayerId = player.id, TargetId = targetId, Kill = kill
		};

		return result;
	}


	/// <summary>
	/// Builds a bot with every weapon group at level 0, the shared default upgrade legend, and a
	/// random skin and rank. Its nickname is drawn again until no existing user has it. Connect
	/// sets its team, id and position afterwards.
	/// </summary>
	LocalServerAiPlayer CreateAiPlayer()
	{
		int weaponCount = DataManager.GameWeapons.Count;

		int[] inventory = new int[weaponCount];
		int[][] legend = DataManager.defaultUpgradeLegend;

		for (int j = 0; j < weaponCount; j++)
		{
			inventory[j] = 0;
		}

		string nickname = DataManager.GetAINickName();
		while (serverState.users.Find(f => f.nickname == nickname) != null) {
			nickname = DataManager.GetAINickName();
		}

		return new LocalServerAiPlayer() {
			nickname = nickname,
			skinId = Random.Range(0, DataManager.Skins.Count),
			rankId = Random.Range(0, DataManager.Ranks.Count),
			weaponsInventory = inventory,
			weaponUpgradeLegend = legend
		};
	}



	/// <summary>
	/// Each tick adds at most one medpack and one money item while their counts are below the
	/// targets in serverState, then lets at most one player take one item. Users and items are both
	/// scanned in list order, so the first user within itemPickRange of any item gets the first
	/// such item.
	/// </summary>
	private void CheckItems(){

		int aidCount = serverState.items.Where(f => f.type == BattleItemType.medpack).Count();

		if (aidCount < serverState.aidSpawnCount){

			Vector2 point = GetFreePoint();

			LocalServerItem item = new LocalServerItem(itemId, BattleItemType.medpack, point, serverState.aidPickReward);

			serverState.items.Add(item);
			OnItemSpawn(itemId, (int)item.type, item.position);

			itemId++;
		}

		int moneyCount = serverState.items.Where(f => f.type == BattleItemType.money).Count();

		if (moneyCount < serverState.moneySpawnCount){
			Vector2 point = GetFreePoint();

			LocalServerItem item = new LocalServerItem(itemId, BattleItemType.money, point, serverState.moneyPickReward);

			serverState.items.Add(item);
			OnItemSpawn(itemId, (int)item.type, item.position);

			itemId++;
		}

		LocalServerItem currentItem = null;
		// Stays -1 when no user is close enough to any item.
		int currentEater = -1;

		for (int j = 0; j < serverState.users.Count; j++){
			var p = serverState.users[j];
			for (int i = 0; i < serverState.items.Count; i++){
				var item = serverState.items[i];

				if ((item.position - p.position).magnitude < itemPickRange){
					currentItem = item;
					break;
				}
			}

			if (currentItem != null){
				currentEater = p.id;
				break;
			}
		}

		if (currentItem != null && currentEater >= 0){
			serverState.items.Remove(currentItem);
			// A medpack sets the eater's health here too, or the next sync would take it back.
			if (currentItem.type == BattleItemType.medpack) serverState.users[currentEater].health = currentItem.value;
			OnItemPickup(currentItem.id, (int)currentItem.type, serverState.users[currentEater].id);
		}
	}



	/// <summary>
	/// Draws random points in the box from -Size to Size on each axis until no collider lies within
	/// 2 units, then returns that point.
	/// </summary>
	private Vector2 GetFreePoint(){
		float radius = 2f;

		bool isFree = false;

		Vector2 p = Vector2.zero;

		while (!isFree){
			var x = Random.Range(-mapSettings.Size.x, mapSettings.Size.x);
			var y = Random.Range(-mapSettings.Size.y, mapSettings.Size.y);

			p = new Vector2(x, y);

			var hit = Physics2D.OverlapCircle(p, radius);

			if (!hit){
				isFree = true;
			}

		}

		return p;
	}

}
