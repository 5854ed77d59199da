/*
 * Spawns a separate sprite object with a random dead-body picture at a position and destroys it
 * after ShowTime seconds.
 */
using UnityEngine;

public class DeadSpot : MonoBehaviour {
    public Sprite[] DeadBodies;

    [Header("Settings")]
    public float ShowTime = 5.0f;

    public void Init(Vector3 pos){
        GameObject g = new GameObject("Die", typeof(SpriteRenderer));
        g.transform.position = pos;

        var sr = g.GetComponent<SpriteRenderer>();
        // Integer Random.Range excludes its maximum, so the index stays in range.
        sr.sprite = DeadBodies[Random.Range(0, DeadBodies.Length)];

        sr.sortingLayerName = "Players";
        sr.sortingOrder = 0;

        g.SetActive(true);

        Destroy(g, ShowTime);
    }
}
