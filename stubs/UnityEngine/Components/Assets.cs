// Stand-in for Unity's asset types Font, TextAsset and ScriptableObject.
using System.Text;

namespace UnityEngine
{
    public class Font : Object
    {
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text ?? ""; }

        public string text { get { return _text; } }
        /// <summary>
        /// Re-encodes text as UTF-8, unlike Unity's raw asset bytes.
        /// </summary>
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(_text); } }
    }

    public class ScriptableObject : Object
    {
    }
}
