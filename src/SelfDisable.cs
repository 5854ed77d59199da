/*
 * Gives other code or UI events a method that deactivates this GameObject.
 */
using UnityEngine;

public class SelfDisable : MonoBehaviour
{

	public void Disable ()
	{
		gameObject.SetActive(false);
	}
}
