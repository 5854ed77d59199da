/*
 * Pools shot sounds: PlayShootSound takes the oldest returned instance from the static list, or
 * clones the ShootAudio object when the list is empty, moves it to the position and plays it. The
 * Callback passed to Play deactivates the object and puts it back in the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AudioController : MonoBehaviour
{
    private static AudioController _instance;

    public AudioSource ShootAudio;
    private static readonly List<ShootSound> ShootSounds = new List<ShootSound>();

    // Use this for initialization
    void Awake()
    {
        _instance = this;
        // The list is static, so entries left by an earlier controller are dropped here.
        ShootSounds.Clear();
    }

    public static void PlayShootSound(Vector3 pos)
    {
        GameObject s;
        if (ShootSounds.Count > 0)
        {
            s = ShootSounds[0].gameObject;
            ShootSounds.RemoveAt(0);
        }
        else
        {
            s = Instantiate(_instance.ShootAudio.gameObject);
        }
        s.transform.position = pos;
        s.GetComponent<ShootSound>().Play(Callback);
    }

    private static void Callback(ShootSound ss)
    {
        ss.gameObject.SetActive(false);
        ShootSounds.Add(ss);
    }
}
