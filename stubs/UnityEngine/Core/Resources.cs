// Stand-in for Unity's Resources: the game keeps no Resources folder in the tree, so nothing is found.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return null; }
        public static Object Load(string path, Type systemTypeInstance) { return null; }
    }
}
