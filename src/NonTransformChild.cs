/*
 * Component whose Update method is empty, so it does nothing per frame.
 */
using UnityEngine;

public class NonTransformChild : MonoBehaviour
{
    void Update()
    {
    }
}
