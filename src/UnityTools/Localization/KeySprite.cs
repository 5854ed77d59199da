/*
 * Serializable pairing of a lookup key with its sprites.
 */
using System;
using UnityEngine;

namespace UnityTools.Localization
{
    [Serializable]
    public struct KeySprite
    {
        public string Key;
        public Sprite[] Values;
    }
}
