/*
 * Turns vertical drags into an angle and reports it as a direction.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class SwipeRotator : MonoBehaviour, IDragHandler
{
    private float _angle;
    public UnityAction<Vector2> OnChange;
    public float Sensivity;
    public void Init(Vector3 dir)
    {
        // Starts from dir's angle in the XZ plane, e.g. (0,0,1) gives 90 degrees.
        _angle = Mathf.Atan2(dir.z, dir.x)*Mathf.Rad2Deg;
    }
    public void OnDrag(PointerEventData eventData)
    {
        _angle += eventData.delta.y*Sensivity;
        if (OnChange != null)
        {
            // Sends a unit vector in the XY plane at that angle.
            OnChange(Quaternion.AngleAxis(_angle, Vector3.forward)*Vector3.right);
        } 
    }
}
