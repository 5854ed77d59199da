// Stand-in for Unity's UnityEngine.Animator: keeps the triggers set and its speed, animates nothing; a clip's
// animation event is what the Host's builders hand to AddClipEnd, called when its trigger is set.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly HashSet<string> _triggers = new HashSet<string>();
        private readonly Dictionary<string, UnityAction> _clipEnds = new Dictionary<string, UnityAction>();

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
            UnityAction end;
            if (_clipEnds.TryGetValue(name, out end)) end();
        }

        /// <summary>Stand-in only (the Host's builders): the animation event at the end of the clip that trigger plays.</summary>
        public void AddClipEnd(string trigger, UnityAction action)
        {
            _clipEnds[trigger] = action;
        }
    }
}
