using UnityEngine;
using UnityEngine.Events;

public class StepTween : MonoBehaviour {

	public SpriteRenderer Target;

	private UnityAction<StepTween> _cb;

	private Color _color;

	private float _time;


	public void Init(Sprite sprite){
		Target.sprite = sprite;
	}

	void LateUpdate () {
		// Alpha drops by 1 over the duration Activate was given, so a step at alpha 1 fades in
		// that time.
		_color.a -= Time.deltaTime / _time;

		Target.color = _color;

		if(_color.a > 0)
			return;

		gameObject.SetActive(false);

		_cb(this);
	}

	public void Activate(Color color, float time, UnityAction<StepTween> cb){
		_cb = cb;

		_time = time;

		_color = color;

		Target.color = _color;

		gameObject.SetActive(true);
	}


}
