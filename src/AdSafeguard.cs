/*
 * Shows this object with a stored callback. A back click or the escape handler closes it through
 * Close, which runs the callback and then hides the object.
 */
using UnityEngine;
using System.Collections;

public class AdSafeguard : MonoBehaviour, IEscapeHandler
{
	System.Action callback;
	Coroutine timer;

	
	public void Show(float time, System.Action cb)
	{
		callback = cb;

		gameObject.SetActive(true);
	}

	public void Close()
	{
		callback();
		gameObject.SetActive(false);
	}

	public IEnumerator StartTimer(float time)
	{
		yield return new WaitForSeconds(time);	
	}

	public void ClickBack() { Close();  }

	public void EscapeHandler() { Close(); }
}
