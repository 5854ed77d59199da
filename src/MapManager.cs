using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// tasks and tasksImages are static, so they live across scene loads; destroyed tasks are dropped
/// and sprites replaced when the scene loads again.
/// </summary>
public class MapManager : MonoBehaviour
{
    public static List<MapTask> tasks = new List<MapTask>();

    public static MapManager instance;
    public MapTaskVisualSizeType mapScale;
    public static Dictionary<string, Sprite> tasksImages = new Dictionary<string, Sprite>();

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        tasks.RemoveAll(t => t == null);
        // Only direct children with a MapTask component are collected.
        foreach (Transform task in transform)
        {
            MapTask newTask = task.GetComponent<MapTask>();
            if (newTask)
            {
                tasks.Add(newTask);
            }
        }

        SWBundleManager.EditorReplace = GameConfig.EditorCurrentTargetPlatform;
        // Tasks are drawn only after the sprites load, using each sprite's name as the key.
        SWBundleManager.LoadResources<Sprite>("map_tasks", true, (Sprite[] ss) =>
        {
            foreach (var item in ss)
            {
                // A repeated name, as when Start runs again, replaces the sprite held before.
                tasksImages[item.name] = item;
            }
            InitTasks((int)mapScale);
        });
    }

    public void InitTasks(int size)
    {
        foreach (var item in tasks)
        {
            item.Init(size);
        }
    }

    public void ZoomIn()
    {
        // The scale is kept to 0..2; zooming in at 2 stays at 2.
        mapScale = (MapTaskVisualSizeType)Mathf.Clamp((int)++mapScale, 0, 2);
        InitTasks((int)mapScale);
    }

    public void ZoomOut()
    {
        mapScale = (MapTaskVisualSizeType)Mathf.Clamp((int)--mapScale, 0, 2);
        InitTasks((int)mapScale);
    }

    public static Sprite GetTaskImage(string key)
    {
        if (tasksImages.ContainsKey(key))
        {
            return tasksImages[key];
        }
        return null;
    }
}
