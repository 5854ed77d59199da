/*
 * Drives one player avatar in a battle, either the local player or a remote one. For the local
 * player, Prediction queues inputs by time, FixedUpdate advances a predicted position with wall
 * sliding, and Reconciliation drops inputs the server has confirmed and replays the rest from the
 * server position; Update eases the transform toward that position and fires while the trigger is
 * held. For remote players, AddOtherMove and AddOtherFires queue received moves and shots by time,
 * RemoteFixedUpdate takes one move per call, and Update lerps toward it and replays shots. Init
 * must run first, because both update loops do nothing while the team id is negative.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Pairs the id of a killed player with the id of its killer.
/// </summary>
public class KillInfo
{
    public int TargetId;
    public int KillerId;
}

public class PlayerView : MonoBehaviour
{
    private string _nick;
    private bool _mine;
    private bool _death;
    private WeaponView _weapon;
    private WeaponData _weaponData;
    private int _ammo;
    private float _shootTime;
    private float _reloadTime;
    private bool _updatePos;
    private Vector3 _upPos;
    private int _kills;
    private int _deaths;
    private Vector3 _axis;
    private Vector3 _dir;
    private bool _isFire;
    private Vector3 _newPosition;
    /// <summary>
    /// Gap between the last two consumed remote moves and the time of the last one; together they
    /// pace the remote lerp in Update.
    /// </summary>
    private float _lastReceiveDelta;
    private float _lastReceieve;
    private Vector3 _currentPos;

    public Transform Skin;
    public GameObject LiveBody;
    public SpriteRenderer LeftHand;
    public SpriteRenderer RightHand;
    public SpriteRenderer Head;
    public SpriteRenderer Body;
    public Transform Hp;
    public Transform WeaponRoot;
    public StepGen Steps;
    public CircleCollider2D Coll;
    public LayerMask WalkMask;
    public LayerMask FireMask;
    public LayerMask EnemyMask;
    public int Health;
    public TextMesh NickName;
    public float MoveRadius;

    private float _fraction;
    private Vector2 _lastPos;
    /// <summary>
    /// Sorted by time key in ascending order: local players keep pending inputs here, remote
    /// players keep received moves.
    /// </summary>
    private readonly SortedDictionary<float, MoveInfo> _axises = new SortedDictionary<float, MoveInfo>();
    /// <summary>
    /// Shots received for a remote player, keyed by time; Update replays at most one entry per
    /// frame.
    /// </summary>
    private readonly SortedDictionary<float, List<ShootBullet>> _remoteFires = new SortedDictionary<float, List<ShootBullet>>();
    private int _teamId = -1;
    /// <summary>
    /// Used until SetWeapon copies the weapon's Move value.
    /// </summary>
    private float _moveSpeed = 5f;

    public event UnityAction<int, int> OnShoot;

    public event UnityAction<int, int> OnReload;

    public bool Self
    {
        get { return _mine; }
    }

    public int Kills
    {
        get { return _kills; }
    }

    public int Deaths
    {
        get { return _deaths; }
    }

    public int TeamId
    {
        get { return _teamId; }
    }

    public WeaponData Weapon
    {
        get { return _weaponData; }
    }

    public WeaponView Gun
    {
        get { return _weapon; }
    }

    public string Nick
    {
        get { return _nick; }
        set
        {
            _nick = value;
            NickName.text = _nick;
        }
    }

    /// <summary>
    /// Toggles the skin every 0.2 s for about 10 s (roughly 50 toggles) while the collider stays
    /// disabled by Spawn, then shows the skin and re-enables the collider.
    /// </summary>
    private IEnumerator Blink()
    {
        float invulnerable = 10;
        while (invulnerable > 0)
        {
            invulnerable -= 0.2f;
            yield return new WaitForSeconds(0.2f);
            Skin.gameObject.SetActive(!Skin.gameObject.activeSelf);
        }

        Skin.gameObject.SetActive(true);
        Coll.enabled = true;
    }

    /// <summary>
    /// Takes move speed and a full magazine from the weapon data and destroys the previous weapon
    /// view before attaching obj.
    /// </summary>
    private void SetWeapon(WeaponData weapon, Transform obj)
    {
        _weaponData = weapon;
        _moveSpeed = weapon.Move;
        if (_weapon != null)
        {
            _weapon.Clear();
            Destroy(_weapon.gameObject);
        }

        _ammo = _weaponData.Ammo;
        AlignWeapon(obj);
    }

    /// <summary>
    /// Resets obj to WeaponRoot's local origin with identity rotation and unit scale; obj must
    /// carry a WeaponView, otherwise _weapon becomes null.
    /// </summary>
    private void AlignWeapon(Transform obj)
    {
        obj.SetParent(WeaponRoot);
        obj.localScale = Vector3.one;
        obj.localPosition = Vector3.zero;
        obj.localRotation = Quaternion.identity;
        obj.gameObject.SetActive(true);
        _weapon = obj.GetComponent<WeaponView>();
    }

    /// <summary>
    /// Wall sliding: tries the full step, then only its y part, then only its x part, and returns
    /// the start position if all three overlap WalkMask. Example: pos (0,0), axis (1,1) with a wall
    /// to the right: (1,1) hits, x is undone, and the free (0,1) is returned.
    /// </summary>
    private Vector3 CorrectPosition(Vector3 pos, Vector3 axis)
    {
        pos += axis;
        var coll = Physics2D.OverlapCircle(pos, MoveRadius, WalkMask);
        if (coll == null)
            return pos;

        pos.x -= axis.x;
        coll = Physics2D.OverlapCircle(pos, MoveRadius, WalkMask);
        if (coll == null)
            return pos;

        pos.x += axis.x;
        pos.y -= axis.y;

        coll = Physics2D.OverlapCircle(pos, MoveRadius, WalkMask);
        if (coll == null)
            return pos;

        pos.x -= axis.x;
        return pos;
    }

    /// <summary>
    /// Returns a step that avoids WalkMask overlap, trying in order: full axis, y only, mirrored x
    /// with y, x only, x with mirrored y, mirrored x only, and finally zero.
    /// </summary>
    private Vector3 CorrectAxis(Vector3 pos, Vector3 axis)
    {
        var checkAxis = new Vector3(axis.x, axis.y);
        var coll = Physics2D.OverlapCircle(pos + checkAxis, MoveRadius, WalkMask);

        if (coll == null)
            return checkAxis;

        checkAxis.x = 0;
        coll = Physics2D.OverlapCircle(pos + checkAxis, MoveRadius, WalkMask);

        if (coll == null)
            return checkAxis;

        checkAxis.x = -axis.x;
        coll = Physics2D.OverlapCircle(pos + checkAxis, MoveRadius, WalkMask);

        if (coll == null)
            return checkAxis;

        checkAxis.x = axis.x;
        checkAxis.y = 0;
        coll = Physics2D.OverlapCircle(pos + checkAxis, MoveRadius, WalkMask);

        if (coll == null)
            return checkAxis;

        checkAxis.y = -axis.y;
        coll = Physics2D.OverlapCircle(pos + checkAxis, MoveRadius, WalkMask);
        if (coll == null)
            return checkAxis;

        checkAxis.y = 0;
        checkAxis.x = -axis.x;

        coll = Physics2D.OverlapCircle(pos + checkAxis, MoveRadius, WalkMask);
        if (coll == null)
            return checkAxis;

        checkAxis.x = 0;
        return checkAxis;
    }

    public void SetSkin(Sprite body, Sprite head, Sprite lhand, Sprite rhand, Sprite lstep, Sprite rstep)
    {
        Body.sprite = body;
        Head.sprite = head;
        LeftHand.sprite = lhand;
        RightHand.sprite = rhand;

        Steps.Init(lstep, rstep);
        LiveBody.SetActive(true);
        if (_weaponData == null || _weapon == null)
            return;

        AlignWeapon(_weapon.transform);
    }

    /// <summary>
    /// Team 0 targets layer Team1 and any other id targets Team0; FireMask also includes the Walls
    /// layer, while EnemyMask holds only the enemy team.
    /// </summary>
    public void Init(int teamId, bool isMine)
    {
        _teamId = teamId;
        var enemyTeam = _teamId == 0 ? 1 : 0;
        FireMask = LayerMask.GetMask("Team" + enemyTeam, "Walls");
        EnemyMask = LayerMask.GetMask("Team" + enemyTeam);

        _mine = isMine;
    }

    /// <summary>
    /// Resets position, facing, weapon, health and stats, and seeds the move queue with the spawn
    /// position at playerTime.
    /// </summary>
    public void Spawn(float playerTime, WeaponData weapon, Vector2 pos, Transform weaponGo, bool onlive, int kills, int deaths)
    {
        transform.position = _currentPos = pos;
        _axis = Vector3.zero;
        // Facing mirrors the spawn x: spawning at (5,0) gives _dir (-5,0), pointing toward
        // negative x.
        _dir = new Vector3(-_currentPos.x, _currentPos.y);
        _axises.Clear();
        _axises.Add(playerTime, new MoveInfo
        {
            Axis = _axis,
            Pos = _currentPos
        });
        SetWeapon(weapon, weaponGo);
        LiveBody.SetActive(true);
        gameObject.SetActive(true);
        Steps.Reset();
        Health = 100;
        Hp.localScale = new Vector3(1, 1);
        _death = false;
        _kills = kills;
        _deaths = deaths;

        // When onlive is false, the collider stays off and the skin blinks until Blink turns the
        // collider back on.
        if (onlive)
            return;
        Coll.enabled = false;
        StartCoroutine(Blink());
    }

    /// <summary>
    /// 100 fills the bar; the scale is clamped to 0..1, so 150 shows full and -20 shows empty.
    /// </summary>
    public void SetHealth(int health)
    {
        Health = health;
        Hp.localScale = new Vector3(Mathf.Clamp(Health * 0.01f, 0, 1), 1);
    }

    /// <summary>
    /// Clearing _axises discards queued moves; FixedUpdate and Update stop while _death is true.
    /// </summary>
    public void Die()
    {
        _death = true;
        _deaths++;
        LiveBody.SetActive(false);
        gameObject.SetActive(false);
        _axises.Clear();
    }

    public void KillUp()
    {
        _kills++;
    }

    /// <summary>
    /// Records an input under its time without a position; SortedDictionary.Add throws if an entry
    /// already uses the same time.
    /// </summary>
    public void Prediction(float time, Vector3 axis, Vector2 dir)
    {
        _axis = axis;
        _dir = dir;
        _axises.Add(time, new MoveInfo
        {
            Axis = _axis,
        });
    }

    /// <summary>
    /// Example: with inputs queued at 10, 11 and 12 and a server position for 11, entries 10 and 11
    /// are dropped and input 12 is replayed from newPos as one fixed step of _moveSpeed.
    /// </summary>
    public void Reconciliation(float time, Vector2 newPos)
    {
        // Walks backward so removing an entry does not shift the indices still to visit.
        for (int j = _axises.Count - 1; j >= 0; j--)
        {
            var ax = _axises.ElementAt(j);
            if (ax.Key <= time)
            {
                _axises.Remove(ax.Key);
            }
        }

        var rec_position = newPos;
        // Replays in time order; the pending moves are kept sorted by time.
        foreach (var axis in _axises)
        {
            rec_position = CorrectPosition(rec_position, axis.Value.Axis * _moveSpeed * Time.fixedDeltaTime);
        }

        _currentPos = rec_position;
        _upPos = rec_position;
        _updatePos = true;
    }

    /// <summary>
    /// An occupied time key is bumped by 1 until free, so repeated times are kept instead of
    /// throwing: 5, 5, 5 become 5, 6, 7.
    /// </summary>
    public void AddOtherMove(float time, Vector2 newPos, Vector2 axis, Vector2 dir)
    {
        while (_axises.ContainsKey(time))
        {
            time++;
        }

        _axises.Add(time, new MoveInfo
        {
            Pos = newPos,
            Axis = axis,
            Dir = dir,
        });
    }

    /// <summary>
    /// Uses the same key bumping as AddOtherMove, so shots arriving with the same time are all
    /// kept.
    /// </summary>
    public void AddOtherFires(float time, List<ShootBullet> shoots)
    {
        var fireTime = time;
        while (_remoteFires.ContainsKey(fireTime))
        {
            fireTime++;
        }

        _remoteFires.Add(fireTime, shoots);
    }

    public void RemoteFixedUpdate(float time)
    {
        // Takes the oldest entry at or before time, not the newest one.
        var last = _axises.FirstOrDefault((k) => k.Key <= time);
        // Keys must be positive: when nothing qualifies, the default pair returned has key 0, and
        // this check treats it as empty.
        if (last.Key <= 0)
            return;
        _axises.Remove(last.Key);

        _dir = last.Value.Dir;
        _axis = last.Value.Axis;
        _newPosition = last.Value.Pos;

        // This gap sets how fast Update lerps toward _newPosition.
        _lastReceiveDelta = time - _lastReceieve;
        _lastReceieve = time;
    }

    public void PlayerFire(bool val)
    {
        _isFire = val;
    }

    /// <summary>
    /// Only the local player advances on fixed steps; remote players move toward received positions
    /// in Update.
    /// </summary>
    private void FixedUpdate()
    {
        if (_teamId < 0)
            return;
        if (_death)
            return;

        if (_mine)
        {
            _currentPos = CorrectPosition(_currentPos, _axis * _moveSpeed * Time.fixedDeltaTime);
        }

        Steps.Check();
    }

    private void Update()
    {
        if (_teamId < 0)
            return;
        if (_death)
            return;

        if (_dir != Vector3.zero)
        {
            // Rotates so the sprite's up axis faces _dir: atan2 gives the angle from +x, minus 90
            // degrees. Example: _dir (0,1) gives 90 - 90 = 0, no rotation.
            Skin.transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(_dir.y, _dir.x) * Mathf.Rad2Deg - 90, Vector3.forward);
        }

        if (!_mine)
        {
            if (_lastReceiveDelta > 0)
            {
                // The factor is the time since the last move divided by the gap between moves,
                // times 0.1; half a gap elapsed moves 0.05 of the remaining distance this frame.
                transform.position = Vector3.Lerp(transform.position, _newPosition, (BattleController.LocalTime - _lastReceieve) / _lastReceiveDelta * 0.1f);
            }


            float ptime = BattleController.LocalTimeRemote;
            var fires = _remoteFires.FirstOrDefault((k) => k.Key <= ptime);
            // Same positive-key rule as RemoteFixedUpdate; returning here ends Update for remote
            // players.
            if (fires.Key <= 0)
                return;

            _remoteFires.Remove(fires.Key);
            RemoteShoot(fires.Value);
        }
        else
        {
            // Snaps to the predicted position when more than 2 units away, otherwise closes a
            // fraction of deltaTime * 10 of the gap each frame.
            if (Vector3.Distance(transform.position, _currentPos) > 2f)
            {
                transform.position = _currentPos;
            }
            else
            {
                transform.position = Vector3.Lerp(transform.position, _currentPos, Time.deltaTime * 10);
            }

            if (_isFire)
            {
                PlayerShoot(_currentPos + _dir * 100);
            }
        }
    }

    /// <summary>
    /// Extrapolates from the snapshot position by its offset from _lastPos divided by (ServerTime -
    /// time) / 100. Example: Pos (2,0), _lastPos (0,0) and 50 elapsed give nt 0.5, offset (4,0) and
    /// result (6,0).
    /// </summary>
    private Vector2 InterpolateMove(float time, MoveInfo mf)
    {
        var dt = BattleController.ServerTime - time;
        float nt = dt / 100;
        var newPos = mf.Pos;
        Vector2 inter = new Vector2(newPos.x, newPos.y) - _lastPos;
        inter /= nt;
        return new Vector2(newPos.x, newPos.y) + inter;
    }

    /// <summary>
    /// Plays the weapon effect locally and hands the shot list to BattleController.Contact.
    /// </summary>
    private void RemoteShoot(List<ShootBullet> fi)
    {
        _weapon.Shoot(FireMask);
        BattleController.Contact(fi);
    }

    /// <summary>
    /// Fires only after both the rate cooldown and the reload timer have passed, both measured in
    /// realtimeSinceStartup. Each shot decrements ammo, sends _dir to the server and raises OnShoot
    /// with (remaining, magazine size).
    /// </summary>
    private void PlayerShoot(Vector2 fp)
    {
        var finalPos = fp;
        if (Time.realtimeSinceStartup < _shootTime || Time.realtimeSinceStartup < _reloadTime)
            return;

        _shootTime = Time.realtimeSinceStartup + _weaponData.Rate;
        _weapon.Shoot(FireMask);

        _ammo--;

        BattleController.SendShoot(_dir);
        if (OnShoot != null)
            OnShoot(_ammo, _weaponData.Ammo);
        // At zero the magazine refills at once, but _reloadTime blocks firing for Reload seconds;
        // OnReload is raised when the weapon view invokes its reload callback. Example: with Ammo
        // 2, the second shot leaves 0 and starts the reload.
        if (_ammo == 0)
        {
            _reloadTime = Time.realtimeSinceStartup + _weaponData.Reload;
            _ammo = _weaponData.Ammo;

            _weapon.Reload(_weaponData.Reload, () =>
            {
                if (OnReload != null)
                    OnReload(_weaponData.Ammo, _weaponData.Ammo);
            });
        }
    }
}
