/*
 * Drives a bot player with a coroutine hosted on BattleController.instance. After a random start
 * delay, the bot picks a route from the map's generated waypoints. Each frame it either walks that
 * route or wanders around its current waypoint, scans for enemies, and fires through the room.
 * CheckShoot sets isMovePath and nearTarget, and the next frame's movement reads them. KillPlayer
 * stops the coroutine and, when auto-respawn is on, waits a random time, respawns through the room
 * and starts a new AI coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleDatas;

public class LocalServerAiPlayer : LocalServerPlayer
{
    //Settings
    public bool isAutoRespawned = true;

    /// <summary>
    /// Each frame the facing vector moves 7% of the way toward the movement vector. The step does
    /// not use deltaTime, so turning speed depends on frame rate.
    /// </summary>
    const float rotationSpeed = 0.07f;
    /// <summary>
    /// A target point counts as reached once the bot is within this distance of it.
    /// </summary>
    const float nextPointCheck = 0.2f;
    /// <summary>
    /// If the route's first point is more than this far away, the bot walks the route from its last
    /// point backward.
    /// </summary>
    const float maxRoutLenghtCheck = 15f;
    /// <summary>
    /// Enemies count only within weapon Range minus this value: a Range of 20 gives a reach of 15.
    /// </summary>
    const float rangeOffset = 5f;
    /// <summary>
    /// Subtracted from the weapon's MoveSpeed: a MoveSpeed of 6 moves the bot at 4 per second.
    /// </summary>
    const float speedDecrease = 2f;

    /// <summary>
    /// These ranges hold min in x and max in y for a random float: respawn delay, start delay,
    /// reaction time to a new target, and pause between wander points.
    /// </summary>
    UnityEngine.Vector2 respawnTime = new UnityEngine.Vector2(1f, 3);
    UnityEngine.Vector2 startAiTime = new UnityEngine.Vector2(1f, 3f);
    UnityEngine.Vector2 shootAiTime = new UnityEngine.Vector2(0.5f, 1.5f);
    UnityEngine.Vector2 changePointAiTime = new UnityEngine.Vector2(0.5f, 1.5f);

    /// <summary>
    /// Random spread in degrees applied to each shot.
    /// </summary>
    UnityEngine.Vector2 angleRange = new UnityEngine.Vector2(-15f, 15f);
    float rangeAroundPathPoint = 0.5f;
    float moveAroundPointRange = 1f;

    public AiType aiType;
    int routsLength;
    int currentPathPoint;
    Vector2 currentPathPointPosition = Vector2.zero;
    Vector2 currentRoundPointPosition = Vector2.zero;
    /// <summary>
    /// Stays -1 until the first InitPath.
    /// </summary>
    int currentPathId = -1;
    int currentPathInc = 1;

    /// <summary>
    /// True while the bot has no route, which is the state after death and before the first
    /// InitPath; movement is skipped then.
    /// </summary>
    bool currentPathLeft = true;
    /// <summary>
    /// Set by CheckShoot: true to follow the route, false to wander around the current waypoint
    /// while a target is in sight.
    /// </summary>
    bool isMovePath = true;

    NearTarget nearTarget;
    /// <summary>
    /// Room time after which the bot may fire at its current target.
    /// </summary>
    float noticedTime = 0f;
    float reloadTime = -1f;
    float shootTime = -1f;
    float changeAroundPointTime = -1f;
    float ammo;
    Coroutine aiCoroutine;

    public override void SetSettings(int id, int team, Vector2 position, int money, LocalServerRoom _room)
    {

        base.SetSettings(id, team, position, money, _room);

        // Route ids are drawn from the waypoints count but used to index generatedWaypoints, so
        // generatedWaypoints needs at least that many routes.
        routsLength = room.mapSettings.waypoints.Count;

        // The handle is kept so KillPlayer can stop this exact coroutine.
        aiCoroutine = BattleController.instance.StartCoroutine(StartAi());
    }

    public override void KillPlayer()
    {
        isSpawned = false;
        currentPathLeft = true;

        // The started AI is stopped, so one still in its start delay cannot run after a respawn.
        BattleController.instance.StopCoroutine(aiCoroutine);
        if (isAutoRespawned)
            BattleController.instance.StartCoroutine(StartAutoRespawn());
    }

    void InitPath()
    {
        // The int overload of Random.Range excludes the maximum, so with 4 routes ids 0 to 3 are
        // possible.
        SetPath(UnityEngine.Random.Range(0, routsLength));
    }

    void SetPath(int routId)
    {
        currentPathId = routId;
        Vector2[] currentPath = room.mapSettings.generatedWaypoints[routId];
        Vector2 firstPoint = currentPath[0];       
        UnityEngine.Vector2 currentPosition = this.position;

        float firstPointDistance = (firstPoint - currentPosition).magnitude;

        // A first point 20 away starts the walk at the last index with step -1; one 10 away starts
        // at index 0 with step +1.
        if (firstPointDistance > maxRoutLenghtCheck)
        {
            currentPathPoint = currentPath.Length - 1;
            currentPathInc = -1;
        }
        else
        {
            currentPathPoint = 0;
            currentPathInc = 1;
        }

        // The target point is jittered by up to 0.5 on each axis.
        currentPathPointPosition = GetRandomNearPoint(currentPath[currentPathPoint], rangeAroundPathPoint);

        currentPathLeft = false;
    }

    void MovePath()
    {
        Vector2 [] currentPath = room.mapSettings.generatedWaypoints[currentPathId];
        Vector2 moveDirection = currentPathPointPosition - this.position;
        float dist = moveDirection.magnitude;

        UnityEngine.Vector2 newDirection = UnityEngine.Vector2.Lerp(this.direction, moveDirection, rotationSpeed);

        // The step is scaled by deltaTime, so speed per second does not depend on frame rate.
        this.position += moveDirection.normalized*(DataManager.GameWeapons[weaponId].ActualStats().MoveSpeed-speedDecrease)*Time.deltaTime;
        this.direction = newDirection;

        if(dist <= nextPointCheck)
        {
            // With 5 points, at index 4 and step +1, the next index 5 is out of range. InitPath
            // then draws a new random route, which may be the same one, and picks its direction
            // again by distance.
            if (currentPathPoint + currentPathInc >= 0 &&  currentPathPoint + currentPathInc < currentPath.Length)
            {
                currentPathPoint = currentPathPoint + currentPathInc;
                currentPathPointPosition = GetRandomNearPoint(currentPath[currentPathPoint], rangeAroundPathPoint);
            }
            else
            {
                InitPath();
            }
        }

    }

    void MoveAroundPoint()
    {
        Vector2[] currentPath = room.mapSettings.generatedWaypoints[currentPathId];
        // The zero vector marks that no wander point is chosen. CheckShoot resets it to zero
        // whenever the bot goes back to its route.
        if(currentRoundPointPosition == Vector2.zero)
        {
            currentRoundPointPosition = GetRandomNearPoint(currentPath[currentPathPoint], moveAroundPointRange);
        }

        Vector2 moveDirection = currentRoundPointPosition - this.position;
        float dist = moveDirection.magnitude;

        // After reaching a wander point, the bot stands still until changeAroundPointTime passes.
        if(changeAroundPointTime > room.ServerTime)
        {
            return;
        }

        if(dist<= nextPointCheck)
        {
            currentRoundPointPosition = GetRandomNearPoint(currentPath[currentPathPoint], moveAroundPointRange);
            // Each reached point brings a new point near the same waypoint and a pause of 0.5 to
            // 1.5 seconds.
            changeAroundPointTime = room.ServerTime + UnityEngine.Random.Range(changePointAiTime.x, changePointAiTime.y);
            return;
        }

         // Wandering changes position only; facing changes only through MovePath and Shoot.
         this.position += moveDirection.normalized * (DataManager.GameWeapons[weaponId].ActualStats().MoveSpeed- speedDecrease) * Time.deltaTime;
    }

    void CheckNearTargets()
    {

        List<LocalServerPlayer> users = room.serverState.users;
        int weaponRange = DataManager.GameWeapons[weaponId].ActualStats().Range;

        List<NearTarget> nearTargets = new List<NearTarget>();
        for(int i=0; i < users.Count; i++)
        {

            // Unspawned users, the bot itself and teammates are skipped.
            if (!users[i].isSpawned)
            {
                continue;
            }

            if(users[i].id != this.id && users[i].team != this.team)
            {
                Vector2 targetPosition = users[i].position;
                float dist = Vector2.Distance(targetPosition, this.position);

                if(dist <= weaponRange- rangeOffset)
                {
                    nearTargets.Add(new NearTarget() { targetId = users[i].id, distance = dist, targetPosition = targetPosition});
                }
            }
        }

        if(nearTargets.Count > 0)
        {
            var nearest = nearTargets.OrderBy((target) => target.distance);

            // A new reaction delay is drawn only when the nearest target changes. Keeping the same
            // target keeps the old noticedTime, so the bot can fire without waiting again.
            if(nearTarget == null || nearTarget.targetId != nearest.First().targetId)
            {
                noticedTime = room.ServerTime + UnityEngine.Random.Range(shootAiTime.x, shootAiTime.y);
            }

            nearTarget = nearest.First();
        }
        else
        {
            // With no enemy in reach the target is dropped, and CheckShoot sends the bot back to
            // its route.
            nearTarget = null;
        }
       


    }

    void CheckShoot()
    {
        if(nearTarget == null)
        {
            currentRoundPointPosition = Vector2.zero;
            isMovePath = true;
            return;
        }

        int weaponRange = DataManager.GameWeapons[weaponId].ActualStats().Range;

        // The line-of-sight ray goes straight at the target, while the shot itself uses the
        // direction with spread added.
        UnityEngine.Vector2 castToPointDir = (nearTarget.targetPosition - this.position).normalized;
        var randomAngle = UnityEngine.Random.Range(angleRange.x, angleRange.y);
        Quaternion quaternion = Quaternion.Euler(0, 0, randomAngle);
        Vector3 directionWithOffset = quaternion * castToPointDir;
        // The ray reaches the full weapon Range. shootMask passes through the bot's own team,
        // windows and waypoints.
        RaycastHit2D hit2D = Physics2D.Raycast(this.position, castToPointDir, weaponRange, shootMask);

        // If nothing is hit, or the first collider hit has no BattlePlayer, the bot returns to its
        // route.
        if(!hit2D || !hit2D.collider.GetComponent<BattlePlayer>())
        {
            isMovePath = true;
            currentRoundPointPosition = Vector2.zero;
            return;
        }
        else
        {
            // With a player in sight, the bot stays near its waypoint instead of walking on.
            isMovePath = false;
        }

       
        if(noticedTime<room.ServerTime)
        {
            Shoot(directionWithOffset);
        }
       

       
    }

    void Shoot(Vector2 shootDirection)
    {
        var shootDelay = DataManager.GameWeapons[weaponId].ActualStats().AttackSpeed;

        var reloadDelay = DataManager.GameWeapons[weaponId].ActualStats().ReloadTime;

        var maxAmmo = DataManager.GameWeapons[weaponId].ActualStats().Ammo;

        // Firing is blocked until both the shot cooldown and the reload time have passed.
        if (room.ServerTime < shootTime || room.ServerTime < reloadTime)
        {
            return;
        }

        // Group 1 spends one ammo per shot; other groups spend their Pellet count. With Ammo 8 and
        // Pellet 4, two shots empty the weapon and start a reload.
        if (weaponGroup != 1)
        {
            ammo -= DataManager.GameWeapons[weaponId].ActualStats().Pellet;
        }
        else
        {
            ammo -= 1;
        }
      
        // The facing stays at the aim direction after firing until MovePath lerps it back toward
        // the route.
        direction = shootDirection;

        room.LocalPlayerShoot(id);

        shootTime = room.ServerTime + shootDelay;

        if (ammo > 0)
        {
            return;
        }

        reloadTime = room.ServerTime + reloadDelay;

        // Ammo is refilled at once, but reloadTime still blocks firing until the reload delay has
        // passed.
        ammo = maxAmmo;
    }

    UnityEngine.Vector2 GetRandomNearPoint(UnityEngine.Vector2 point, float range)
    {
        // The offset covers a square of side 2 × range centred on the point, not a circle.
        Vector2 offset = new Vector2 (UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range));
        return point + offset;
    }



    IEnumerator StartAutoRespawn()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(respawnTime.x, respawnTime.y));
        room.Respawn(this.id, this.weaponGroup);
        // The new coroutine repeats the start delay, refills ammo and picks a fresh route.
        aiCoroutine = BattleController.instance.StartCoroutine(StartAi());
    }

    IEnumerator StartAi()
    {

        // Ammo is full at the start of each life.
        ammo = DataManager.GameWeapons[weaponId].ActualStats().Ammo;
        yield return new WaitForSeconds(UnityEngine.Random.Range(startAiTime.x, startAiTime.y));
        InitPath();

        // The loop runs only while the bot is spawned; KillPlayer clears the flag and stops it.
        while (isSpawned)
        {
            // Yielding first gives one AI step per frame.
            yield return null;

            // Without a route the bot does not move, but it still scans and may shoot.
            if (!currentPathLeft)
            {
                if (isMovePath)
                {
                    MovePath();
                }
                else
                {
                    MoveAroundPoint();
                }
            }
              
            CheckNearTargets();
            CheckShoot();
        }
    }
}
