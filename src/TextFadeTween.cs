/*
 * Fades a Text in, holds it, fades it out and then destroys its object. Update drives each phase
 * through a delegate, and each phase swaps in the next one when it finishes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextFadeTween : MonoBehaviour
{
	public float Duration;
	public float Speed;
	public Text Text;
	public Color TargetColor;

	float _alpha;
	System.Action<float> _callback;


	void OnEnable()
	{
		TargetColor.a = 0;
		Text.color = TargetColor;
		_callback  = FadeIn;
	}

	void Update()
	{
		if (_callback == null) return;
		_callback(Time.deltaTime);
	}

	void FadeIn(float dt)
	{
		TargetColor.a = _alpha;
		Text.color    = TargetColor;

		if (_alpha < 1)
			_alpha += dt * Speed;
		else
			_callback = WaitShow;
	}

	void WaitShow(float dt)
	{
		// Duration is counted down in place, so the text holds for about Duration seconds of frame
		// time before FadeOut starts.
		if (Duration > 0)
			Duration -= dt;
		else
			_callback = FadeOut;
	}

	void FadeOut(float dt)
	{
		TargetColor.a = _alpha;
		Text.color    = TargetColor;

		if (_alpha > 0)
			_alpha -= dt * Speed;
		else {
			_callback = null;
			Destroy(gameObject);
		}
	}
}
