// Stand-in for Unity's UnityEngine.Rigidbody2D: a body that moves its object by its velocity each
// physics step (no forces, no collisions). A Behaviour here, so the player loop calls its FixedUpdate.
namespace UnityEngine
{
    public class Rigidbody2D : Behaviour
    {
        public Vector2 velocity { get; set; }

        private void FixedUpdate()
        {
            if (velocity != Vector2.zero) transform.position += (Vector3)(velocity * Time.fixedDeltaTime);
        }
    }
}
