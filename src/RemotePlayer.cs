/*
 * Replays another player's movement and shots from time-stamped commands. For remote connections,
 * AddOtherMove and AddOtherFires queue each command under its time. FixedUpdate then takes the
 * oldest move due by BattleController.RemotePlayersTime as the target position and aim direction.
 * Update eases the transform toward that target and fires the oldest due volley. For online and
 * local connections, the same calls apply the move or shot at once. Die and ResetPlayer empty both
 * queues.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RemotePlayer : BattlePlayer {
	#region Components

	private Vector3 _newPosition;

	private const string TimeCoefKeyString = "RemotePlayerTimeCoef";

	#endregion

	#region Properties

	private Vector3 lastPosition;

	public float TimeCoef;

	#endregion

	#region PrivateProperties

	private float _lastReceiveDelta;

	private float _lastReceieve;
	
	private readonly SortedDictionary<float, MoveInfo> _remoteMovies = new SortedDictionary<float, MoveInfo>();
	
	private readonly SortedDictionary<float, List<ShootBullet>> _remoteFires = new SortedDictionary<float, List<ShootBullet>>();

	private float _commandTimeout = 3f;

	#endregion

	void FixedUpdate(){
		if( ! isSpawned || connectionType != ServerType.remote)
			return;

		RemoteFixedUpdate(BattleController.RemotePlayersTime);
	}

	private void RemoteFixedUpdate(float time){
		// Takes the oldest queued move due by the replay time; the queue is kept in time order.
		var move = _remoteMovies.FirstOrDefault(k=>k.Key <= time);

		// When nothing is due, FirstOrDefault yields a default pair with key 0, so a non-positive
		// key means no move is ready.
		if( move.Key <= 0f)
			return;

		_remoteMovies.Remove(move.Key);

		_dir = move.Value.Dir;

		_newPosition = move.Value.Pos;

		// The gap between the last two applied moves sets how long Update's interpolation toward
		// the new position takes.
		_lastReceiveDelta = time - _lastReceieve;

		_lastReceieve = time;
	}


	void Update() {
		if( ! isSpawned)
			return;

		BodyAnimation();

		if( connectionType != ServerType.remote)
			return;

		// Vector3.Lerp clamps its factor to 0..1; e.g. with moves 0.1 s apart, 0.05 s of
		// ServerTime past the last one and TimeCoef 1, the player moves half way to the target
		// this frame.
		if(_lastReceiveDelta > 0f)
			transform.position = Vector3.Lerp(transform.position, _newPosition, (BattleController.ServerTime - _lastReceieve)/_lastReceiveDelta * TimeCoef);

		var ptime = BattleController.RemotePlayersTime;

		var fire = _remoteFires.FirstOrDefault(k=>k.Key <= ptime);

		if( fire.Key <= 0f)
			return;

		_remoteFires.Remove(fire.Key);

		// Only one queued volley, the oldest, is fired per frame, even if several are due.
		Shoot(fire.Value);

	}

	public void BodyAnimation(){
		#region Animator
		// Анимация корпуса и рук
		if(transform.position != lastPosition){
			// Анимация тела
			var localPos = Body.transform.localPosition;
			var newPosition = new Vector3(Mathf.Sin(flowBodyAngle * Time.time * flowBodySpeed) * flowBodyPower, localPos.y, localPos.z);
			Body.transform.localPosition = newPosition;
			// Анимация рук
			var localPosArms = FlowHandsTransform.localPosition;
			var newPositionArms = new Vector3(Mathf.Sin(flowHandsAngle * Time.time * flowHandsSpeed) * flowHandsPower, localPosArms.y, localPosArms.z);
			FlowHandsTransform.localPosition = newPositionArms;
		}
		lastPosition = transform.position;

		
		// Поворот корпуса и головы
		var angle = Mathf.Atan2(_dir.y, _dir.x) * Mathf.Rad2Deg - 90;
		// Subtracting 90 degrees means aiming straight up (0,1) gives zero rotation and aiming
		// right (1,0) gives -90.
		RotateHandsTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		Head.transform.rotation = Quaternion.Lerp(Head.transform.rotation, RotateHandsTransform.rotation, HeadRotationSpeed * Time.deltaTime);
		RotateBodyTransform.rotation = Quaternion.Lerp(RotateBodyTransform.rotation, RotateHandsTransform.rotation, BodyRotationSpeed * Time.deltaTime);
				
		// Анимация отдачи оружия
		WeaponRoot.transform.localPosition = Vector3.Lerp(WeaponRoot.transform.localPosition, defaultWeaponPosition, weaponReturnSpeed * Time.deltaTime);
		RightHand.transform.localPosition = Vector3.Lerp(RightHand.transform.localPosition, defaultRightHandPosition, weaponReturnSpeed * Time.deltaTime);
		#endregion
	}


	public void ResetPlayer() {
		_remoteMovies.Clear();
		_remoteFires.Clear();
	}

	public override void SpawnPlayer(float spawnTime, Vector2 pos, Vector2 dir, bool rebirt=true) {
		// The setting is divided by 1000, so a value of 1000 gives a coefficient of 1.
		TimeCoef = DataManager.Settings[TimeCoefKeyString]/1000f;

		_lastReceieve = 0f;
		// A zero delta keeps Update from interpolating until a move has been applied after
		// spawning.
		_lastReceiveDelta = 0f;
		_newPosition = pos;
		transform.position = pos;
		base.SpawnPlayer(spawnTime, pos, dir, rebirt);
	}

	public override void Die() {
		base.Die();
		ResetPlayer();
	}

	private void Shoot(List<ShootBullet> shots) {
		// Kicks weapon and hand back from their rest positions; BodyAnimation eases them back each
		// frame.
		WeaponRoot.transform.localPosition = defaultWeaponPosition - (Vector3.up * weaponReturnPower);
		RightHand.transform.localPosition = defaultRightHandPosition - (Vector3.up * handReturnPower);

		WeaponRoot.Shoot(shots.Select(bullet => bullet.Point).ToArray(), FireMask);
		PlayShoot();

		BattleController.CreateBulletsContact(shots);
	}

	public void AddOtherMove(float time, Vector2 newPos, Vector2 axis, Vector2 dir){
		// Online and local (bots of the in-game room) players are placed as the server moves them.
		if(connectionType == ServerType.online || connectionType == ServerType.local) {
			transform.position = newPos;
			_dir = dir;
			return;
		}

		// Commands older than the timeout are dropped; with ServerTime 10, a move stamped 6.5 is
		// ignored.
		if(time < BattleController.ServerTime - _commandTimeout)
			return;

		// Keys must be unique, so a clashing time is nudged forward: two moves at 5.0 are stored
		// at 5.0 and 5.01.
		while(_remoteMovies.ContainsKey(time))
			time += 0.01f;
		
		_remoteMovies.Add(time, new MoveInfo {
			Pos = newPos,
			Axis = axis,
			Dir = dir
		});
	}

	public void AddOtherFires(float time, List<ShootBullet> shoots){
		if(connectionType == ServerType.online || connectionType == ServerType.local) {
			Shoot(shoots);
			return;
		}

		if(time < BattleController.ServerTime - _commandTimeout)
			return;

		while(_remoteFires.ContainsKey(time))
			time += 0.01f;
		
		_remoteFires.Add(time, shoots);
	}


}
