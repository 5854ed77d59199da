/*
 * Holds a carousel item's background and skin images, plus an id field.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinView : MonoBehaviour {
    public int Id;
    public Image Bg;
    public Image Img;
}
