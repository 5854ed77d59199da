/*
 * Randomizes the attached Animator's playback speed once at start, using a value between minSpeed
 * and maxSpeed that is kept in speed.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorControllerScript : MonoBehaviour
{
	public bool ReactOnPause;
	public float minSpeed = 0.9f;
	public float maxSpeed = 1.1f;
	[HideInInspector]
	public float speed;

	Animator animator;



	void Awake()
	{
		// Cached in Awake so it is ready before Start calls SetAnimationSpeed.
		animator =  GetComponent<Animator>();
	}

	void Start () 
	{
		SetAnimationSpeed();
	}


	void SetAnimationSpeed()
	{
		speed = Random.Range(minSpeed,maxSpeed);
		animator.speed = speed;
	}
}
