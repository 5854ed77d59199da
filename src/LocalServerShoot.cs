/*
 * Records one trigger pull for sync: the shooter's id, the time it fired, and one ShootBullet per
 * pellet.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityTools;

public class LocalServerShoot {
    public int playerId;
    public float serverTime;
    public List<ShootBullet> bullets;

    public LocalServerShoot(int _playerId, float _serverTime, List<ShootBullet> _bullet) {
        playerId = _playerId;
        serverTime = _serverTime;
        bullets = _bullet;
    }
}
