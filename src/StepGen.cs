/*
 * Leaves alternating left and right footprints as the object moves, placing one each time it has
 * travelled Distance since the last. Footprints fade out and return through a callback to a
 * per-foot pool for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class StepGen : MonoBehaviour {
	private Vector3 _lastPos;

	private int _current;

	public StepTween[] Prefabs;
	public float[] Sdvig;

	public Color BaseColor;

	public float Time;
	public float Distance;

	/// <summary>
	/// Pool 0 holds left steps and pool 1 right steps, matching the index of Prefabs.
	/// </summary>
	private readonly Dictionary<int, List<StepTween>> _cashe = new Dictionary<int, List<StepTween>> {{0, new List<StepTween>()}, {1, new List<StepTween>()}};
	
	public void DestroyGen(){
		foreach (var pool in _cashe){
			foreach (var step in pool.Value)
				Destroy(step.gameObject);
			pool.Value.Clear();
		}

		_cashe.Clear();
	}

	public void Init(Sprite lstep, Sprite rstep){
		Prefabs[0].Init(lstep);
		Prefabs[1].Init(rstep);

		// Pooled steps still show the old sprites, so they are destroyed and later steps are
		// cloned from the updated prefabs.
		foreach (var pool in _cashe){
			foreach (var step in pool.Value)
				Destroy(step.gameObject);
			pool.Value.Clear();
		}
	}

	public void ResetStep() {
		_lastPos = transform.position;
	}

	public void Check() {
		var newPos = transform.position;

		var dist = Vector3.Distance(_lastPos, newPos);

		if(dist < Distance)
			return;

		var cashe = _cashe[_current];

		var prefab = Prefabs[_current];

		StepTween step;

		if(cashe.Count == 0) {
			step = Instantiate(prefab.transform).GetComponent<StepTween>();
		} else {
			step = cashe[0];
			cashe.RemoveAt(0);
		}

		// Each prefab serves as the anchor where its foot's print appears.
		step.transform.position = prefab.transform.position;
		step.transform.rotation = prefab.transform.rotation;

		if(_current == 1) {
			step.Activate(BaseColor, Time, CallbackRight);
			_current = 0;
		}
		else {
			step.Activate(BaseColor, Time, CallbackLeft);
			_current = 1;
		}

		_lastPos = newPos;
	}

	private void CallbackLeft(StepTween step) {
		_cashe[0].Add(step);
		step.gameObject.SetActive(false);
	}

	private void CallbackRight(StepTween step) {
		_cashe[1].Add(step);
		step.gameObject.SetActive(false);
	}
}
