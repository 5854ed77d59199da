/*
 * Fades an image in, holds it for Duration seconds, then fades it out and destroys its GameObject.
 * Each phase is a per-frame callback that Update runs and that Init starts.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageFadeTween : MonoBehaviour {

	public float Duration;
	public float Speed;

	public Image Img;

	private float _alpha;
	/// <summary>
	/// The current phase. Update skips its work while this is null, which is the case before Init
	/// and after FadeOut.
	/// </summary>
	private System.Action<float> _callback;

	public void Init(Sprite sprite) {
		Img.sprite = sprite;
		Img.color = new Color(1, 1, 1, 0);
		Img.SetNativeSize();
		_callback = FadeIn;
	}

	void Update() {
		if(_callback == null) {
			return;
		}

		_callback(Time.deltaTime);
	}

	private void FadeIn(float dt) {
		Img.color = new Color(1, 1, 1, _alpha);

		if(_alpha < 1.0f) {
			_alpha += dt * Speed;
		}else {
			_callback = WaitShow;
		}
	}

	private void WaitShow(float dt) {
		if(Duration > 0.0f) {
			// Duration counts down in seconds and is not restored afterwards.
			Duration -= dt;
		}else {
			_callback = FadeOut;
		}
	}

	private void FadeOut(float dt) {
		Img.color = new Color(1, 1, 1, _alpha);

		if(_alpha > 0) {
			_alpha -= dt * Speed;
		}else {
			_callback = null;
			Destroy(this.gameObject);
		}
	}

	
}
