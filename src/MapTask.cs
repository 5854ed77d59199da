/*
 * Shows one map task's sprite, taken from MapManager's loaded images by a key of team, zoom size
 * and task id. The manager calls Init on each task after the images load and again on every zoom.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapTask : MonoBehaviour {

    [Header("Settings")]
    public TeamsType teamType;
    public int taskId;
    public MapTaskVisualSizeType size;

    private Image _img;
    private Image img
    {
        get
        {
            if (_img == null)
            {
                _img = GetComponent<Image>();
            }
            return _img;
        }
    }

    public void Init(int size)
    {
        // The size parameter, not the size field, forms the key. At size 0 the id part is 0, so
        // all of a team's tasks share one sprite. Team 1, size 2, task 5 gives "1_2_5".
        string key = string.Format("{0}_{1}_{2}", (int)teamType, size, size == 0 ? 0 : taskId);
        Sprite src = MapManager.GetTaskImage(key);

        img.sprite = src;
        img.SetNativeSize();
    }
}
