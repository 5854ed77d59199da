// Stand-in for Unity's UnityEngine.AudioClip: a silent sound asset with a name.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds; every stand-in clip lasts one second.</summary>
        public float length { get { return 1f; } }
    }
}
