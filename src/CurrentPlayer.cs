/*
 * Drives the locally controlled player. Prediction and PlayerFire set a static move axis, aim
 * direction and fire flag, and FixedUpdate turns these into shots, rigidbody velocity and
 * procedural body animation. Firing and reloading share one static next-allowed-shot time, and
 * ammo is counted per weapon group. Init, SetWeapon and SpawnPlayer must run before FixedUpdate
 * does anything, since it needs the rigidbody, the weapon data and a cleared death flag. The
 * static fields hold state that is shared by all instances of the class.
 */
using System.Collections.Generic;
using UnityEngine;

public class CurrentPlayer : BattlePlayer
{
   static Vector3 _axis, _next, _currPos;
   static bool Fired;
   static float _shootTime;
   static bool _fixedUpdate;

   public bool inReload;
   public LayerMask WalkMask;
   public StepGen Step;
   public HudText ReloadText;
   WeaponClass weapon;
   Rigidbody2D physBody;
   public int[] _ammo = new int[4];

   /// <summary>
   /// Indexes the ammo array by the current weapon's group, so each group keeps its own count; a
   /// weapon must be set first, and its group must lie within 0..3.
   /// </summary>
   public int Ammo
   {
      get { return _ammo[weapon.Group]; }
      set { _ammo[weapon.Group] = value; }
   }

   public float SpeedCoef = 1.3f;

   public override void Init(int _id, int _skin, int _rank, int _team, string _nick, int _kills, int _deaths)
   {
      base.Init(_id, _skin, _rank, _team, _nick, _kills, _deaths);
      physBody = GetComponent<Rigidbody2D>();
      Fired = false;
      // Picks layer 11 or 10 by team and then turns off physics collisions between that layer and
      // layer 9, which this object is placed on.
      var enemy = _team == 1 ? 11 : 10;
      gameObject.layer = 9;
      Physics2D.IgnoreLayerCollision(9, enemy);
   }

   public override void SpawnPlayer(float spawnTime, Vector2 pos, Vector2 dir, bool rebirt = true)
   {
      base.SpawnPlayer(spawnTime, pos, dir, rebirt);
      // Setting the time one second in the past lets the first shot fire right after spawning.
      _shootTime = Time.realtimeSinceStartup - 1;
      _next = _currPos = pos;
      // _death starts true, so the update methods do nothing until the first spawn clears it.
      _death = false;
   }

   public override void SetWeapon(int weaponId)
   {
      base.SetWeapon(weaponId);
      weapon = DataManager.GameWeapons[weaponId];
   }

   public override void SetSkin(int skinId, int team)
   {
      base.SetSkin(skinId, team);
      Step.Init(
         BattleResources.GetSkinPart("sled", skinId, "l"),
         BattleResources.GetSkinPart("sled", skinId, "r"));
   }

   public override void SetRank(int rankId)
   {
      base.SetRank(rankId);
   }

   public override void Die()
   {
      base.Die();
      // Clearing the axis stops movement until Prediction supplies new input.
      _axis = Vector3.zero;
   }

   public void Prediction(Vector3 axis, Vector2 dir)
   {
      _axis = axis.normalized;
      _dir = dir.normalized;
   }


   #region Updates

   private void LateUpdate()
   {
      if (_death)
         return;

      Step.Check();
   }

   private void FixedUpdate()
   {
      if (TeamId < 0 || _death)
         return;
      // Firing is checked on every physics step, but because _fixedUpdate toggles, movement and
      // animation run only on every second step.
      if (Fired)
         PlayerShoot();

      _fixedUpdate = !_fixedUpdate;
      if (!_fixedUpdate)
         return;

      if (TeamId < 0 || _death)
         return;

      // Velocity is the normalized axis times SpeedCoef times _moveSpeed; with axis (1,0) and
      // _moveSpeed 5 this gives 6.5 along x.
      physBody.velocity = _axis * SpeedCoef * _moveSpeed;
      BodyAnimation();

      PlayerSound.loop = inReload;
   }

   public void BodyAnimation()
   {
      // 57.29578 converts radians to degrees, and subtracting 90 turns the transform's up axis to
      // face _dir.
      RotateHandsTransform.rotation = Quaternion.AngleAxis(Mathf.Atan2(_dir.y, _dir.x) * 57.29578f - 90, Vector3.forward);
      // The body eases toward the hands' rotation, so it lags behind quick turns of aim.
      RotateBodyTransform.rotation = Quaternion.Lerp(RotateBodyTransform.rotation, RotateHandsTransform.rotation, BodyRotationSpeed * Time.deltaTime);

      // The weapon and right hand drift back toward their defaults after the recoil offsets that
      // PlayerShoot sets.
      WeaponRoot.transform.localPosition = Vector3.Lerp(WeaponRoot.transform.localPosition, defaultWeaponPosition, weaponReturnSpeed * Time.deltaTime);
      RightHand.transform.localPosition = Vector3.Lerp(RightHand.transform.localPosition, defaultRightHandPosition, weaponReturnSpeed * Time.deltaTime);

      if (inReload)
      {
         var currentLeftHandPosition = LeftHand.transform.localPosition;

         var axis = (WeaponRoot.transform.position - Head.transform.position).normalized;

         Head.transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(axis.y, axis.x) * 57.29578f - 90, Vector3.forward);
         //flow left hand
         var newLeftHandPosition = new Vector3(currentLeftHandPosition.x, Mathf.Sin(flowLeftHandAngle * Time.time * flowLeftHandSpeed) * flowLeftHandPower, currentLeftHandPosition.z);
         LeftHand.transform.localPosition = newLeftHandPosition;
      }
      else
      {
         LeftHand.transform.localPosition = Vector2.zero;
         Head.transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(_dir.y, _dir.x) * 57.29578f - 90, Vector3.forward);
      }

      // The body and hands sway only while the rigidbody is moving.
      if (physBody.velocity.magnitude > 0)
      {
         //flow body
         var currentBodyPosition = Body.transform.localPosition;
         var newBodyPosition = new Vector3(Mathf.Sin(flowBodyAngle * Time.time * flowBodySpeed) * flowBodyPower, currentBodyPosition.y, currentBodyPosition.z);
         Body.transform.localPosition = newBodyPosition;

         //flow hands
         var currHand = FlowHandsTransform.localPosition;
         var newHand = new Vector3(Mathf.Sin(flowHandsAngle * Time.time * flowHandsSpeed) * flowHandsPower, currHand.y, currHand.z);
         FlowHandsTransform.localPosition = newHand;
      }
   }

   #endregion


   #region Control

   static bool _death = true;

   class Axis
   {
      public float Time;
      public Vector3 Direction;

      public Axis(float _time, Vector3 _dir)
      {
         Time = _time;
         Direction = _dir;
      }
   }

   static List<Axis> _axises = new List<Axis>();
   static readonly Dictionary<float, Vector3> _serverPoses = new Dictionary<float, Vector3>();
   static float MoveRadius = 0.6f;
   static Collider2D[] _posChekResult = new Collider2D[1];

   public void PlayerFire(bool val)
   {
      Fired = val;
   }

   void PlayerShoot()
   {
      // The same time gates both the fire rate and the reload delay.
      if (Time.realtimeSinceStartup < _shootTime)
         return;
      _shootTime = Time.realtimeSinceStartup + _weaponData.ActualStats().AttackSpeed;
      WeaponRoot.Shoot(transform.position, _dir, FireMask);
      WeaponRoot.transform.localPosition = defaultWeaponPosition - Vector3.up * weaponReturnPower;
      RightHand.transform.localPosition = defaultRightHandPosition - Vector3.up * handReturnPower;
      PlayShoot();
      // Group 1 uses one round per shot; any other group subtracts its Pellet count.
      if (weapon.Group != 1)
         Ammo -= weapon.ActualStats().Pellet;
      else
         Ammo--;
      
      BattleController.LocalPlayerShoot(Ammo, _weaponData.ActualStats().Ammo);
      // When ammo reaches zero or below, a reload starts at once.
      if (Ammo > 0)
         return;
      ReloadWeapon();
   }

   public void ReloadWeapon()
   {
      inReload = true;
      _shootTime = Time.realtimeSinceStartup + _weaponData.ActualStats().ReloadTime;
      // The magazine refills immediately, but shooting stays blocked until ReloadTime has passed.
      Ammo = _weaponData.ActualStats().Ammo;
      BattleUI.ShowWeaponReloadText(true);
      PlayReload();
   }
   #endregion
}
