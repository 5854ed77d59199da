/*
 * Plays the assigned clip through AudioManager on pointer click, and does nothing while clip is
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AudioManagerOnClick : MonoBehaviour, IPointerClickHandler
{
	public AudioClip clip;

	public void OnPointerClick(PointerEventData eventData)
	{
		if( clip)
		{
			AudioManager.PlayClip(clip);
		}
	}
}
