/*
 * Builds a non-recycling vertical list. One view per data entry is created, bound through a binder
 * and parented under a vertical layout group. The container's height is then set by hand from the
 * children's heights plus spacing. An optional single footer stays the last child across
 * repopulations: clearing the list detaches it without destroying it, and it is appended again
 * afterwards. The scroll rect is reset to the top after each Populate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BRAROTIA.Labs.UI.ListView
{
    public class StaticListView : MonoBehaviour 
    {
        public ScrollRect InternalScrollRect;
        public VerticalLayoutGroup InternalVerticalLayoutGroup;

        /// <summary>
        /// The footer currently owned by the list, or null; while it is non-null, further AddFooter
        /// calls are ignored.
        /// </summary>
        private RectTransform _footerRectTransform;

        void Awake()
        {
            // Checked in Awake, so a missing layout group fails at startup rather than on the
            // first Populate.
            if (InternalVerticalLayoutGroup == null)
            {
                throw new ArgumentException("No vertical layout group provided");
            }
        }

        public void Populate<T, U>(IStaticBinder<T, U> staticBinder, List<U> dataEntries)
            where T : MonoBehaviour
        {
            // Order matters: clearing detaches the footer, the inner Populate sets the height for
            // the items alone, and DisplayFooter then appends the footer and adds its height.
            ClearContainer(InternalVerticalLayoutGroup, _footerRectTransform);
            Populate(InternalVerticalLayoutGroup, staticBinder, dataEntries);
            DisplayFooter(InternalVerticalLayoutGroup, _footerRectTransform);
            
            // Keep the view at the top.
            InternalScrollRect.verticalNormalizedPosition = 1f;
        }

        public void AddFooter<T, U>(IFooterBinder<T, U> footerBinder, U data)
            where T : MonoBehaviour
        {
            // Only one footer is allowed; a second call is ignored even with different data.
            if (_footerRectTransform != null)
            {
                return;
            }
            
            var footerView = footerBinder.CreateView();
            footerBinder.Bind(footerView, data);
            _footerRectTransform = footerView.GetComponent<RectTransform>();
            // If this runs before Populate, the footer's height is added to whatever height the
            // container had; Populate later recomputes it.
            DisplayFooter(InternalVerticalLayoutGroup, _footerRectTransform);
        }

        public void RemoveFooter()
        {
            if (_footerRectTransform == null)
            {
                return;
            }
            
            // Assumes the footer is the last child, which Populate and AddFooter keep true.
            var childIndex = InternalVerticalLayoutGroup.transform.childCount - 1;
            var footerToRemove = InternalVerticalLayoutGroup.transform.GetChild(childIndex);
            var containerRectTransform = InternalVerticalLayoutGroup.GetComponent<RectTransform>();
            var containerSizeDelta = containerRectTransform.sizeDelta;
            var footerRectTransform = footerToRemove.GetComponent<RectTransform>();
            // Reverses DisplayFooter: a height of 390 minus a 50-high footer minus 10 spacing
            // gives 330.
            var newHeight = containerSizeDelta.y - footerRectTransform.sizeDelta.y - InternalVerticalLayoutGroup.spacing;
            var newSizeDelta = new Vector2(containerSizeDelta.x, newHeight);
            containerRectTransform.sizeDelta = newSizeDelta;
            footerToRemove.SetParent(null);
            DestroyImmediate(footerToRemove.gameObject);
            
            _footerRectTransform = null;
        }

        private static void Populate<T, U>(VerticalLayoutGroup container, IStaticBinder<T, U> staticBinder,
            List<U> dataEntries) 
            where T : MonoBehaviour
        {
            // Height starts at zero, so the result replaces the previous height rather than adding
            // to it.
            var height = 0f;
            int dataEntriesCount = dataEntries.Count;
            
            for (var index = 0; index < dataEntriesCount; index++)
            {
                var data = dataEntries[index];
                var view = staticBinder.CreateView();
                var viewRectTransform = view.GetComponent<RectTransform>();
                staticBinder.Bind(view, data, index);
                // Passing false keeps the prefab's local position, rotation and scale instead of
                // preserving its world placement.
                view.transform.SetParent(container.transform, false);
                // The height is read after binding, so a size set in Bind is counted.
                height += viewRectTransform.sizeDelta.y;
            }

            // One spacing per entry: three 100-high items with spacing 10 give 330.
            height += dataEntriesCount * container.spacing;
            
            var containerRectTransform = container.GetComponent<RectTransform>();
            var sizeDelta = containerRectTransform.sizeDelta;
            var newSizeDelta = new Vector2(sizeDelta.x, height);
            
            containerRectTransform.sizeDelta = newSizeDelta;
        }

        private static void ClearContainer(VerticalLayoutGroup container, RectTransform footer)
        {
            // Always takes child 0. Detaching it lowers childCount, so the loop ends once every
            // child is removed.
            while (container.transform.childCount > 0)
            {
                Transform child = container.transform.GetChild(0);
                child.SetParent(null, false);
                // The footer is detached but kept alive, to be re-parented by DisplayFooter.
                if (child != footer)
                {
                    DestroyImmediate(child.gameObject);
                }
            }
        }

        private static void DisplayFooter(VerticalLayoutGroup container, RectTransform footer)
        {
            // Nothing to show when no footer has been added.
            if (footer == null)
            {
                return;
            }
            
            // Compute the height of the content.
            var containerRectTransform = container.GetComponent<RectTransform>();
            var containerSizeDelta = containerRectTransform.sizeDelta;
            
            // Insert the footer
            footer.transform.SetParent(container.transform, false);
            
            // Update the height of the container.
            var newHeight = containerSizeDelta.y + footer.sizeDelta.y + container.spacing;
            // Adds the footer height plus one spacing: 330 plus a 50-high footer and 10 spacing
            // gives 390.
            var newSizeDelta = new Vector2(containerSizeDelta.x, newHeight);
            
            containerRectTransform.sizeDelta = newSizeDelta;
        }
    }
}
