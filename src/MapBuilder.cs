/*
 * Places map prefabs under one parent and can bake a map's child sprites into one large texture.
 * Awake stores this object's transform and SpriteRenderer in static fields, and both the static
 * Build and the last step of BuildMap depend on them, so Awake must run first. Build loads a
 * prefab from bundles and parents the instance. BuildMap walks the child hierarchy recursively,
 * collects distinct sprites grouped by sorting order, copies their pixels into an 8192x8192
 * texture and shows it as one sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using ToolsLib.Bundles;
using UnityEngine.Events;

public class MapBuilder : MonoBehaviour
{
    /// <summary>
    /// Static so the static Build can parent new instances; each MapBuilder that wakes overwrites
    /// them.
    /// </summary>
    private static Transform _transform;
    private static SpriteRenderer _renderer;

    private void Awake()
    {
        _transform = transform;
        _renderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Loads asset "map"+mapId from path "Maps/"+mapId+"/" (mapId 3 gives "map3" in "Maps/3/"),
    /// instantiates it under _transform and then calls callback; callback runs only when the loader
    /// invokes this lambda.
    /// </summary>
    public static void Build(int mapId, UnityAction callback)
    {
        BundleManager.LoadResource<GameObject>("map" + mapId, go =>
        {
            var map = Instantiate(go);
            map.transform.SetParent(_transform);
            callback();
        }, "Maps/" + mapId + "/", string.Empty);
    }

    public void BuildMap()
    {
        Dictionary<int, List<Sprite>> spritesByOrder = new Dictionary<int, List<Sprite>>();

        int count = transform.childCount;
        for (int i = 0; i < count; i++)
        {
            var child = transform.GetChild(i);
            // Descendants are gathered before the child itself, so sprites at every depth land in
            // the same dictionary.
            GetChildRend(child, ref spritesByOrder);
            var rend = child.GetComponent<SpriteRenderer>();

            if (rend == null || rend.sprite == null)
                continue;

            int sort = rend.sortingOrder;
            if (!spritesByOrder.ContainsKey(sort))
            {
                spritesByOrder.Add(sort, new List<Sprite>());
            }

            // A sprite shared by several renderers at one sorting order is copied only once.
            if (spritesByOrder[sort].Contains(rend.sprite))
                continue;

            spritesByOrder[sort].Add(rend.sprite);
        }

        // Each sprite is written at its own rect position in its source texture, so where rects
        // overlap, the sprite enumerated later overwrites the earlier one.
        var newTex = new Texture2D(8192, 8192, TextureFormat.RGBA32, false);
        foreach (KeyValuePair<int, List<Sprite>> sprites in spritesByOrder)
        {
            foreach (var sprite in sprites.Value)
            {
                var rect = sprite.rect;
                var pixels = sprite.texture.GetPixels((int) rect.x, (int) rect.y, (int) rect.width, (int) rect.height);
                newTex.SetPixels((int) rect.x, (int) rect.y, (int) rect.width, (int) rect.height, pixels);
            }
        }

        // Apply uploads the written pixels before the texture is wrapped in a sprite pivoted at
        // its center (0.5, 0.5).
        newTex.Apply();
        _renderer.sprite = Sprite.Create(newTex, new Rect(0, 0, newTex.width, newTex.height), new Vector2(.5f, .5f));
    }

    /// <summary>
    /// Recursive helper that applies BuildMap's collection rule to every descendant of root.
    /// </summary>
    private static void GetChildRend(Transform root, ref Dictionary<int, List<Sprite>> dict)
    {
        int count = root.childCount;
        for (int i = 0; i < count; i++)
        {
            var child = root.GetChild(i);
            GetChildRend(child, ref dict);
            var rend = child.GetComponent<SpriteRenderer>();
            if (rend == null || rend.sprite == null)
                continue;
            int sort = rend.sortingOrder;
            if (!dict.ContainsKey(sort))
            {
                dict.Add(sort, new List<Sprite>());
            }

            if (dict[sort].Contains(rend.sprite))
                continue;

            dict[sort].Add(rend.sprite);
        }
    }
}
