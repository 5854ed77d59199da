/*
 * Photon component holding a GUI text style and a player name string.
 */
using UnityEngine;

public class PlayerName : Photon.MonoBehaviour
{
    public GUIStyle TextStyle;
    public string namePl = null;

}
