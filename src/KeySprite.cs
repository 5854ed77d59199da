/*
 * Serializable pair of a string key and an array of sprites.
 */
using UnityEngine;
using System;

[Serializable]
public struct KeySprite
{
    public string Key;

    public Sprite[] Values;
}
