/*
 * Declares the abstract network layer a battle talks through: subscribing a net controller to a
 * room, clearing state, and sending weapon, movement, emoji, respawn and shop requests. Weapon
 * requests answer through an int callback, and SendAxis answers with a pair of vectors.
 */
using UnityEngine;

public abstract class ConnectionBridge {
    public abstract void SubscribeController(SWNetController netController, RoomData room, int mapId = -1);

    public abstract void UnSubscribeController();

    public abstract void Clear();

    public abstract void BuyWeapon(int groupId, System.Action<int> callback);
    public abstract void UpgradeWeapon(int groupId, int currentId, System.Action<int> callback);
    public abstract void ChangeWeapon(int groupId, int currentId, System.Action<int> callback);
    public abstract void ReloadWeapon();
    public abstract void LocalPlayerShoot();
    public abstract void SendAxis(Vector2 position, Vector2 direction, System.Action<Vector2, Vector2> callback);
    public abstract void SendUserEmoji(int emojiIndex);    
    public abstract void ShowBattleResultAndEndGame(float serverTime, int roomId);
    public abstract void Respawn(int weaponGroup);
    /// <summary>
    /// Unlike the weapon requests, its callback receives a bool.
    /// </summary>
    public abstract void Shopping(bool value, System.Action<bool> callback);
}
