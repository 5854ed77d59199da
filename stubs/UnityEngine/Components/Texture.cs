// Stand-in for Unity's UnityEngine.Texture and Texture2D: a size with no pixels kept (reads give clear pixels).
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) { return new Color[blockWidth * blockHeight]; }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) { }
        public void Apply() { }
    }
}
