/*
 * Plays its clip once when activated and, every late frame once playback stops, hands itself to
 * the stored callback.
 */
using UnityEngine;
using UnityEngine.Events;

public class ShootSound : MonoBehaviour {
	public AudioSource Src;

	private UnityAction<ShootSound> _cb;


	public void Play(UnityAction<ShootSound> cb){
		_cb = cb;
		gameObject.SetActive(true);
		Src.PlayOneShot(Src.clip);
	}
	
	void LateUpdate () {
		if(Src.isPlaying)
			return;

		_cb(this);
	}
}
