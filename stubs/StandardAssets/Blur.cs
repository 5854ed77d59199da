// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.Blur: an image effect that only holds its settings (nothing renders).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
        public int iterations = 3;

        public float blurSpread = 0.6f;
    }
}
