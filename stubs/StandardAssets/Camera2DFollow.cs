// Stand-in for Unity Standard Assets' UnityStandardAssets._2D.Camera2DFollow: the camera follows its target in LateUpdate, keeping its own depth.
using UnityEngine;

namespace UnityStandardAssets._2D
{
    public class Camera2DFollow : MonoBehaviour
    {
        public Transform target;
        public float damping = 1;

        private void LateUpdate()
        {
            if (target == null) return;
            var p = target.position;
            var t = damping > 0 ? Mathf.Clamp01(Time.deltaTime / damping) : 1f;
            var z = transform.position.z;
            var next = Vector3.Lerp(transform.position, new Vector3(p.x, p.y, z), t);
            transform.position = new Vector3(next.x, next.y, z);
        }
    }
}
