// Stand-in for Unity's UnityEngine.Sprite: a named image; a blank sprite covers an empty texture.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite() { texture = new Texture2D(0, 0); }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
        }
    }
}
