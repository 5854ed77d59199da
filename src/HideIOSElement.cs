/*
 * Holds two inspector-set flags, isActive and isInteractable, on a GameObject.
 */
using UnityEngine;

public class HideIOSElement : MonoBehaviour {

	public bool isActive;
	public bool isInteractable;

	void Start () {
	
	}
}
