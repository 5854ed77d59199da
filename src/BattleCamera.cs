/*
 * Each frame, eases this object toward Target by a factor of Speed times frame time, and idles
 * while Target is null.
 */
using UnityEngine;

public class BattleCamera : MonoBehaviour
{
    public Transform Target;

    public float Speed;

    void Update()
    {
        if (Target == null)
        {
            return;
        }

        transform.position = Vector3.Lerp(transform.position, Target.position, Time.deltaTime * Speed);
    }
}
