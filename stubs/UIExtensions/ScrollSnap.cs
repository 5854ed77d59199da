// Stand-in for Unity UI Extensions' UnityEngine.UI.Extensions.ScrollSnap (the project's copy with Init): pages are the children
// of Content; NextScreen and PreviousScreen (what its arrow buttons call) change the page and raise onPageChange. Nothing scrolls on screen.
namespace UnityEngine.UI.Extensions
{
    public class ScrollSnap : MonoBehaviour
    {
        public delegate void PageSnapChange(int page);

        public event PageSnapChange onPageChange;

        /// <summary>
        /// The pages' parent (the ScrollRect's content in Unity); its own transform when not set.
        /// </summary>
        public Transform Content;

        private int _page;

        /// <summary>
        /// Starts again at the first page, for a list that was just filled.
        /// </summary>
        public void Init()
        {
            _page = 0;
        }

        public void NextScreen()
        {
            var pages = (Content != null ? Content : transform).childCount;
            ChangePage(System.Math.Min(_page + 1, pages - 1));
        }

        public void PreviousScreen()
        {
            ChangePage(System.Math.Max(_page - 1, 0));
        }

        private void ChangePage(int page)
        {
            if (page < 0 || page == _page) return;
            _page = page;
            if (onPageChange != null) onPageChange(_page);
        }
    }
}
