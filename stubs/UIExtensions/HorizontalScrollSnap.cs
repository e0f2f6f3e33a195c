// Stand-in for Unity UI Extensions' HorizontalScrollSnap (not here): plain page state, pages are this object's children.
using System;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// A horizontal pager; the pages are the children of its transform.
    /// </summary>
    public class HorizontalScrollSnap : MonoBehaviour
    {
        /// <summary>
        /// The page shown until GoToScreen moves to another.
        /// </summary>
        public int StartingScreen;

        private int currentPage = -1;

        public event Action PageChanged;

        public int CurrentPage
        {
            get { return currentPage < 0 ? StartingScreen : currentPage; }
        }

        public int Pages
        {
            get { return transform.childCount; }
        }

        public GameObject GetPage(int index)
        {
            return index >= 0 && index < Pages ? transform.GetChild(index).gameObject : null;
        }

        public void GoToScreen(int index)
        {
            currentPage = index;
            if (PageChanged != null)
            {
                PageChanged();
            }
        }
    }
}
