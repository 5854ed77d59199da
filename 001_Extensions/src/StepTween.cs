using UnityEngine;
using UnityEngine.Events;

public class StepTween : MonoBehaviour {

	public SpriteRenderer Target;

	private UnityAction<StepTween> _cb;

	private Color _color;


	public void Init(Sprite sprite){
		Target.sprite = sprite;
	}

	void LateUpdate () {
		// Alpha drops by 1 per second no matter which duration Activate was given, so a step at
		// alpha 1 fades in one second.
		_color.a -= Time.deltaTime;

		Target.color = _color;

		if(_color.a > 0)
			return;

		gameObject.SetActive(false);

		_cb(this);
	}

	public void Activate(Color color, float time, UnityAction<StepTween> cb){
		_cb = cb;

		_color = color;

		Target.color = _color;

		gameObject.SetActive(true);
	}


}
