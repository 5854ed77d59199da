using UnityEngine;

/// <summary>
/// Marks a menu object that belongs to an event (the skin selector's alert triangle).
/// </summary>
public class EventsObject : MonoBehaviour {
}
