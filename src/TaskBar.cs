/*
 * Spins Rotator about its z axis at Speed degrees per second, scaled by frame time.
 */
using UnityEngine;

public class TaskBar : MonoBehaviour {
    public Transform Rotator;
    public float Speed;
    private void Update() {
        Rotator.Rotate(0, 0, Time.deltaTime * Speed);
    }
}
