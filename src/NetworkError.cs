/*
 * Network error codes; None has the explicit value 1005.
 */
using UnityEngine;

public enum NetworkError
{
    None = 1005
}
