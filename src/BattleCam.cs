/*
 * Eases the main camera's orthographic size and this object's position toward a BattlePlayer each
 * LateUpdate, and does nothing until SetTarget supplies one. ChangeOrthoSize adds
 * OrhtoAdvancedSize to the size target only while MovementZoom is on.
 */
using UnityEngine;

public class BattleCam : MonoBehaviour
{
    [Tooltip("Base size of the camera's spectral range")]
    public float OrthoSize = 7;
    [Tooltip("Increased size of the camera's viewing position when moving")]
    public float OrhtoAdvancedSize = 1;
    [Tooltip("Accelerated camera zoom")]
    public float OrthoSpeed = 2;
    [Tooltip("Displaying the movement when the camera is zoomed in / out")]
    public bool MovementZoom = true;

    private BattlePlayer _target;

    public float Distance;
    public float Speed;

    private float OrthoMultyply;
    private bool _self = false;

    private void LateUpdate()
    {
        if (_target == null)
        {
            return;
        }

        // The lerp factor OrthoSpeed * deltaTime eases the size rather than snapping it. With
        // OrthoSize 7 and OrthoMultyply 1, the size drifts toward 8.
        Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, OrthoSize + OrthoMultyply, OrthoSpeed * Time.deltaTime);
        // When _self is true, the aim point leads the target by Direction * Distance. Otherwise
        // the camera aims at the target's own position.
        transform.position = Vector3.Lerp(transform.position, _self ? _target.transform.position + _target.Direction * Distance : _target.transform.position , Time.deltaTime * Speed);
    }

    public void ChangeOrthoSize(bool value)
    {
        if (MovementZoom)
        {
            OrthoMultyply = value ? OrhtoAdvancedSize : 0;
        }
        else
        {
            OrthoMultyply = 0;
        }
    }

    public void SetTarget(BattlePlayer target, bool self = true)
    {
        _target = target;
        _self = self;
    }
}
