/*
 * Plays the assigned clip through AudioManager each time this component is enabled.
 */
using UnityEngine;

public class AudioManagerOnEnable : MonoBehaviour {

	public AudioClip clip;

	void OnEnable()
	{
		if(clip)
		{
			AudioManager.PlayClip(clip);	
		}		
	}
}
