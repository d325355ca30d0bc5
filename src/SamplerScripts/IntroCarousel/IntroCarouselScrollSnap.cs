using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace SamplerScripts.IntroCarousel
{
    /// <summary>
    /// Horizontal pager over the child objects of its content, one page at a time. A transition
    /// slides to the next or previous page; OnPageChangeStart fires when it begins and
    /// OnPageChangeEnd when the new page is in place. Both are bound from the scene to the
    /// screen's handlers.
    /// </summary>
    public class IntroCarouselScrollSnap : MonoBehaviour
    {
        [SerializeField] private Transform _content;
        [SerializeField] private float _transitionDuration = 0.3f;

        public UnityEvent OnPageChangeStart = new UnityEvent();
        public UnityEvent OnPageChangeEnd = new UnityEvent();

        private Coroutine _transitionCoroutine;

        public int CurrentPageIndex { get; private set; }

        public int PreviousPageIndex { get; private set; }

        public GameObject[] ChildObjects
        {
            get
            {
                var childObjects = new GameObject[_content.childCount];
                for (int i = 0; i < childObjects.Length; i++)
                {
                    childObjects[i] = _content.GetChild(i).gameObject;
                }

                return childObjects;
            }
        }

        public GameObject GetChildObjectAtIndex(int index)
        {
            return _content.GetChild(index).gameObject;
        }

        public bool IsAnimating()
        {
            return _transitionCoroutine != null;
        }

        /// <summary>
        /// Pages move only through transitions, so there is never a drag in progress to cancel.
        /// </summary>
        public void CancelDrag()
        {
        }

        public void TransitionToNextScreen()
        {
            TransitionToPage(CurrentPageIndex + 1);
        }

        public void TransitionToPreviousScreen()
        {
            TransitionToPage(CurrentPageIndex - 1);
        }

        /// <summary>
        /// Appends a page after the last one.
        /// </summary>
        public void AddChild(GameObject child, bool worldPositionStays)
        {
            child.transform.SetParent(_content, worldPositionStays);
        }

        /// <summary>
        /// A page outside the content, or a transition already running, leaves the current page
        /// as it is.
        /// </summary>
        private void TransitionToPage(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= _content.childCount || IsAnimating())
            {
                return;
            }

            PreviousPageIndex = CurrentPageIndex;
            CurrentPageIndex = pageIndex;
            OnPageChangeStart.Invoke();
            _transitionCoroutine = StartCoroutine(TransitionRoutine());
        }

        private IEnumerator TransitionRoutine()
        {
            yield return new WaitForSeconds(_transitionDuration);
            _transitionCoroutine = null;
            OnPageChangeEnd.Invoke();
        }
    }
}
