// Stand-in for Unity's UnityEngine.Animator: keeps the triggers set and its speed, animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly HashSet<string> _triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { _triggers.Add(name); }
    }
}
