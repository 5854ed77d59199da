// Stand-in for Unity's UnityEngine.UI.ScrollRect: holds its viewport.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Viewport;

        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
    }
}
