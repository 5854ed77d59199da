/*
 * Hides its GameObject OffTime seconds after it first updates, through a delayed coroutine.
 */
using UnityEngine;
using System.Collections;

public class Notice : MonoBehaviour
{
    public float OffTime =0f;

    IEnumerator OffNotice(float _time)
    {
        yield return new WaitForSeconds(_time);
        gameObject.SetActive(false);
    }
    void Update()
    {
        StartCoroutine("OffNotice", OffTime);
    }
}
