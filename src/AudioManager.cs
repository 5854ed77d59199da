/*
 * Plays menu sounds and drives one ambient music source through a static instance set in Awake, so
 * the static methods need an AudioManager to have woken first. The build index stored on each
 * level load chooses whether GenerateNextTrack draws from the battle list, the menu list or
 * neither. LateUpdate pauses or resumes the ambient source every frame to match the music setting.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class AudioManager : MonoBehaviour {
	public List<AudioClip> BattleMusic;
	public List<AudioClip> MenuMusic;

	public AudioSource AmbientMusic;
	
	public AudioSource MenuSounds;
	
	/// <summary>
	/// Static, so it persists across scene changes; only battle picks read or write it.
	/// </summary>
	private static int lastPlayedMusicId = -1;

	private const int ArenaSceneIndex = (int)Scenes.Arena;
	private const int MenuSceneIndex = (int)Scenes.Main;

	public static AudioManager instance;
	public static int sceneNumber;

	void Awake() {
		instance = this;
	}

	public static void MuteAll(bool isMute) {
		foreach (AudioSource source in FindObjectsOfType(typeof(AudioSource))) {
			source.mute = isMute;
		}			
	}

	public static void PlayClip(AudioClip clip) {
		if(SettingsManager.SoundEnabled)
		{	
			instance.MenuSounds.PlayOneShot(clip);		
		}
	}

	public static void PlayAmbient(bool value)
	{
		if(value)
		{
			instance.AmbientMusic.Play();
		}
		else
		{
			instance.AmbientMusic.Stop();
		}			
	}

	public static void PauseAmbient(bool value)
	{
		if(value)
		{
			instance.AmbientMusic.Pause();
		}
		else
		{
			instance.AmbientMusic.UnPause();
		}			
	}
	
	void OnLevelWasLoaded() {		
		sceneNumber = SceneManager.GetActiveScene().buildIndex;
	}
	
	void LateUpdate()
	{
		if(!SettingsManager.MusicEnabled)
		{
			if(AmbientMusic.isPlaying)
			{
				AmbientMusic.Pause();
			}
		}
		else
		{
			if(!AmbientMusic.isPlaying)
			{
				AmbientMusic.UnPause();
			}	
		}
	}
	
	public static void GenerateNextTrack() {
		List<AudioClip> tracks;
		int id = -1;
		bool selected = false;
		if(sceneNumber == ArenaSceneIndex) {
			tracks = instance.BattleMusic;
			if(tracks.Count <= 1) {
				id = 0;
				selected = true;
			}
			// With three tracks and a last id of 1, this rerolls until 0 or 2 comes up, since the
			// int overload of Random.Range excludes tracks.Count.
			while(!selected) {
				id = Random.Range(0, tracks.Count);
				if(id != lastPlayedMusicId) {
					lastPlayedMusicId = id;
					selected = true;	
				}
			}
			
		}else if(sceneNumber == MenuSceneIndex) {
			tracks = instance.MenuMusic;
			id = Random.Range(0, tracks.Count);
		}else {
			return;
		}

		// Guards empty lists before indexing; the arena branch sets id to 0 even when there are no
		// tracks.
		if(tracks.Count == 0) {
			return;
		}

		instance.AmbientMusic.clip = tracks[id];
		instance.AmbientMusic.Play();
	}
}
