using UnityEngine;

public class PlayerFollower : MonoBehaviour
{
    public Transform Player;
    public float Offset;

    void LateUpdate()
    {
        var ws = Camera.main.WorldToScreenPoint(Player.position);
        Vector3 at;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), ws, null, out at);
        at.y += Offset;
        transform.position = at;
    }
}
