/*
 * Keeps this UI element over Player each frame by projecting the player's world position to the
 * screen, mapping it back onto the element's rectangle plane and raising it by Offset.
 */
using UnityEngine;

public class PlayerFollower : MonoBehaviour
{
    public Transform Player;
    public float Offset;

    void LateUpdate()
    {
        var screenPoint = Camera.main.WorldToScreenPoint(Player.position);
        Vector3 worldPoint;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), screenPoint, null, out worldPoint);
        worldPoint.y += Offset;
        transform.position = worldPoint;
    }
}
