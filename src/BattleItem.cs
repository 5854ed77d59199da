/*
 * Places an item sprite in the battle's item pool at a position, tilted randomly within ±90
 * degrees and named by id, then activates it.
 */
using UnityEngine;

public class BattleItem : MonoBehaviour {
    public Sprite[] ItemSprites;

    public void Init(int id, int type, Vector3 pos){
        transform.SetParent(BattleController.instance.ItemsPool);

        transform.position = pos;
        transform.localRotation = Quaternion.AngleAxis(Random.Range(-90.0f, 90.0f), Vector3.forward);

        var sr = GetComponent<SpriteRenderer> ();

        sr.sortingLayerName = "Environment";

        // Type is one-based: type 1 takes the first sprite.
        sr.sprite = ItemSprites[type - 1];
        name = "item" + id;

        gameObject.SetActive(true);
    } 

    public void DestroySelf(){
        Destroy(gameObject);
    }   
}
