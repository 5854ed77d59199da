// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the scene's UI event hub. RaycastAll finds
// the active UI graphics under a screen point (screen-space overlay: a RectTransform's position is in pixels).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        /// <summary>The EventSystem enabled last that is still enabled and not destroyed.</summary>
        public static EventSystem current
        {
            get
            {
                _systems.RemoveAll(s => s == null);
                return _systems.Count > 0 ? _systems[_systems.Count - 1] : null;
            }
        }

        public bool sendNavigationEvents = true;

        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable() { _systems.Add(this); }
        private void OnDisable() { _systems.Remove(this); }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        /// <summary>
        /// Fills raycastResults with the active raycast-target graphics whose rect holds the
        /// pointer's position, the one drawn last (topmost) first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var graphics = FindObjectsOfType<Graphic>();
            for (var i = graphics.Length - 1; i >= 0; i--)
            {
                var g = graphics[i];
                if (!g.raycastTarget || !g.enabled || !g.gameObject.activeInHierarchy) continue;
                var rt = g.transform as RectTransform;
                if (rt == null) continue;
                var local = eventData.position - (Vector2)rt.position;
                if (rt.rect.Contains(local))
                    raycastResults.Add(new RaycastResult { gameObject = g.gameObject, screenPosition = eventData.position });
            }
        }

        /// <summary>True while the mouse is over a UI graphic that takes raycasts.</summary>
        public bool IsPointerOverGameObject()
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, results);
            return results.Count > 0;
        }
    }
}
