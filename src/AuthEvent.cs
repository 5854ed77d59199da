/*
 * Serializable Unity event carrying a SocialUser, so listeners can be assigned in the inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class AuthEvent : UnityEvent<SocialUser> { }
