// Stand-in for Unity's Component: the part of a GameObject, with its GetComponent family.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;          // Awake has run
        internal bool _started;         // Start has run
        internal bool _enableCalled;    // OnEnable ran and OnDisable not yet
        internal int _addedFrame;       // the frame it was added in (Start waits for a later frame)
        internal long _order;           // creation order

        /// <summary>
        /// Kept after destroy, so members here still work on a destroyed component; Unity throws
        /// MissingReferenceException.
        /// </summary>
        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }
        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }
        /// <summary>
        /// Compares strings only: an undefined tag just gives false, where Unity reports an error.
        /// </summary>
        public bool CompareTag(string tag) { return _gameObject.tag == tag; }

        internal override string GetName() { return _gameObject == null ? base.GetName() : _gameObject.name; }
        internal override void SetName(string value) { if (_gameObject == null) base.SetName(value); else _gameObject.name = value; }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return _gameObject.GetComponentInParent(type); }
    }
}
